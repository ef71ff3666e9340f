/*
 * Defines a sensor record and two temperature readers: CPUTempSensor reads an MSR through
 * OpenLibSys, and GPUTempSensor queries NVAPI. Processors call ReadValue with a boxed int, which
 * is the reference temperature for CPUs or the GPU index for GPUs. The result lands in Value.
 */
using System;

namespace Core.Hardware.Sensor
{
    public class Sensor
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public float Value { get; set; }

        public Type Type { get; set; }

        /// <summary>
        /// MSR address read by CPU sensors; GPU sensors never set it.
        /// </summary>
        public uint Adress { get; set; }

        public Sensor ()
        {
            ID = 1;
        }

        /// <summary>
        /// The base version leaves Value unchanged.
        /// </summary>
        public virtual void ReadValue(object param)
        {
            //Nothing
        }
    }

    public class CPUTempSensor : Sensor
    {      
        public CPUTempSensor()
            : base()
        {
            Type = Type.Temperature;
        }

        public override void ReadValue(object param)
        {
            OpenLibSys.Ols lib = OpenLibSys.Ols.CreateIntance();

            // If the driver library reports any status other than 0, nothing is read and Value
            // keeps its old value.
            if (lib.GetDllStatus() == 0)
            {
                UInt32 eax = 0;
                UInt32 edx = 0;
                // The thread affinity mask has bit ID - 1 set, so core ID 1 selects the first
                // logical processor, 2 the second and so on. A failed read leaves Value as before.
                if (lib.RdmsrTx(Adress, ref eax, ref edx, (UIntPtr)(1u << (ID - 1))) != 0)
                {
                    // Bits 16 to 22 of eax give the degrees below the reference. For example, with
                    // param 100 and eax 0x00280000 the field is 40, so Value becomes 60.
                    Value = (int)param - ((eax & 0x007F0000) >> 16);
                }
            }
        }
    }

    public class GPUTempSensor : Sensor
    {
        public GPUTempSensor()
            : base()
        {
            Type = Type.Temperature;
        }

        public override void ReadValue(object param)
        {
            IO.NVAPI.nvInfo info = new IO.NVAPI.nvInfo();
            
            // param is the zero-based GPU index; the max, min and current temperatures from the
            // NVAPI struct are copied into Max, Min and Value.
            IO.NVAPI.ReadTemp((int)param, ref info);

            Max = (int)info.maxTemp;
            Min = (int)info.minTem;
            Value = (int)info.current;
            
        }
    }
}
