/*
 * One core of a processor, holding the sensors attached to it. The nullable Min, Max and Value are
 * set only by the four-argument constructor; the readings themselves live in the sensors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Hardware.Sensor;

namespace Core.Hardware.Processor
{
    public class ProcessorCore
    {
        private List<Sensor.Sensor> sensors;
        public int ID { get; set; }
        public Nullable<float> Min { get; set; }
        public Nullable<float> Max { get; set; }
        public Nullable<float> Value { get; set; }

        private List<Sensor.Sensor> Sensors
        {
            get { return sensors; }
        }

        public ProcessorCore ()
        {
            sensors = new List<Sensor.Sensor>();
        }

        public ProcessorCore (int id, float? min, float? max, float? value)
        {
            ID = id;
            Min = min;
            Max = max;
            Value = value;
            sensors = new List<Sensor.Sensor>();
        }

        /// <summary>
        /// Skips an instance that is already added, comparing by reference since Sensor does not
        /// override Equals.
        /// </summary>
        public void AddSensor(Sensor.Sensor sensor)
        {
            if (!sensors.Contains(sensor))
            {
                sensors.Add(sensor);
            }
        }

        public void RemoveSensor(Sensor.Sensor sensor)
        {
            sensors.Remove(sensor);
        }

        /// <summary>
        /// Returns the live list that processors iterate when reading sensors and that the
        /// controller iterates when averaging.
        /// </summary>
        public List<Sensor.Sensor> GetSensors()
        {
            return sensors;
        }
    }
}
