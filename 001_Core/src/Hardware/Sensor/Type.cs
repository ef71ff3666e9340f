/*
 * Kinds of sensor reading: temperature, core clock and bus clock.
 */
namespace Core.Hardware.Sensor
{
    public enum Type { Temperature, Core_Clock, Bus_Clock }
}
