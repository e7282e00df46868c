/*
 * Joins an SDK to a Device through a shared tty path in a temporary folder and records each SDK,
 * door and reader event as a text entry in a locked list. Tests take a Mark, act, then call Wait
 * or Since from that mark; Until polls a condition and fails the test on timeout.
 */
using DALDENOR;
using Stubs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace AccessControl.Tests
{
    /// <summary>
    /// One SDK joined to the device stand-in over a socat link, started as a caller starts it,
    /// with every event it raises written down in order.
    /// </summary>
    public class Link : IDisposable
    {
        public Device Device;
        public SDK SDK;
        public string DevLog;
        private List<string> Events = new List<string>();

        public Link()
        {
            string Folder = Directory.CreateTempSubdirectory().FullName;
            string DevFile = Path.Combine(Folder, "devcon");
            DevLog = Path.Combine(Folder, "devcon.log");
            // The script appends all its arguments as one line to devcon.log, so tests can read
            // DevLog to see how it was called.
            File.WriteAllText(DevFile, "#!/bin/sh\necho \"$*\" >> " + DevLog + "\n");
            // Without the owner execute bit the script could not be run as a program.
            File.SetUnixFileMode(DevFile, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            Device = new Device(Path.Combine(Folder, "tty"), "1234");
            SDK = new SDK(Path.Combine(Folder, "tty"), 0, "", DevFile);
            SDK.DataSent += delegate(object Sender, string Data) { Add("sent " + Data); };
            SDK.DataReceived += delegate(object Sender, string Data) { Add("received " + Data); };
            SDK.PortConnected += delegate(object Sender) { Add("connected"); };
            SDK.PortDisconnected += delegate(object Sender) { Add("disconnected"); };
            SDK.Refreshed += delegate(object Sender) { Add("refreshed"); };
            SDK.Saved += delegate(object Sender) { Add("saved"); };
            SDK.MessageShown += delegate(object Sender) { Add("message shown"); };
            SDK.SalonShown += delegate(object Sender) { Add("salon shown"); };
            // The index is read when the handler runs, so the entry shows the salon selected at
            // that moment.
            SDK.SalonChanged += delegate(object Sender) { Add("changed " + SDK.SelectedSalon.Index); };
            SDK.SalonSelected += delegate(object Sender) { Add("selected " + SDK.SelectedSalon.Index); };
            SDK.Door.DoorOpened += delegate(object Sender) { Add("opened " + SDK.Door.IsOpen); };
            SDK.Door.DoorClosed += delegate(object Sender) { Add("closed " + SDK.Door.IsOpen); };
            SDK.Reader.CardRecevied += delegate(object Sender, string Number) { Add("card " + Number); };
            // Handlers are attached before Start, so events raised during startup are recorded
            // too.
            SDK.Start();
            Until(delegate() { return SDK.Connected; });
        }

        private void Add(string Event)
        {
            lock (Events)
                Events.Add(Event);
        }

        /// <summary>
        /// The events written down from position From on; Since(0) gives them all.
        /// </summary>
        public List<string> Since(int From)
        {
            // Returns a copy that callers can count while events keep arriving; a From past the
            // end gives an empty list.
            lock (Events)
                return Events.Skip(From).ToList();
        }

        public int Mark()
        {
            // With 5 events so far, Mark gives 5 and Since(5) starts at the sixth.
            return Since(0).Count;
        }

        /// <summary>
        /// Waits until Event has come Times times since From.
        /// </summary>
        public void Wait(int From, string Event, int Times = 1)
        {
            // Entries must match whole, so a door wait needs "opened True", not "opened".
            Until(delegate() { return Since(From).Count(delegate(string E) { return E == Event; }) >= Times; });
        }

        public static void Until(Func<bool> Condition)
        {
            // Up to 1000 polls 20 ms apart, about 20 seconds, then one last check fails the test
            // if still false.
            for (int i = 0; i < 1000 && !Condition(); i++)
                Thread.Sleep(20);
            Assert.True(Condition());
        }

        public void Dispose()
        {
            SDK.End();
            Device.Dispose();
        }
    }
}
