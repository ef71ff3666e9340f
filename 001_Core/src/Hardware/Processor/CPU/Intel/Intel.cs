/*
 * Models an Intel CPU whose per-core temperatures come from the thermal status MSR.
 * SetProcessorInformation picks the reference temperature and attaches one sensor per core, and
 * ReadSensors passes that reference to each sensor on every read.
 */
using System;
using Core.Hardware.Processor.CPU.Intel;

namespace Core.Hardware.Processor.CPU.Intel
{
    public class Intel : Processor
    {
        public Microarchitecture Microarchitecture { get; set; }

        /// <summary>
        /// This is IA32_THERM_STATUS; its bits 16 to 22 hold how many degrees the core is below the
        /// reference.
        /// </summary>
        private const uint IA32_THERM_STATUS_MSR = 0x19C;

        public Intel() :base()
        {
            Type = Type.CPU;
        }

        public override void SetProcessorInformation()
        {
            switch(Familly)
            {
                // Family 15 uses 90 as the reference and all other families use 100; the sensor
                // subtracts its reading from this value.
                case 15:
                    totalTempRange = 90;
                    break;
                default:
                    totalTempRange = 100;
                    break;
            }
            
            foreach (ProcessorCore core in coreList)
            {
                Sensor.Sensor sensor = new Sensor.CPUTempSensor();
                sensor.ID = core.ID;
                sensor.Type = Sensor.Type.Temperature;
                sensor.Adress = IA32_THERM_STATUS_MSR;

                core.AddSensor(sensor);                
            }
        }

        public override void ReadSensors()
        {
            foreach (ProcessorCore core in coreList)
            {
                foreach (Sensor.Sensor sensor in core.GetSensors())
                {
                    sensor.ReadValue(totalTempRange);
                }
            }
        }
    }
}
