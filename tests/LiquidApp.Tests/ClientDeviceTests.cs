/*
 * Plays client devices against a started server and checks both ends: the lines each device
 * receives and the server events that Engine.Events turns into text. Each test sends a hello with
 * a protocol number and a name, then follows pairing, known devices, the protocol check or
 * round-trip measurement. Devices are declared before their server so that using disposal ends the
 * server first.
 */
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

            // Disposed while the server still runs, but only after the server has closed this
            // connection, as the null read at the end of the block shows.
            using (var refused = new Device())
            {
                refused.Hello(Device.Protocol, "Refused tablet");
                // The device hears "pairing" before the server raises PairRequest with the name
                // from the hello line.
                Assert.Equal("pairing", refused.Lines.Next());
                Assert.Equal("PairRequest Refused tablet", events.Next());
                server.ApprovePairing(false);
                // A refusal sends "refused" and ends the connection, so the next read returns null
                // instead of timing out after five seconds.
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
        public void KnownDeviceStartsWithoutPairingUntilAccessIsRevoked()
        {
            // Three servers in turn: the first pairs the name, the second welcomes the same name
            // without pairing, and the third asks for pairing again after Settings revokes the
            // known devices.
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

            // The reply names the server's own protocol, 1 here, and then the connection closes;
            // the event carries no name because Engine.Events adds one only to PairRequest and
            // ServicesStarted.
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
            // CurrentQuality may still be null, and null > 0 is false, so the loop keeps waiting
            // for up to five seconds; Engine.Events drops quality events, and the device's pong
            // replies give the server its round trips to measure.
            while (!(server.CurrentQuality?.rtt > 0) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
            }
            Assert.True(server.CurrentQuality?.rtt > 0);
            Assert.True(server.CurrentQuality?.throughput > 0);
        }
    }
}
