namespace Core.Hardware.Battery
{
    /// <summary>
    /// Cast from WMI's Win32_Battery.BatteryStatus number.
    /// </summary>
    public enum BatteryStatus
    {
        Unknow = 2
    }
}
