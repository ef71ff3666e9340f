/*
 * Represents one fan driven through the Apple SMC: ReadRPM stores the current speed in RPM, and
 * SetRPM writes a new target but refuses values outside the fan's limits.
 */
using Core.Hardware.IO;

namespace Core.Hardware.Fan
{
    public class Fan
    {
        private AppleSMC smcControl;

        public int ID { get; set; }
        public string Name { get; set; }
        public float RPM { get; set; }
        public int Max { get; set; }
        public int Min { get; set; }
        public int Port { get; set; }

        public Fan()
        {
            smcControl = new AppleSMC();
        }

        /// <summary>
        /// This constructor creates no SMC link, so ReadRPM and SetRPM need a fan built with the
        /// parameterless constructor.
        /// </summary>
        public Fan(int id, int rpm)
        {
            this.ID = id;
            this.RPM = rpm;
        }

        public void ReadRPM()
        {
            RPM = smcControl.applesmc_show_fan_speed(ID);
        }

        /// <summary>
        /// Both bounds are exclusive: with Min 1000 and Max 6000, the values 1000 and 6000 return
        /// false without writing anything.
        /// </summary>
        public bool SetRPM(int value)
        {
            if (value > Min && value < Max)
            {
                smcControl.applesmc_store_fan_speed(ID,value);
                return true;
            }
            else
                return false;
        }
    }
}
