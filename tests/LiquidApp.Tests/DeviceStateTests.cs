/*
 * Drives the device state through ILuna on a server that is not started: each Mock action goes to
 * the engine and its effects come back as events, so every step waits on the Recorder before
 * reading the property. WaitFor matches entries in order after the previous match and lets other
 * entries fall between them.
 */
using Liquid;
using UI.Interfaces;
using Xunit;

namespace LiquidApp.Tests
{
    /// <summary>
    /// The device state as the app sees it: Server.GlobalState as its ILuna, with the simulation
    /// menu's actions written to the engine and raised back through the receive task.
    /// </summary>
    public class DeviceStateTests
    {
        [Fact]
        public void SimulationPlugsConfiguresStreamsAsksForReplugAndUnplugs()
        {
            using Server server = Engine.NewServer();
            ILuna luna = server.GlobalState;
            Assert.True(luna.AllowDebugActions);
            var events = new Recorder();
            luna.Plugged += events.On<bool>("plugged");
            luna.SetupProgressChanged += events.On<float>("progress");
            luna.Streamable += events.On<bool>("streamable");
            luna.ShouldReplugChanged += events.On<bool>("replug");

            luna.MockPlugged(true);
            // Plugging in first clears replug, then reports the plug and a setup progress of 0.2.
            Assert.True(events.WaitFor("replug=False", "plugged=True", "progress=0.2"));
            Assert.True(luna.IsPlugged);

            luna.MockSetupProgress(0.6f);
            Assert.True(events.WaitFor("progress=0.6"));
            // 0.6f written as invariant text is "0.6", the entry the Recorder matches.
            Assert.Equal(0.6f, luna.SetupProgress);

            luna.MockStreamable(true);
            Assert.True(events.WaitFor("streamable=True"));
            Assert.True(luna.IsStreamable);

            luna.MockShouldReplug(true);
            Assert.True(events.WaitFor("replug=True"));
            Assert.True(luna.ShouldReplug);

            luna.MockPlugged(false);
            // Unplugging resets every state: replug and streamable go false and progress drops to
            // 0, which the Recorder writes as "0".
            Assert.True(events.WaitFor("replug=False", "plugged=False", "streamable=False", "progress=0"));
            Assert.False(luna.IsPlugged);
            Assert.False(luna.IsStreamable);
            Assert.Equal(0f, luna.SetupProgress);
        }

        [Fact]
        public void ArrangementMovesLeftAndRight()
        {
            using Server server = Engine.NewServer();
            ILuna luna = server.GlobalState;
            var events = new Recorder();
            luna.ArrangementChanged += events.On<LunaArrangement>("arrangement");

            luna.MoveLunaLeft();
            Assert.True(events.WaitFor("arrangement=Left"));
            Assert.Equal(LunaArrangement.Left, luna.Arrangement);

            luna.MoveLunaRight();
            Assert.True(events.WaitFor("arrangement=Right"));
            Assert.Equal(LunaArrangement.Right, luna.Arrangement);
        }
    }
}
