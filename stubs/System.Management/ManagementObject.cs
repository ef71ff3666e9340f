// Stand-in for WMI, Windows' management service (System.Management): one instance of a WMI
// class, its properties read by name as WMI does, case-insensitively; a missing one is null.
using System;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, string> properties =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string instance)
        {
            foreach (string property in instance.Split(';'))
            {
                int equals = property.IndexOf('=');
                if (equals > 0)
                {
                    properties[property.Substring(0, equals).Trim()] = property.Substring(equals + 1);
                }
            }
        }

        public object this[string propertyName]
        {
            get
            {
                string value;
                return properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }
    }
}
