/*
 * Reads the battery's charge state from WMI's Win32_Battery class as soon as the object is
 * created, keeping the value of the last row returned.
 */
using System.Management;

namespace Core.Hardware.Battery
{
    public class Battery
    {
        public BatteryStatus BatteryStatus { get; set; }

        public Battery()
        {
            ReadSensor();
        }

        /// <summary>
        /// Can be called again to refresh; with no battery row, BatteryStatus keeps its previous or
        /// default value.
        /// </summary>
        public void ReadSensor()
        {
            string Query = "SELECT * FROM Win32_Battery";

            ManagementObjectSearcher MOS = new ManagementObjectSearcher(Query);

            foreach (ManagementObject mj in MOS.Get())
            {
                BatteryStatus = (BatteryStatus)int.Parse(mj["BatteryStatus"].ToString());
            }
        }
    }
}
