/*
 * Sets fan speeds through Fan.SetRPM, reads them back from the emulated SMC, and checks Checker's
 * fan detection.
 */
using Core.Hardware.Fan;
using Core.Hardware.IO;
using Xunit;

namespace Core.Tests
{
    public class SmcTests
    {
        [Fact]
        public void SpeedInsideTheLimitsReachesTheSmc()
        {
            Mac.Fans(2500);
            Fan fan = new Fan { ID = 1, Min = 2000, Max = 6200 };

            Assert.True(fan.SetRPM(3500));

            Assert.Equal(3500, Mac.Rpm(1));
            // Only fan 1 changes; fan 0 keeps its 2500.
            Assert.Equal(2500, Mac.Rpm(0));
        }

        [Theory]
        [InlineData(2000)]
        [InlineData(6200)]
        public void SpeedAtALimitIsRefused(int rpm)
        {
            Mac.Fans(2500);
            Fan fan = new Fan { ID = 0, Min = 2000, Max = 6200 };

            // Both Min and Max are refused, so accepted speeds lie strictly between them.
            Assert.False(fan.SetRPM(rpm));

            Assert.Equal(2500, Mac.Rpm(0));
        }

        [Fact]
        public void CheckerFindsTheSmcFans()
        {
            Mac.Setup();

            Assert.True(new Checker().Check());
        }
    }
}
