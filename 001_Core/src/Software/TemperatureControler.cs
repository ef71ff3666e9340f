/*
 * Runs the fan control loop on top of a MacComputer built once at construction. Each Control call
 * refreshes sensors and fan speeds, then writes per-core temperatures and averages into the
 * caller's dictionary. The automatic overload then steers fans toward 45 degrees using a
 * five-sample average, while the fixed overload pins them to a requested speed. The fixedRpm field
 * links the two: automatic calls reset it, so the next fixed call writes again. Nothing happens on
 * an unsupported model.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Software
{
    public class TemperatureControler
    {
        private Computer.MacComputer pc;
        /// <summary>
        /// Ring of the last five overall averages; lastTemp is the next slot and wraps to 0 after
        /// each fifth sample.
        /// </summary>
        private float[] temperatures;
        private int lastTemp;
        /// <summary>
        /// The fixed speed last written; 0 after automatic control.
        /// </summary>
        private int fixedRpm;

        #region Constructors

        public TemperatureControler()
        {
            temperatures = new float[5];
            pc = new Computer.MacComputer();
            // Hardware is detected once here; later calls only refresh the same objects.
            pc.SetComputerHardware();
        }

        #endregion

        /// <summary>
        /// Entries in info are added or overwritten but never removed, and the dictionary must be
        /// non-null.
        /// </summary>
        public void Control(ref Dictionary<string, float> info)
        {
            if (pc.IsValidModel())
            {
                float cpuTotalTemp = 0;
                float fanTotalRPM = 0;
                int totalCPU = 0;
                int totalFan = 0;

                ReadSensors();
                // Resetting makes the next fixed-speed call write its speed even if it matches the
                // speed written before.
                fixedRpm = 0;

                foreach (var p in pc.Processors)
                {
                    float totalValuesPerCore = 0;
                    int totalCores = 0;

                    foreach (var c in p.GetCoreList())
                    {
                        foreach (var s in c.GetSensors())
                        {
                            // Keys repeat a running index that restarts for each processor. For
                            // example, a processor named X with two sensors yields "0,X core 0"
                            // and "1,X core 1".
                            info[totalCores + "," + p.Model.Name + " core " + totalCores] = s.Value;
                            totalValuesPerCore += s.Value;
                            totalCores++;
                        }
                    }

                    // Processors without sensors are left out of the overall average.
                    if (totalCores > 0)
                    {
                        cpuTotalTemp += totalValuesPerCore / totalCores;
                        totalCPU++;
                    }
                }

                foreach (var fan in pc.Fans)
                {
                    // Fans reading 0 are left out, so a stopped or unread fan does not pull the
                    // average down.
                    if (fan.RPM > 0)
                    {
                        fanTotalRPM += fan.RPM;
                        totalFan++;
                    }
                }

                // This is a mean of per-processor means. For example, CPU cores at 50 and 60 plus
                // a GPU at 40 give (55 + 40) / 2 = 47.5.
                if (totalCPU != 0)
                    cpuTotalTemp = cpuTotalTemp / totalCPU;

                if (totalFan != 0)
                    fanTotalRPM = fanTotalRPM / totalFan;
                
                info["1" + "," + "Temp AVG"] = cpuTotalTemp;
                info["Fans RPM AVG"] = fanTotalRPM;
                temperatures[lastTemp] = cpuTotalTemp;
                lastTemp++;
                // Fans are adjusted only on every fifth call, using the mean of those five
                // samples; the calls in between only report values.
                if (lastTemp == temperatures.Length)
                {
                    float averageOf5Times = temperatures.Sum() / temperatures.Length;

                    foreach (var fan in pc.Fans)
                    {
                        // The average is truncated before comparing. For example, 45.9 counts as
                        // 45 and leaves fans unchanged, while readings 44, 46, 47, 48 and 45
                        // average 46 and raise each eligible fan by 500 RPM.
                        if ((int)averageOf5Times == 45)
                        {
                            //Don't need to change anithing
                        }
                        else if ((int)averageOf5Times > 45)
                        {
                            // Tendency is written only on these fifth calls and only when there is
                            // at least one fan: 1 means speeding up and 0 means slowing down.
                            info["Tendency"] = 1;
                            //Need to incrase the fan speed
                            if (fan.RPM != 0 && (fan.Min < (fan.RPM + 500) && (fan.RPM + 500) < fan.Max))
                            {
                                // A step is applied only if the fan has a nonzero reading and the
                                // new speed stays strictly inside its limits; otherwise that fan
                                // is left as it is.
                                fan.SetRPM((int)fan.RPM + 500);
                            }
                        }
                        else
                        {
                            info["Tendency"] = 0;
                            //Need to decrase the fan speed
                            if (fan.RPM != 0 && (fan.Min < (fan.RPM - 500) && (fan.RPM - 500) < fan.Max))
                            {
                                fan.SetRPM((int)fan.RPM - 500);
                            }
                        }
                    }

                    lastTemp = 0;
                }
            }
        }

        /// <summary>
        /// Reports the same values as the automatic overload but leaves the five-sample history
        /// untouched.
        /// </summary>
        public void Control(ref Dictionary<string, float> info, int rpm)
        {
            if (pc.IsValidModel())
            {
                float cpuTotalTemp = 0;
                float fanTotalRPM = 0;
                int totalCPU = 0;
                int totalFan = 0;

                ReadSensors();

                foreach (var p in pc.Processors)
                {
                    float totalValuesPerCore = 0;
                    int totalCores = 0;

                    foreach (var c in p.GetCoreList())
                    {
                        foreach (var s in c.GetSensors())
                        {
                            info[totalCores + "," + p.Model.Name + " core " + totalCores] = s.Value;
                            totalValuesPerCore += s.Value;
                            totalCores++;
                        }
                    }

                    if (totalCores > 0)
                    {
                        cpuTotalTemp += totalValuesPerCore / totalCores;
                        totalCPU++;
                    }
                }

                foreach (var fan in pc.Fans)
                {
                    if (fan.RPM > 0)
                    {
                        fanTotalRPM += fan.RPM;
                        totalFan++;
                    }
                }

                if (totalCPU != 0)
                    cpuTotalTemp = cpuTotalTemp / totalCPU;

                if (totalFan != 0)
                    fanTotalRPM = fanTotalRPM / totalFan;

                info["1" + "," + "Temp AVG"] = cpuTotalTemp;
                info["Fans RPM AVG"] = fanTotalRPM;

                // The fixed speed is written once, on the first call at that speed since automatic
                // control or another speed; later calls at the same speed just report values.
                if (fixedRpm != rpm)
                {
                    foreach (var fan in pc.Fans)
                    {
                        // Fans whose limits do not strictly contain rpm keep their speed. fixedRpm
                        // is still updated below, so those fans are not retried until the speed
                        // changes or automatic control runs.
                        if (fan.Min < rpm && rpm < fan.Max)
                        {
                            fan.SetRPM(rpm);                      
                        }
                    }

                    fixedRpm = rpm;
                }
            }
        }

        /// <summary>
        /// Returns the shared instance, so callers see and affect the same hardware objects the
        /// controller uses.
        /// </summary>
        public Computer.MacComputer GetPC()
        {
            return pc;
        }

        private void ReadSensors()
        {
            pc.ReadSensors();
        }
    }
}
