/*
 * Reads the emulated Mac's sensors through ReadSensors and compares each core's temperature with
 * the MSR 0x19C fields that Mac sets.
 */
using System.Linq;
using Core.Computer;
using Core.Software;
using Xunit;

namespace Core.Tests
{
    public class SensorTests
    {
        /// <summary>
        /// Flattens every sensor of every core in core order, so each position matches an MSR
        /// entry.
        /// </summary>
        private static float[] Temperatures(Hardware.Processor.Processor p)
        {
            return p.GetCoreList().SelectMany(c => c.GetSensors()).Select(s => s.Value).ToArray();
        }

        [Fact]
        public void CoresGpuAndFansAreRead()
        {
            Mac.Setup();
            Mac.Fans(2500);
            MacComputer pc = new TemperatureControler().GetPC();

            pc.ReadSensors();

            Assert.Equal(new float[] { 62, 60 }, Temperatures(pc.Processors[0]));
            Assert.Equal(new float[] { 52 }, Temperatures(pc.Processors[1]));
            Assert.Equal(new float[] { 2500, 2500 }, pc.Fans.Select(f => f.RPM).ToArray());
        }

        [Fact]
        public void Family15ReadsAgainst90()
        {
            // Family 15 subtracts from 90: 0x46 (70) gives 20 and 0x28 (40) gives 50; family 6
            // subtracts from 100.
            Mac.Setup(family: 15, msr: "00460000 00280000");
            MacComputer pc = new TemperatureControler().GetPC();

            pc.ReadSensors();

            Assert.Equal(new float[] { 20, 50 }, Temperatures(pc.Processors[0]));
        }

        [Fact]
        public void EachCoreIsReadOnItsOwnProcessor()
        {
            // Fields 38, 40, 42 and 44 give 62, 60, 58 and 56 in order, so each core reads its own
            // value.
            Mac.Setup(cores: 4, msr: "00260000 00280000 002A0000 002C0000");
            MacComputer pc = new TemperatureControler().GetPC();

            pc.ReadSensors();

            Assert.Equal(new float[] { 62, 60, 58, 56 }, Temperatures(pc.Processors[0]));
        }
    }
}
