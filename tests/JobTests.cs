using GTA;
using Xunit;

namespace EnhancedDrivingExperience.Tests
{
    // One short test a job of ../shared/JOBS.md.
    public class JobTests : HostTest
    {
        [Fact]
        public void LoadTicksOnFootAndInAVehicle()
        {
            Script = new EnhancedDrivingExperience();
            Assert.Contains("IS_PED_SITTING_IN_VEHICLE 1, 0", Frame());
            Assert.Contains("IS_PED_SITTING_IN_VEHICLE 1, 0", Frame());
            Host.Seat("ADDER");
            Assert.Contains("SET_PED_CONFIG_FLAG 1, 32, true", Frame());
            Assert.Contains("SET_PED_CONFIG_FLAG 1, 32, true", Frame());
        }
    }
}
