// Stand-in for the access-control device: not the device, but a plain program that keeps its
// state and answers the SDK's lines (the wire format in README.md) over a serial link that it
// makes itself with socat. A line typed on standard input is what a person does at the device:
// "card 0012345678", "door open", "door close", "salon 2".
using DALDENOR;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class Device : IDisposable
    {
        public string Serial;
        public string Operation;
        public string[] Keys;
        public string[] Titles;
        public bool Reader;
        public bool IsOpen;
        public string Time;
        public string Date;

        /// <summary>
        /// What the display shows last: a message's text, or the hall titles.
        /// </summary>
        public string Shown;

        /// <summary>
        /// While false the device reads lines and answers none, as a lost device does.
        /// </summary>
        public bool Answering = true;

        private Process Socat;
        private SerialPort Port;

        /// <summary>
        /// Links two pseudo-terminals with socat, the program's end at ProgramEnd, and listens at
        /// the other.
        /// </summary>
        public Device(string ProgramEnd, string Serial)
        {
            this.Serial = Serial;
            Reset();
            string DeviceEnd = ProgramEnd + ".device";
            Socat = Process.Start("socat", "pty,raw,echo=0,link=" + DeviceEnd + " pty,raw,echo=0,link=" + ProgramEnd);
            for (int i = 0; i < 100 && !(File.Exists(DeviceEnd) && File.Exists(ProgramEnd)); i++)
                Thread.Sleep(50);
            Port = new SerialPort(DeviceEnd);
            Port.Open();
            Thread Listener = new Thread(Listen);
            Listener.IsBackground = true;
            Listener.Start();
        }

        private void Reset()
        {
            Operation = "COMMAND";
            Keys = new string[5];
            Titles = new string[] { "", "" };
            Reader = false;
            IsOpen = false;
            Time = null;
            Date = null;
        }

        private void Listen()
        {
            while (Port.IsOpen)
            {
                Command Command;
                try
                {
                    Command = Command.Parse(Port.ReadLine());
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch
                {
                    return;
                }
                if (!Answering || Command == null)
                    continue;
                string Value;
                try
                {
                    Value = Answer(Command);
                }
                catch
                {
                    Value = "ERROR";
                }
                Send("ID=" + Command.GetValue("ID") + ";VALUE=" + Value);
                if (Command.GetValue("NAME") == "DOOR" && Command.GetValue("ACTION") != null && Value == "OK")
                    SetLock(Command.GetValue("ACTION") == "OPEN");
            }
        }

        /// <summary>
        /// Gives the VALUE that answers a command, and keeps what it sets.
        /// </summary>
        private string Answer(Command Command)
        {
            string Value = Command.GetValue("VALUE");
            int Index;
            int.TryParse(Command.GetValue("INDEX"), out Index);
            switch (Command.GetValue("NAME"))
            {
                case "SERIAL":
                    return Serial;
                case "RESET":
                    Reset();
                    Console.WriteLine("reset");
                    return "OK";
                case "TIME":
                    Time = Value;
                    Console.WriteLine("time: " + Time);
                    return "OK";
                case "DATE":
                    Date = Decode(Value);
                    Console.WriteLine("date: " + Date);
                    return "OK";
                case "DOOR":
                    string Action = Command.GetValue("ACTION"), Operation = Command.GetValue("OPERATION");
                    if ((Action == "OPEN" || Action == "CLOSE") && Command.GetValue("DELAY") != null)
                    {
                        Console.WriteLine("lock: " + Action + ", delay " + Command.GetValue("DELAY"));
                        return "OK";
                    }
                    if (Operation == "?")
                        return this.Operation;
                    if (Command.GetValue("STATUS") == "?")
                        return IsOpen ? "OPEN" : "CLOSE";
                    if (Operation == "OPEN" || Operation == "COMMAND")
                    {
                        this.Operation = Operation;
                        return "OK";
                    }
                    return "ERROR";
                case "MASTER":
                    if (Index < 1 || Index > 5)
                        return "ERROR";
                    if (Value == null)
                        return Keys[Index - 1] ?? "NONE";
                    Keys[Index - 1] = Value;
                    return "OK";
                case "SALON":
                    if (Command.GetValue("DELAY") != null)
                    {
                        Shown = Titles[0] + " | " + Titles[1];
                        Console.WriteLine("halls: " + Shown + ", delay " + Command.GetValue("DELAY"));
                        return "OK";
                    }
                    if (Index < 1 || Index > 2 || Value == null)
                        return "ERROR";
                    Titles[Index - 1] = Decode(Value);
                    return "OK";
                case "MESSAGE":
                    Shown = Decode(Command.GetValue("TEXT"));
                    Console.WriteLine("message: " + Shown + ", icon " + Command.GetValue("ICON") + ", delay " + Command.GetValue("DELAY"));
                    return "OK";
                case "READER":
                    if (Command.GetValue("ENABLED") != "TRUE" && Command.GetValue("ENABLED") != "FALSE")
                        return "ERROR";
                    Reader = Command.GetValue("ENABLED") == "TRUE";
                    return "OK";
            }
            return "ERROR";
        }

        /// <summary>
        /// Does what a person does at the device: "card N", "door open|close" or "salon N".
        /// </summary>
        public void Do(string Line)
        {
            string[] Words = Line.Trim().Split(' ');
            if (Words.Length != 2)
                return;
            if (Words[0] == "card" && Reader)
                Send("NAME=CARD;VALUE=" + Words[1] + ";ID=000");
            else if (Words[0] == "door")
                SetLock(Words[1] == "open");
            else if (Words[0] == "salon")
                Send("NAME=SALON;INDEX=" + Words[1] + ";ID=000");
        }

        /// <summary>
        /// Opens or closes the lock, and reports it when its state changes.
        /// </summary>
        private void SetLock(bool Open)
        {
            if (Open == IsOpen)
                return;
            IsOpen = Open;
            Console.WriteLine("lock " + (Open ? "open" : "closed"));
            Send("NAME=DOOR;STATUS=" + (Open ? "OPEN" : "CLOSE") + ";ID=000");
        }

        /// <summary>
        /// Writes one line, then pauses, so that the SDK reads each line in its own event.
        /// </summary>
        private void Send(string Line)
        {
            lock (Port)
            {
                Port.WriteLine("CMD;" + Line);
                Thread.Sleep(50);
            }
        }

        private static string Decode(string Hex)
        {
            StringBuilder Text = new StringBuilder();
            for (int i = 0; i + 4 <= Hex.Length; i += 4)
                Text.Append((char)Convert.ToInt32(Hex.Substring(i, 4), 16));
            return Text.ToString();
        }

        public void Dispose()
        {
            Port.Close();
            Socat.Kill();
            Socat.WaitForExit();
        }

        public static void Main(string[] args)
        {
            using (Device Device = new Device(args.Length > 0 ? args[0] : "/tmp/ttyDevice", args.Length > 1 ? args[1] : "0001"))
            {
                Console.WriteLine("device ready; type: card 0012345678, door open, door close, salon 2");
                string Line;
                while ((Line = Console.ReadLine()) != null)
                    Device.Do(Line);
            }
        }
    }
}
