/*
 * Presents every physical NVidia GPU as one core of a single processor. Each core gets one
 * temperature sensor, read through NVAPI by GPU index.
 */
using System;
using Core.Hardware.Sensor;
using Core.Hardware.IO;
using Core.Hardware.Processor;

namespace Core.Hardware.Video.GPU.NVidia
{
    public class NVidia : Processor.Processor
    {
        public NVidia()
        {
            Type = Type.GPU;
        }

        public override void SetProcessorInformation()
        {
            Manufacture.Name = "NVidia";

            // Core IDs follow the NVAPI index starting from 0, and ReadSensors passes that index
            // back to select the GPU; Model.Name ends up holding the last GPU's name.
            for (int i = 0; i < NVAPI.GetPhyGpuCount(); i++)
            {
                ProcessorCore core = new ProcessorCore();
                core.ID = i;

                Model.Name = NVAPI.GetGpuName(i);

                AddCore(core);
            }

            //Instance the sensors for this processor
            foreach (ProcessorCore core in coreList)
            {
                Sensor.Sensor sensor = new GPUTempSensor();
                sensor.ID = core.ID;
                sensor.Type = Sensor.Type.Temperature;

                core.AddSensor(sensor);
            }
        }

        public override void ReadSensors()
        {
            foreach (ProcessorCore core in coreList)
            {
                foreach (Sensor.Sensor sensor in core.GetSensors())
                {
                    // The core ID is boxed here and unboxed by GPUTempSensor as the GPU index.
                    sensor.ReadValue(core.ID);
                }
            }
        }
    }
}
