/*
 * Top-level hardware categories: CPU or GPU.
 */
namespace Core.Hardware
{
    public enum Type { CPU, GPU }
}
