/*
 * Intel CPU microarchitecture families; Unknown is the default zero value.
 */
using System.Management;

namespace Core.Hardware.Processor.CPU.Intel
{
    public enum Microarchitecture
    {
        Unknown,
        Core,
        Atom,
        Nehalem,
    }
}
