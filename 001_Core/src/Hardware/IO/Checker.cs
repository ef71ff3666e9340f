/*
 * Probes whether the SMC fan interface answers by asking it for the fan count.
 */
using System;
using Core.Hardware.IO;
using System.Management;

namespace Core.Hardware.IO
{
    public class Checker
    {
        public Checker()
        {
        }
        /// <summary>
        /// Returns true only when at least one fan is reported; any exception, such as a failure to
        /// load the port I/O library, yields false.
        /// </summary>
        public bool Check()
        {
            try
            {
                AppleSMC appleSMC = new AppleSMC();

                if (appleSMC.FansNumber() > 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                return false;
            }
            
            return false;
        }
    }
}
