using Cyriza.WinApp.GrowthCurve;
using Xunit;

namespace GrowthCurve.Tests
{
    public class WhoHelperTests
    {
        // WHO weight-for-age, boy at day 365: L 0.0645, M 9.646, S 0.10925.
        [Fact]
        public void ZscoreAndPercentileOfAWeight()
        {
            double z = WhoHelper.CalculateZscore(11.0, 0.0645, 9.646, 0.10925, CalculateType.WFA);

            Assert.Equal(1.21, z, 2);
            Assert.Equal(88.64, WhoHelper.ZscoreToPercentile(z).Value, 2);
        }
    }
}
