/*
 * Base type shared by CPUs and GPUs: it owns a list of cores, each carrying sensors, plus identity
 * fields. Subclasses override SetProcessorInformation to build sensors once the cores are added,
 * and override ReadSensors to refresh them. The base versions of both do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Hardware.Processor
{
    public abstract class Processor
    {
        protected List<ProcessorCore> coreList;
        public string ID { get; set; }
        public Type Type { get; set; }
        public Manufacturer Manufacture { get; set; }
        public Architecture Architecture { get; set; }
        public Model Model { get; set; }
        public int Familly { get; set; }
        public int Stepping { get; set; }

        //Total temperature range for this cpu
        protected int totalTempRange;

        /// <summary>
        /// Starts with empty manufacturer and model objects so callers can set their Name fields
        /// directly, and uses a reference range of 100.
        /// </summary>
        public Processor ():base()
        {
            Manufacture = new Manufacturer();
            Model = new Model();
            coreList = new List<ProcessorCore>();
            totalTempRange = 100; //Default value
        }

        public Processor(Manufacturer manufacturer, Model model)
        {
            Manufacture = manufacturer;
            Model = model;
            coreList = new List<ProcessorCore>();
            totalTempRange = 100;
        }

        /// <summary>
        /// The duplicate check is by reference because ProcessorCore does not override Equals, so
        /// two distinct cores with the same ID are both kept.
        /// </summary>
        public void AddCore(ProcessorCore core)
        {
            if(!coreList.Contains(core))
            {
                coreList.Add(core);
            }
        }

        public void RemoveCore(ProcessorCore core)
        {
                coreList.Remove(core);
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect this processor.
        /// </summary>
        public List<ProcessorCore> GetCoreList()
        {
            return coreList;
        }

        public int GetCountOfCore()
        {
            return coreList.Count;
        }

        public virtual void SetProcessorInformation ()
        {
            
        }

        public virtual void ReadSensors ()
        {
            
        }
    }
}
