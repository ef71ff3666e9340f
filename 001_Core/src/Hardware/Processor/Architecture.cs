/*
 * Processor architecture codes, with explicit gapped values and none = -1.
 */
namespace Core.Hardware.Processor
{
    public enum Architecture
    {
        x86 = 0,
        MIPS = 1,
        Aplha = 2,
        PowerPC = 3,
        IPF = 6,
        x64 = 9,
        none = -1
    }
}
