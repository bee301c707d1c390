/*
 * Exercises the engine bridge outside the UI: the single-instance rule, starting and connectivity,
 * the profiler, network lookup, panics and result codes from the native engine, the installer
 * client's TCP connection and message framing, and the Luna mock. Servers come from
 * Engine.NewServer and are disposed at the end of each test; the installer tests open a listener
 * on a free loopback port to play the helper.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Liquid;
using LiquidBridge;
using LiquidFFI;
using UI.Interfaces;
using UI.Logic;
using Xunit;

namespace LiquidApp.Tests
{
    /// <summary>
    /// Single instance, diagnostics, the connected network, the installer client and the rules
    /// they rest on.
    /// </summary>
    public class EngineTests
    {
        [Fact]
        public void SecondInstanceEndsAndWakesTheFirst()
        {
            using Server first = Engine.NewServer();
            using var woken = new ManualResetEventSlim();
            // The wake-up can arrive after the throw, so the event is waited for with a
            // five-second limit rather than checked at once.
            first.WokenUp += (_, _) => woken.Set();

            // Constructing a second server fails while the first one holds the instance.
            Assert.Throws<AppAlreadyRunningException>(() => Engine.NewServer());
            Assert.True(woken.Wait(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void ServerStartsWhenBoardingReachesDiscovery()
        {
            using Server server = Engine.NewServer();

            server.Start();
            Assert.True(server.IsRunning);
        }

        [Fact]
        public void ConnectivityChangesBeforeTheServerStarts()
        {
            using Server server = Engine.NewServer();

            // No Start is needed: the setting is toggled and read back on a fresh server.
            server.SetConnectivityEnabled(false);
            Assert.False(server.ConnectivityEnabled);
            server.SetConnectivityEnabled(true);
            Assert.True(server.ConnectivityEnabled);
        }

        [Fact]
        public void RetinaPerformanceTestMeasuresFramesPerSecond()
        {
            int? fps = RetinaProfiler.FPSPerformance();

            Assert.NotNull(fps);
            Assert.True(fps > 0);
        }

        [Fact]
        public void ConnectedNetworkIsAnInterfaceThatIsNotLoopback()
        {
            string name = Networks.GetConnected();

            var interfaces = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback).ToList();
            // Both outcomes pass: null must mean that no non-loopback interface is up, and a name
            // must belong to a non-loopback interface, so the test holds with or without a
            // network.
            if (name == null)
            {
                Assert.DoesNotContain(interfaces, n => n.OperationalStatus == OperationalStatus.Up);
            }
            else
            {
                Assert.Contains(interfaces, n => n.Name == name);
            }
        }

        [Fact]
        public void CrashLiquidThrowsTheEnginePanic()
        {
            using Server server = Engine.NewServer();

            // The expected message is the prefix "Liquid Rust Panic Test: " followed by the same
            // "name: message" form that Result.ToString gives in the test below.
            var e = Assert.Throws<LiquidException>(() => server.CrashLiquid());

            Assert.Equal(liquid_result_code_t.LiquidResultRustPanicError, e.Result.Code);
            Assert.NotEqual("", e.Result.Message);
            Assert.Equal("Liquid Rust Panic Test: Rust Panic: " + e.Result.Message, e.Message);
        }

        [Fact]
        public async Task InstallerClientReachesAListeningHelperAndReturnsNullWithoutOne()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            var helper = new TcpListener(IPAddress.Loopback, 0);
            helper.Start();
            int port = ((IPEndPoint)helper.LocalEndpoint).Port;

            using (TcpClient client = await new DepInstallController().ConnectToHelper("localhost", port))
            {
                Assert.NotNull(client);
                Assert.True(client.Connected);
            }
            helper.Stop();

            // With the listener stopped nothing answers on that port, and ConnectToHelper returns
            // null instead of throwing.
            Assert.Null(await new DepInstallController().ConnectToHelper("localhost", port));
        }

        [Fact]
        public async Task InstallerClientReadsAHelperMessageThatArrivesInPieces()
        {
            var helper = new TcpListener(IPAddress.Loopback, 0);
            helper.Start();
            // 64 bytes of UTF-8, so the frame built below is 66 bytes.
            byte[] json = System.Text.Encoding.UTF8.GetBytes("{\"kind\":\"InstallationStarted\",\"details\":\"High resolution input\"}");
            Task send = Task.Run(async () => {
                using TcpClient socket = await helper.AcceptTcpClientAsync();
                NetworkStream stream = socket.GetStream();
                // A two-byte length in the machine's byte order, then the JSON; the writes of 1,
                // 10 and 55 bytes split the length prefix itself, so the reader has to keep
                // reading across the 200 ms gaps until the prefix and the whole body have arrived.
                byte[] frame = BitConverter.GetBytes((ushort)json.Length).Concat(json).ToArray();
                await stream.WriteAsync(frame, 0, 1);
                await Task.Delay(200);
                await stream.WriteAsync(frame, 1, 10);
                await Task.Delay(200);
                await stream.WriteAsync(frame, 11, frame.Length - 11);
            });

            var installer = new DepInstallController();
            using (TcpClient client = await installer.ConnectToHelper("localhost", ((IPEndPoint)helper.LocalEndpoint).Port))
            {
                // The frame reader that Start runs for each message.
                var read = (Task)typeof(DepInstallController).GetMethod("ReadMessage", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(installer, new object[] { client.GetStream() });
                // ReadMessage is private and its message type is not visible here, so the task is
                // awaited and its Result, kind and details are read through reflection.
                await read;
                object message = read.GetType().GetProperty("Result").GetValue(read);
                Assert.Equal("InstallationStarted", message.GetType().GetProperty("kind").GetValue(message));
                Assert.Equal("High resolution input", message.GetType().GetProperty("details").GetValue(message));
            }
            // Awaiting the sender brings out any error raised on the helper side.
            await send;
            helper.Stop();
        }

        [Fact]
        public unsafe void ResultNamesItsCodeAndCarriesTheEngineMessage()
        {
            liquid_rect_t rect;
            // Default arguments make the engine return InvalidArgument with a message, which
            // ToString puts after the code's readable name.
            var error = new Result(Methods.liquid_selection_get_fullscreen_rect(default, default, &rect));
            Assert.False(error.IsOk);
            Assert.Equal(liquid_result_code_t.LiquidResultInvalidArgument, error.Code);
            Assert.NotEqual("", error.Message);
            Assert.Equal("Invalid Argument: " + error.Message, error.ToString());

            var success = new Result(new liquid_result_t { code = liquid_result_code_t.LiquidResultSuccess });
            Assert.True(success.IsOk);
            // Success prints its name alone.
            Assert.Equal("Success", success.ToString());

            // A code without a name of its own falls back to the enum's.
            Assert.Equal("LiquidResultEmptyChannel", new Result(new liquid_result_t { code = liquid_result_code_t.LiquidResultEmptyChannel }).ToString());
        }

        [Fact]
        public void LunaMockClearsReplugBeforePluggingAndResetsOnUnplug()
        {
            var mock = new LunaMock();
            var events = new Recorder();
            mock.ShouldReplugChanged += events.On<bool>("replug");
            mock.Plugged += events.On<bool>("plugged");
            mock.Streamable += events.On<bool>("streamable");
            mock.SetupProgressChanged += events.On<float>("progress");
            mock.ArrangementChanged += events.On<LunaArrangement>("arrangement");

            // Replug is set before plugging so that the plug is seen clearing it: replug=False
            // comes between replug=True and plugged=True.
            mock.MockShouldReplug(true);
            mock.MockPlugged(true);
            Assert.True(events.WaitFor("replug=True", "replug=False", "plugged=True", "progress=0.2"));

            mock.MockPlugged(false);
            // Unplugging resets the other states in this order.
            Assert.True(events.WaitFor("replug=False", "plugged=False", "streamable=False", "progress=0"));

            mock.MoveLunaLeft();
            mock.MoveLunaRight();
            Assert.True(events.WaitFor("arrangement=Left", "arrangement=Right"));
        }
    }
}
