using MelneTia;
using Xunit;

namespace MelneTia.Tests
{
    public class SwitchTests
    {
        [Fact]
        public void NegatedSwitchFollowsItsSwitch()
        {
            var switches = new SwitchManager();
            Switch notDoor = switches.GetSwitch("!F1A1_Door");
            Assert.True(notDoor.value);

            switches.SetSwitch("F1A1_Door", true);
            Assert.True(switches.GetSwitchValue("F1A1_Door"));
            Assert.False(notDoor.value);
            Assert.False(switches.Clone().GetSwitch("!F1A1_Door").value);
        }
    }
}
