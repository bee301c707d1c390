using System;
using System.Collections.Generic;
using System.Threading;
using Liquid;
using UI.Interfaces;
using Xunit;

namespace LiquidApp.Tests
{
    /// <summary>
    /// A client device reaching the server: pairing, known devices, protocol and network quality.
    /// </summary>
    public class ClientDeviceTests
    {
        [Fact]
        public void PairingIsAskedForThenRefusedOrApproved()
        {
            using var approved = new Device();
            using Server server = Engine.StartedServer();
            Arrivals events = Engine.Events(server);

            using (var refused = new Device())
            {
                refused.Hello(Device.Protocol, "Refused tablet");
                Assert.Equal("pairing", refused.Lines.Next());
                Assert.Equal("PairRequest Refused tablet", events.Next());
                server.ApprovePairing(false);
                Assert.Equal("refused", refused.Lines.Next());
                Assert.Null(refused.Lines.Next());
            }

            approved.Hello(Device.Protocol, "Approved tablet");
            Assert.Equal("pairing", approved.Lines.Next());
            Assert.Equal("PairRequest Approved tablet", events.Next());
            server.ApprovePairing(true);
            Assert.Equal("welcome", approved.Lines.Next());
            Assert.Equal("ServicesStarted Approved tablet", events.Next());
        }

        [Fact]
        public void PollingOutlastsAFailingSubscriberAndStaysOffWhileConnectivityIsOff()
        {
            using var device = new Device();
            using Server server = Engine.StartedServer();
            Arrivals events = Engine.Events(server);
            using var handling = new ManualResetEventSlim();
            using var handled = new ManualResetEventSlim();
            server.LiquidEvent += (_, e) => {
                if (e == LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_PairRequest)
                {
                    throw new InvalidOperationException("a subscriber fails");
                }
                if (e == LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_ServicesStarted)
                {
                    handling.Set();
                    handled.Wait();
                }
            };

            device.Hello(Device.Protocol, "Held tablet");
            Assert.Equal("PairRequest Held tablet", events.Next());
            server.ApprovePairing(true);
            Assert.Equal("ServicesStarted Held tablet", events.Next());

            // Connectivity goes off while that event is still being handled.
            Assert.True(handling.Wait(TimeSpan.FromSeconds(5)));
            server.SetConnectivityEnabled(false);
            handled.Set();
            Assert.Throws<TimeoutException>(() => events.Next());

            server.SetConnectivityEnabled(true);
            Assert.Equal("ClientDisconnected", events.Next());
            Assert.Equal("ServicesStopped", events.Next());
        }

        [Fact]
        public void KnownDeviceStartsWithoutPairingUntilAccessIsRevoked()
        {
            using (var device = new Device())
            using (Server server = Engine.StartedServer())
            {
                Arrivals events = Engine.Events(server);
                device.Hello(Device.Protocol, "Known tablet");
                Assert.Equal("PairRequest Known tablet", events.Next());
                server.ApprovePairing(true);
                Assert.Equal("ServicesStarted Known tablet", events.Next());
            }
            using (var device = new Device())
            using (Server server = Engine.StartedServer())
            {
                Arrivals events = Engine.Events(server);
                device.Hello(Device.Protocol, "Known tablet");
                Assert.Equal("welcome", device.Lines.Next());
                Assert.Equal("ServicesStarted Known tablet", events.Next());
            }
            using (var device = new Device())
            using (Server server = Engine.StartedServer())
            using (var settings = new Settings(Engine.Bundle, new List<Dependency>(), server))
            {
                Arrivals events = Engine.Events(server);
                settings.RevokeAccessToKnownDevices();
                device.Hello(Device.Protocol, "Known tablet");
                Assert.Equal("pairing", device.Lines.Next());
                Assert.Equal("PairRequest Known tablet", events.Next());
            }
        }

        [Fact]
        public void DeviceOfAnotherProtocolIsReportedAndClosed()
        {
            using var device = new Device();
            using Server server = Engine.StartedServer();
            Arrivals events = Engine.Events(server);

            device.Hello(Device.Protocol + 1, "Old tablet");

            Assert.Equal("incompatible " + Device.Protocol, device.Lines.Next());
            Assert.Null(device.Lines.Next());
            Assert.Equal("IncompatibleNetProtocol", events.Next());
        }

        [Fact]
        public void SessionMeasuresTheRoundTripOfThePingsThatTheDeviceAnswers()
        {
            using var device = new Device();
            using Server server = Engine.StartedServer();
            Arrivals events = Engine.Events(server);
            device.Hello(Device.Protocol, "Measured tablet");
            Assert.Equal("PairRequest Measured tablet", events.Next());
            server.ApprovePairing(true);

            DateTime deadline = DateTime.UtcNow.AddSeconds(5);
            while (!(server.CurrentQuality?.rtt > 0) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }
            Assert.True(server.CurrentQuality?.rtt > 0);
            Assert.True(server.CurrentQuality?.throughput > 0);
        }
    }
}
