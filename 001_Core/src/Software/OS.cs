/*
 * Holds the operating system's name, version and bitness. SetAutoOperatingSystemInformation fills
 * all three from Environment, so the properties keep their defaults until it is called.
 */
using System;

namespace Core.Software
{
    public enum Architecture
    {
        x86,
        x64
    }
    public class OperatingSystem
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public Software.Architecture Architecture { get; set; }
        public void SetAutoOperatingSystemInformation() {
            System.OperatingSystem os = Environment.OSVersion;
            Name = os.VersionString;
            // Only the build number is kept: version 10.0.19045.0 gives "19045".
            Version = os.Version.Build.ToString();
            switch (Environment.Is64BitOperatingSystem) {
                case true: Architecture = Architecture.x64; break;
                default: Architecture = Architecture.x86; break; }
        }
    }
}
