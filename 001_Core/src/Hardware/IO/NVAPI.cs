/*
 * Declares static P/Invoke entry points into the native VNVAPI.dll. They return a physical GPU
 * count, and a GPU name and a ReadFunSpeed value for each physical GPU id. ReadTemp fills an
 * nvInfo passed by reference.
 */
using System.Runtime.InteropServices;

namespace Core.Hardware.IO
{
    public static class NVAPI
    {
        [DllImport("VNVAPI.dll", EntryPoint = "GetPhyGpuCount")]
        public static extern int GetPhyGpuCount();

        [DllImport("VNVAPI.dll", EntryPoint = "GetGpuName", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetGpuName(int phyGPUid);

        [DllImport("VNVAPI.dll", EntryPoint = "ReadFunSpeed")]
        public static extern int ReadFunSpeed(int phyGPUId);

        [DllImport("VNVAPI.dll", EntryPoint = "ReadTemp", CallingConvention = CallingConvention.Cdecl)]
        public static extern short ReadTemp(int phyid, ref nvInfo value);

        /// <summary>
        /// Its fields marshal as a 2-byte short and then three 8-byte doubles, so their order must
        /// match the struct ReadTemp writes.
        /// </summary>
        public struct nvInfo
        {
            [MarshalAs(UnmanagedType.I2)]
            public short phyID;
            [MarshalAs(UnmanagedType.R8)]
            public double current;
            [MarshalAs(UnmanagedType.R8)]
            public double minTem;
            [MarshalAs(UnmanagedType.R8)]
            public double maxTemp;
        }
    }
}
