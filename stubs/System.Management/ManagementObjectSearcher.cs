// Stand-in for WMI, Windows' management service (System.Management), used by Core's net10.0
// build where there is no WMI host. It answers "SELECT * FROM <class>" from the environment
// variable WMI_<class>, read at each query: instances separated by '|', properties by ';', each
// "Name=Value". No variable means no instance.
using System;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public List<ManagementObject> Get()
        {
            string[] words = queryString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => string.Equals(w, "FROM", StringComparison.OrdinalIgnoreCase));
            string instances = Environment.GetEnvironmentVariable("WMI_" + words[from + 1]);

            List<ManagementObject> result = new List<ManagementObject>();
            if (!string.IsNullOrEmpty(instances))
            {
                foreach (string instance in instances.Split('|'))
                {
                    result.Add(new ManagementObject(instance));
                }
            }
            return result;
        }
    }
}
