using System;
using System.Runtime.InteropServices;
using Core.Hardware.IO;
using Xunit;

// One emulated SMC and one environment serve every test: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// Sets up the input of the stand-ins for a MacBookPro5,1 with an Intel Core 2 Duo and a
    /// GeForce 9400M.
    /// </summary>
    internal static class Mac
    {
        public const string Cpu = "Intel(R) Core(TM)2 Duo CPU P8600 @ 2.40GHz";
        public const string Gpu = "GeForce 9400M";

        static Mac()
        {
            // Read by the emulated SMC once, at its first port access.
            Set("SMC_KEYS", "FNum=02 F0Ac=1f40 F0Mn=1f40 F1Ac=1f40 F1Mn=1f40");
        }

        /// <summary>
        /// msr holds MSR 0x19C of both cores: bits 22..16 are 0x26 (62 degrees) and 0x28 (60),
        /// with bits set outside them.
        /// </summary>
        public static void Setup(string model = "MacBookPro5,1", string manufacturer = "Apple Inc.", int family = 6,
            string msr = "80A60001 00280000", string gpus = Gpu + "=52,30,105", int cores = 2)
        {
            Set("WMI_Win32_ComputerSystem", "Model=" + model + ";Manufacturer=" + manufacturer);
            Set("WMI_Win32_Processor", "ProcessorId=BFEBFBFF0001067A;Manufacturer=GenuineIntel;Name=" + Cpu
                + ";Caption=Intel64 Family 6 Model 23 Stepping 10;Architecture=9;Family=" + family + ";NumberOfCores=" + cores);
            Set("WMI_Win32_Battery", "BatteryStatus=2");
            Set("MSR_19C", msr);
            Set("NVAPI_GPUS", gpus);
        }

        /// <summary>
        /// Sets both fans' speed on the emulated SMC through the project's own SMC code.
        /// </summary>
        public static void Fans(int rpm)
        {
            AppleSMC smc = new AppleSMC();
            smc.applesmc_store_fan_speed(0, rpm);
            smc.applesmc_store_fan_speed(1, rpm);
        }

        public static float Rpm(int fan)
        {
            return new AppleSMC().applesmc_show_fan_speed(fan);
        }

        /// <summary>
        /// The native stand-ins read libc's environment, which Environment.SetEnvironmentVariable
        /// does not reach here.
        /// </summary>
        private static void Set(string name, string value)
        {
            Environment.SetEnvironmentVariable(name, value);
            setenv(name, value, 1);
        }

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);
    }
}
