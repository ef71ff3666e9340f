/*
 * Sends the model, operating system, first processor and a hardware-check flag to a remote
 * endpoint as URL-encoded query values. It returns true only when the reply body is exactly "D";
 * any other reply or any exception gives false, and MainWindow uses the result to set the
 * Validated key.
 */
using System;
using System.Net;
using System.Windows;
using Core.Hardware.IO;
using System.IO;

namespace iFanAutoControl.Updater
{
    public class InformationSender
    {
		/// <summary>
		/// Gives "1" when the hardware checker passes and "0" otherwise.
		/// </summary>
		private String CheckCompatibility()
		{
			Core.Hardware.IO.Checker check = new Core.Hardware.IO.Checker();
			if (check.Check())
			{
				return "1";
			}
			return "0";
		}

        public Boolean SendInformation(Core.Computer.MacComputer pc)
        {
            try
            {
				String path = "?register=info&1={0}&2={1}&3={2}&4={3}&5={4}";
				path = String.Format(path,
										WebUtility.UrlEncode(pc.Model.Name),
										WebUtility.UrlEncode(pc.OperatingSystem.Name),
										WebUtility.UrlEncode("nvidia"),
										WebUtility.UrlEncode(pc.Processors[0].Model.Name),
										WebUtility.UrlEncode(this.CheckCompatibility()));

				WebClient client = new WebClient();
				client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
				// The endpoint and the query built above are joined into one URL.
				Stream str = client.OpenRead("http://www.fanstats.example/ifanautocontrol/information/info.php" + path);
				StreamReader reader = new StreamReader(str);
				String content = reader.ReadToEnd();

				if (content == "D")
				{
					return true;
				}
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
