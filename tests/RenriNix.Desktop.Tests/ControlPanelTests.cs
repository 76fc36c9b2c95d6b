using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NDde.Client;
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using Xunit;

namespace RenriNix.Desktop.Tests
{
    /// <summary>
    /// The control panel on its own composition, so its readings (every 500 ms) reach no other test's
    /// project service.
    /// </summary>
    [Collection("Database")]
    public class ControlPanelTests
    {
        [Fact]
        public void PlcRegistersGivePositionAndSlopeAndAreSetByResetAndManualPosition()
        {
            using (var program = new ProgramFixture())
            {
                var common = program.Get<SettingProvider<CommonSettings>>().Settings;
                common.PositionZero = 500;
                var panel = program.Get<IControlPanelConnectionService>();
                // A second client of the PLC's DDE server, as the PLC's own program would write its registers.
                var plc = new DdeClient("FaconSvr", "Channel0.Station0.Group0");
                plc.Connect();
                plc.Poke("DR4096", "-2500", 1000);
                plc.Poke("R200", "1.5", 1000);
                ProgramFixture.WaitUntil(() => panel.Position == 3 && panel.Slope == 1.5);

                // A jump of more than 2 degrees is held back for 10 readings.
                plc.Poke("R200", "30", 1000);
                var jump = new SensorData { Meter = -2500, Slope = 30 };
                program.Events.GetEvent<ControlPanelDataReceivedEvent>().Publish(jump);
                Assert.Equal(1.5, panel.Slope);
                ProgramFixture.WaitUntil(() =>
                {
                    program.Events.GetEvent<ControlPanelDataReceivedEvent>().Publish(jump);
                    return panel.Slope == 30;
                });

                panel.ResetPosition();
                Assert.Equal(("0", "0"), (plc.Request("DR4096", 1000), plc.Request("M1941", 1000)));
                // A reading taken while the reset was still writing the register gives the old position once.
                ProgramFixture.WaitUntil(() => panel.Position == 0);
                Assert.Equal(0, program.Get<ISettingService>().LoadSetting<CommonSettings>().PositionZero);

                program.Events.GetEvent<PositionManuelSetEvent>().Publish(4);
                Assert.Equal(4, panel.Position);
                // The register is set so that the next reading gives the same position.
                Assert.Equal("-4000", plc.Request("DR4096", 1000));
            }
        }

        [Fact]
        public void ControlBoardGetsTheSpeedRequestAndItsReplyIsPublished()
        {
            var listener = new TcpListener(IPAddress.Loopback, 47917);
            listener.Start();
            try
            {
                var events = new EventAggregator();
                var received = new List<SensorData>();
                events.GetEvent<ControlPanelDataReceivedEvent>().Subscribe(received.Add);
                using (var program = new ProgramFixture())
                {
                    var client = new AsynchronousTcpClient(events, program.Get<SettingProvider<CommonSettings>>());
                    using (var board = listener.AcceptTcpClient())
                    {
                        var stream = board.GetStream();
                        // Sent again until the client's connection is complete.
                        ProgramFixture.WaitUntil(() =>
                        {
                            client.SendRequest();
                            return board.Client.Poll(200000, SelectMode.SelectRead);
                        });
                        var buffer = new byte[256];
                        var request = Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                        // Motor speed 50 % of 255; CRC-8 (polynomial 0x07) of the text before it.
                        Assert.StartsWith("#05:16=1;17=127;:221$", request);

                        var reply = Encoding.ASCII.GetBytes("#2.5:12.75$");
                        stream.Write(reply, 0, reply.Length);
                        ProgramFixture.WaitUntil(() => received.Any());
                        Assert.Equal((2.5, 12.75), (received[0].Slope, received[0].Meter));
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void EncryptionRoundTripsAndHashesKnownTexts()
        {
            var encryption = new EncryptionService();
            var cipher = encryption.EncryptText("Gizli şifre\nikinci satır");
            Assert.NotEqual("Gizli şifre\nikinci satır", cipher);
            Assert.Equal("Gizli şifre\nikinci satır", encryption.DecryptText(cipher));
            // Without a named format the password is stretched with PBKDF2 (HMAC-SHA256, 10000 rounds).
            Assert.Equal("42A3E9FD432C9C48FF8A0B3D705439C74AFFC9B1DF1E6DE3C9D81DAA2A9B9574", encryption.CreatePasswordHash("parola", "tuztuztuz"));
            Assert.Equal("F86BEC57560514A042D651529941C2F1C7FB5587", encryption.CreatePasswordHash("parola", "tuz", "SHA1"));
            Assert.Throws<ArgumentException>(() => encryption.CreatePasswordHash("parola", "tuz", "YOK"));
            Assert.Equal("9ab3b2d4bf20ddadcd45d816d2dfadf9", encryption.Md5Hash("RenriNix"));
            Assert.Equal(16, Convert.FromBase64String(encryption.CreateSaltKey(16)).Length);
        }
    }
}
