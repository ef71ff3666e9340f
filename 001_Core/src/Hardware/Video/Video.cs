/*
 * Looks up the video configuration through WMI on construction and keeps the Name of the last row
 * in a private field. SetProcessorInformation does nothing.
 */
using System.Management;
using Core.Software;

namespace Core.Hardware.Video
{
    public class Video
    {
        private Processor.Processor processor;
        private string name = "";

        public Video()
        {
            GetVideoInformation();
        }

        public void SetProcessorInformation ()
        {
            
        }

        private void GetVideoInformation()
        {
            string Query = "SELECT * FROM Win32_VideoConfiguration";

            ManagementObjectSearcher MOS = new ManagementObjectSearcher(Query);

            foreach (ManagementObject mj in MOS.Get())
            {

                name = mj["Name"].ToString();
            }
        }
    }
}
