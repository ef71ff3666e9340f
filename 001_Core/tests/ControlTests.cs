/*
 * Runs TemperatureControler against the emulated Mac and checks what Control reports in its
 * dictionary and the fan speeds it leaves on the SMC. Each test resets the inputs with Mac.Setup
 * and Mac.Fans before it builds a controller.
 */
using System.Collections.Generic;
using Core.Software;
using Xunit;

namespace Core.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Clears info before every call, so the result holds only what the last call wrote; with
        /// times 0 it comes back empty.
        /// </summary>
        private static Dictionary<string, float> Control(TemperatureControler controler, int times)
        {
            Dictionary<string, float> info = new Dictionary<string, float>();
            for (int i = 0; i < times; i++)
            {
                info.Clear();
                controler.Control(ref info);
            }
            return info;
        }

        [Fact]
        public void FansMoveUpOnTheFifthCallAboveFortyFive()
        {
            Mac.Setup();
            Mac.Fans(2000);
            TemperatureControler controler = new TemperatureControler();

            Dictionary<string, float> info = Control(controler, 4);

            Assert.Equal(62, info["0," + Mac.Cpu + " core 0"]);
            Assert.Equal(60, info["1," + Mac.Cpu + " core 1"]);
            Assert.Equal(52, info["0," + Mac.Gpu + " core 0"]);
            // 56.5 is the mean of the CPU's mean, (62 + 60) / 2 = 61, and the GPU's 52.
            Assert.Equal(56.5f, info["1,Temp AVG"]);
            Assert.Equal(2000, info["Fans RPM AVG"]);
            // Four calls above 45 add no Tendency and leave the fans alone; the fifth call sets
            // Tendency 1 and raises both fans by 500.
            Assert.False(info.ContainsKey("Tendency"));
            Assert.Equal(2000, Mac.Rpm(0));

            info = Control(controler, 1);

            Assert.Equal(1, info["Tendency"]);
            Assert.Equal(2500, Mac.Rpm(0));
            Assert.Equal(2500, Mac.Rpm(1));
        }

        [Fact]
        public void FansMoveDownBelowFortyFive()
        {
            // MSR field 0x46 (70) gives 100 - 70 = 30 per core, and the GPU reads 30, so five
            // calls lower both fans from 3000 to 2500.
            Mac.Setup(msr: "00460000 00460000", gpus: Mac.Gpu + "=30,30,105");
            Mac.Fans(3000);

            Dictionary<string, float> info = Control(new TemperatureControler(), 5);

            Assert.Equal(0, info["Tendency"]);
            Assert.Equal(2500, Mac.Rpm(0));
            Assert.Equal(2500, Mac.Rpm(1));
        }

        [Fact]
        public void FansStayAtFortyFive()
        {
            // 0x37 (55) gives 45 and the GPU also reads 45, exactly at the threshold, so the
            // speeds stay.
            Mac.Setup(msr: "00370000 00370000", gpus: Mac.Gpu + "=45,30,105");
            Mac.Fans(3000);

            Dictionary<string, float> info = Control(new TemperatureControler(), 5);

            Assert.False(info.ContainsKey("Tendency"));
            Assert.Equal(3000, Mac.Rpm(0));
        }

        [Fact]
        public void FixedSpeedIsWrittenOncePerSpeedAndAgainAfterAutomaticControl()
        {
            Mac.Setup();
            Mac.Fans(2000);
            TemperatureControler controler = new TemperatureControler();
            Dictionary<string, float> info = new Dictionary<string, float>();

            controler.Control(ref info, 3000);

            Assert.Equal(3000, Mac.Rpm(0));
            Assert.Equal(3000, Mac.Rpm(1));
            Assert.Equal(56.5f, info["1,Temp AVG"]);

            // The same fixed speed is not written twice, so the 2500 set outside the controller
            // stays.
            Mac.Fans(2500);
            controler.Control(ref info, 3000);

            Assert.Equal(2500, Mac.Rpm(0));

            // One automatic call in between makes the same fixed 3000 get written again.
            controler.Control(ref info);
            controler.Control(ref info, 3000);

            Assert.Equal(3000, Mac.Rpm(0));

            controler.Control(ref info, 3500);

            Assert.Equal(3500, Mac.Rpm(1));
        }

        [Fact]
        public void FixedSpeedOutsideAFansLimitsIsNotWritten()
        {
            Mac.Setup();
            Mac.Fans(2500);
            Dictionary<string, float> info = new Dictionary<string, float>();

            // 6200 equals Max, and SmcTests show that a speed at a limit is refused.
            new TemperatureControler().Control(ref info, 6200);

            Assert.Equal(2500, Mac.Rpm(0));
            Assert.Equal(2500, Mac.Rpm(1));
        }
    }
}
