using DALDENOR;
using DALDENOR.Data;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace AccessControl.Tests
{
    public class DeviceTests : IClassFixture<Link>
    {
        private Link Link;
        private SDK SDK;
        private Stubs.Device Device;

        public DeviceTests(Link Link)
        {
            this.Link = Link;
            SDK = Link.SDK;
            Device = Link.Device;
        }

        [Fact]
        public void ConnectsOnceTheProbeIsAnswered()
        {
            List<string> Events = Link.Since(0);
            int Sent = Events.IndexOf("sent CMD;NAME=SERIAL;ID=1");
            int Received = Events.IndexOf("received CMD;ID=1;VALUE=1234");
            Assert.InRange(Sent, 0, Received - 1);
            Assert.Equal(Received + 1, Events.IndexOf("connected"));
        }

        [Fact]
        public void KeepsTheClock()
        {
            Link.Until(delegate()
            {
                return Device.Time == System.DateTime.Now.ToString("HH.mm") && Device.Date == Date.Now.ToLongString();
            });
        }

        [Fact]
        public void OpensAndClosesTheLock()
        {
            int From = Link.Mark();
            SDK.Door.Open(DoorAction.Open, 5);
            Link.Wait(From, "opened True");
            Assert.True(Device.IsOpen);
            SDK.Door.Open(DoorAction.Close, 5);
            Link.Wait(From, "closed False");
            Assert.False(Device.IsOpen);
        }

        [Fact]
        public void RefreshReadsOperationAndKeys()
        {
            Device.Operation = "OPEN";
            Device.Keys = new string[] { "0012345678", null, null, null, "0087654321" };
            int From = Link.Mark();
            SDK.Refresh();
            Link.Wait(From, "refreshed");
            Assert.Equal(DoorOperation.Open, SDK.Door.Operation);
            Assert.Equal("0012345678", SDK.Door.Keys[0].Number);
            Assert.Equal("0000000000", SDK.Door.Keys[1].Number);
            Assert.Equal("0087654321", SDK.Door.Keys[4].Number);
        }

        [Fact]
        public void SaveWritesSettingsAndTitles()
        {
            SDK.Door.Operation = DoorOperation.Open;
            SDK.Door.Keys[2] = new DALDENOR.Data.Card("0099999999");
            SDK.Salons[0].Name = "سالن الف";
            SDK.Salons[1].Name = "سالن ب";
            int From = Link.Mark();
            SDK.Save();
            Link.Wait(From, "saved");
            Assert.Equal("OPEN", Device.Operation);
            Assert.Equal("0099999999", Device.Keys[2]);
            Assert.Equal(new string[] { "سالن الف", "سالن ب" }, Device.Titles);
        }

        [Fact]
        public void ShowsMessagesAndTitles()
        {
            int From = Link.Mark();
            SDK.ShowMessage("خوش آمدید", 5, MessageBoxIcon.Information);
            Link.Wait(From, "message shown");
            Assert.Equal("خوش آمدید", Device.Shown);
            Device.Titles = new string[] { "الف", "ب" };
            SDK.ShowSalon(5);
            Link.Wait(From, "salon shown");
            Assert.Equal("الف | ب", Device.Shown);
        }

        [Fact]
        public void ReportsTheHallChosen()
        {
            int From = Link.Mark();
            Device.Do("salon 2");
            Device.Do("salon 2");
            Device.Do("salon 1");
            Link.Wait(From, "selected 1");
            Assert.Equal(new string[] { "changed 2", "selected 2", "selected 2", "changed 1", "selected 1" },
                Link.Since(From).FindAll(delegate(string E) { return E.StartsWith("changed") || E.StartsWith("selected"); }));
            Assert.Same(SDK.Salons[0], SDK.SelectedSalon);
        }

        [Fact]
        public void ReadsKnownCardsOnly()
        {
            Link.Until(delegate() { return Device.Reader; });
            SDK.Cards = new List<string> { "0012345678" };
            int From = Link.Mark();
            Device.Do("card 0000000009");
            Device.Do("card 0012345678");
            Link.Wait(From, "card 0012345678");
            Assert.DoesNotContain("card 0000000009", Link.Since(From));
        }
    }

    /// <summary>
    /// Jobs that change the whole device, on a link of their own.
    /// </summary>
    public class DeviceLossTests : IClassFixture<Link>
    {
        private Link Link;

        public DeviceLossTests(Link Link)
        {
            this.Link = Link;
        }

        [Fact]
        public void ResetsTheDevice()
        {
            Link.Until(delegate() { return Link.Device.Reader; });
            Link.Device.Keys[0] = "0012345678";
            Link.SDK.Reset();
            Link.Until(delegate() { return !Link.Device.Reader && Link.Device.Keys[0] == null; });
        }

        [Fact]
        public void LosesAndFindsTheDevice()
        {
            int From = Link.Mark();
            Link.Device.Answering = false;
            Link.Wait(From, "disconnected");
            Link.Until(delegate() { return File.ReadAllLines(Link.DevLog).Length == 2; });
            Link.Device.Answering = true;
            Link.Wait(From, "connected");
            Link.Until(delegate() { return Link.SDK.Connected; });
        }

        [Fact]
        public async Task DisconnectsFromAnUnpluggedPort()
        {
            string Port = Path.Combine(Directory.CreateTempSubdirectory().FullName, "tty");
            Stubs.Device Device = new Stubs.Device(Port, "1234");
            SDK SDK = new SDK(Port, 0, "", "");
            Assert.Null(SDK.Connect());
            Device.Dispose();
            Task<System.Exception> Closing = Task.Run(delegate() { return SDK.Disconnect(); });
            Assert.Same(Closing, await Task.WhenAny(Closing, Task.Delay(5000)));
            Assert.Null(await Closing);
        }
    }
}
