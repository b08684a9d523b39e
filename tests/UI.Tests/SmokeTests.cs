using BrileBex.Core.Enums;
using Xunit;

namespace UI.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void StoppedIsStop() => Assert.Equal(RunApplicationState.Stop, RunApplicationState.Stopped);
    }
}
