/*
 * Checks how GetPC and MacComputer recognise a computer from the WMI and SMC inputs that Mac sets.
 * A supported Mac gets its fans, an Intel CPU, an NVidia GPU and a battery. A wrong manufacturer
 * or model leaves the fans empty and the battery null. The model rules are also checked directly
 * on MacComputer and Model objects.
 */
using Core.Computer;
using Core.Hardware;
using Core.Hardware.Battery;
using Core.Hardware.Processor.CPU.Intel;
using Core.Hardware.Video.GPU.NVidia;
using Core.Software;
using Xunit;

namespace Core.Tests
{
    public class DetectionTests
    {
        [Fact]
        public void SupportedMacIsDetectedWithItsFansProcessorGpuAndBattery()
        {
            Mac.Setup();

            MacComputer pc = new TemperatureControler().GetPC();

            Assert.Equal("MacBookPro5,1", pc.Model.Name);
            Assert.Equal("Apple Inc.", pc.Manufacturer.Name);
            Assert.True(pc.IsValidModel());
            Assert.Collection(pc.Fans,
                f => Assert.Equal(("Fan0", 0, 2000, 6200), (f.Name, f.ID, f.Min, f.Max)),
                f => Assert.Equal(("Fan1", 1, 2000, 6200), (f.Name, f.ID, f.Min, f.Max)));
            Intel cpu = Assert.IsType<Intel>(pc.Processors[0]);
            Assert.Equal(Mac.Cpu, cpu.Model.Name);
            // Core IDs start at 1, one for each of NumberOfCores=2, and each core has one
            // temperature sensor.
            Assert.Equal(new[] { 1, 2 }, cpu.GetCoreList().ConvertAll(c => c.ID));
            Assert.All(cpu.GetCoreList(), c => Assert.Single(c.GetSensors()));
            NVidia gpu = Assert.IsType<NVidia>(pc.Processors[1]);
            Assert.Equal(Mac.Gpu, gpu.Model.Name);
            Assert.Single(gpu.GetCoreList());
            Assert.NotNull(pc.OperatingSystem.Name);
            // WMI's BatteryStatus=2 lands on the enum member with value 2.
            Assert.Equal(BatteryStatus.Unknow, pc.Battery.BatteryStatus);
        }

        [Theory]
        [InlineData("MacBookPro5,1", "Dell Inc.")]
        [InlineData("MacBook5,1", "Apple Inc.")]
        public void UnsupportedComputerGetsNoFansNorBattery(string model, string manufacturer)
        {
            Mac.Setup(model, manufacturer);

            MacComputer pc = new TemperatureControler().GetPC();

            Assert.False(pc.IsValidModel());
            Assert.Empty(pc.Fans);
            Assert.Null(pc.Battery);
        }

        [Theory]
        [InlineData("Apple Inc.", "MacBook5,2", true)]
        [InlineData("Apple Inc.", "MacBook5,1", false)]
        [InlineData("Apple Inc.", "MacBookPro3,1", true)]
        [InlineData("Apple Inc.", "MacBookPro2,2", false)]
        [InlineData("Apple Inc.", "MacBookAir3,1", false)]
        [InlineData("apple inc.", "MacBookPro5,1", false)]
        public void SupportRules(string manufacturer, string model, bool supported)
        {
            MacComputer pc = new MacComputer();
            pc.Manufacturer.Name = manufacturer;
            pc.Model.Name = model;

            Assert.Equal(supported, pc.IsValidModel());
        }

        [Fact]
        public void ModelVersionIsAllItsDigits()
        {
            Model model = new Model(0, "MacBookPro10,1", null);

            Assert.Equal("MacBookPro", model.GetNameWitdOutVesion());
            // All digits are joined, so "10,1" gives 101, not 10.
            Assert.Equal(101, model.GetVersionWitdOutName());
        }
    }
}
