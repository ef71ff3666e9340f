/*
 * Gathers hardware details of the running machine through WMI and builds the object graph that the
 * temperature controller reads and drives. SetComputerHardware fills the model and manufacturer
 * first. Then it adds the processors: every WMI processor row, plus an NVidia GPU when probing it
 * succeeds. Then it fills the operating system, and only for a supported Apple model does it add
 * the fan list and the battery. After that, ReadSensors refreshes every processor sensor and every
 * fan speed in place. The lists built here are the same objects that callers later read and write.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Management;
using Core.Resource;
using Core.Software;
using Core.Hardware.Processor.CPU.Intel;
using Intel = Core.Hardware.Processor.CPU.Intel.Intel;

namespace Core.Computer
{
    public class MacComputer
    {

        public List<Hardware.Processor.Processor> Processors { get; set; }
        /// <summary>
        /// Stays empty unless the model passes IsValidModel and the MacsModels resource has an
        /// entry for it.
        /// </summary>
        public List<Hardware.Fan.Fan> Fans { get; set; }
        public Hardware.Model Model { get; set; }
        public Hardware.Manufacturer Manufacturer { get; set; }
        public Software.OperatingSystem OperatingSystem { get; set; }
        /// <summary>
        /// Null until setBattery runs, which happens only for a supported model.
        /// </summary>
        public Hardware.Battery.Battery Battery { get; set; }

        public MacComputer()
        {
            OperatingSystem = new Software.OperatingSystem();
            Model = new Hardware.Model();
            Manufacturer = new Hardware.Manufacturer();
            Processors = new List<Hardware.Processor.Processor>();
            Fans = new List<Hardware.Fan.Fan>();
        }

        private void setProcessors()
        {
            string Query = "SELECT * FROM Win32_Processor";

            ManagementObjectSearcher MOS = new ManagementObjectSearcher(Query);

            // Every row becomes an Intel object, whatever its Manufacturer value says.
            foreach (ManagementObject mj in MOS.Get())
            {
                Hardware.Processor.Processor p = new Intel();

                p.ID = mj["ProcessorId"].ToString();
                p.Manufacture.Name = mj["Manufacturer"].ToString();
                p.Model.Name = mj["Name"].ToString();
                p.Model.Description = mj["Caption"].ToString();
                p.Architecture = (Hardware.Processor.Architecture)int.Parse(mj["Architecture"].ToString());
                p.Familly = int.Parse(mj["Family"].ToString());

                // Stepping is checked for null; the other fields are dereferenced directly, so a
                // null value there throws.
                if (mj["Stepping"] != null)
                {
                    p.Stepping = int.Parse(mj["Stepping"].ToString());                  
                }

                int nCore = int.Parse(mj["NumberOfCores"].ToString());

                // Core IDs start at 1 because CPUTempSensor shifts by ID - 1 to pick the logical
                // processor; with NumberOfCores = 4 the cores get IDs 1 to 4.
                for (int i = 1; i <= nCore; i++)
                {
                    Hardware.Processor.ProcessorCore core = new Hardware.Processor.ProcessorCore();
                    core.ID = i;
                    p.AddCore(core);
                }

                // Must follow the AddCore loop, since Intel.SetProcessorInformation attaches one
                // sensor to each core already in the list.
                p.SetProcessorInformation();

                Processors.Add(p);
            }

            // Any exception while creating or probing the NVidia GPU is discarded and no GPU entry
            // is added, so machines without that hardware still keep their CPUs.
            try
            {
                Hardware.Processor.Processor p = new Hardware.Video.GPU.NVidia.NVidia();

                p.SetProcessorInformation();

                Processors.Add(p);
            }
            catch(Exception e)
            { }

        }

        private void setFans()
        {
            // The resource is keyed by the model name without digits, and its value lists fans as
            // name:id:min:max separated by ';'. For example, "Fan:0:1000:6000" yields Name "Fan",
            // ID 0, Min 1000 and Max 6000.
            if (Resource.MacsModels.ResourceManager.GetString(Model.GetNameWitdOutVesion()) != null)
            {           
                string[] fanEntries = Resource.MacsModels.ResourceManager.GetString(Model.GetNameWitdOutVesion()).Split(';');

                string[] valuesFan;

                Hardware.Fan.Fan fan;

                foreach (string fanEntry in fanEntries)
                {
                    valuesFan = fanEntry.Split(':');

                    fan = new Hardware.Fan.Fan();
                    fan.Name = valuesFan[0];
                    fan.ID = int.Parse(valuesFan[1]);
                    fan.Min = int.Parse(valuesFan[2]);
                    fan.Max = int.Parse(valuesFan[3]);

                    Fans.Add(fan);
                }
            }
        }

        private void setBattery()
        {
            Battery = new Hardware.Battery.Battery();
        }

        private void setOperatingSystem()
        {
            OperatingSystem.SetAutoOperatingSystemInformation();
        }

        private void setModel()
        {
            string Query = "SELECT * FROM Win32_ComputerSystem";

            ManagementObjectSearcher MOS = new ManagementObjectSearcher(Query);

            // If WMI returns several rows, the last row's values remain.
            foreach (ManagementObject mj in MOS.Get())
            {
                Model.Name = mj["model"].ToString();
                Manufacturer.Name = mj["manufacturer"].ToString();
            }
        }

        public void SetComputerHardware()
        {
            // Must run first, because IsValidModel and setFans read Model.Name and
            // Manufacturer.Name.
            setModel();
            setProcessors();
            setOperatingSystem();

            if (IsValidModel())
            {
                setFans();
                setBattery();
            }
        }

        /// <summary>
        /// Accepts only manufacturer "Apple Inc." with a MacBook whose joined version digits are at
        /// least 52, or a MacBookPro at least 31. For example, "MacBookPro5,2" gives base
        /// "MacBookPro" and version 52, so it passes.
        /// </summary>
        public bool IsValidModel()
        {
            if (IsValidManufacturer())
            {
                switch (Model.GetNameWitdOutVesion())
                {
                    case "MacBook":
                        if (Model.GetVersionWitdOutName() >= 52)
                        {
                            return true;
                        }
                        return false;

                    case "MacBookPro":
                        if (Model.GetVersionWitdOutName() >= 31)
                        {
                            return true;
                        }
                        return false;
                    default:
                        return false;
                }
            }

            return false;
        }

        public bool IsValidManufacturer()
        {
            // string.Compare is case-sensitive here, so only the exact text "Apple Inc." matches;
            // a null Name compares as less and fails.
            if (string.Compare(Manufacturer.Name, "Apple Inc.") == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does not rediscover hardware; it only refreshes the objects built by
        /// SetComputerHardware, processors before fans.
        /// </summary>
        public void ReadSensors()
        {
            foreach (var p in Processors)
            {
                p.ReadSensors();
            }

            foreach (var fan in Fans)
            {
                fan.ReadRPM();
            }
        }
    }
}
