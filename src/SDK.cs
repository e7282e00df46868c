using DALDENOR.Data;
using DALDENOR.Font;
using DALDENOR.Threading;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;

namespace DALDENOR
{
    /// <summary>
    /// این کلاس برای کنترل و ارتباط با سخت افزار استفاده می شود
    /// </summary>
    public class SDK
    {
        private uint ReadCardTime
        {
            get;
            set;
        }

        /// <summary>
        /// این لیست برای گرفتن کارت های ثبت شده در سیستم استفاده می شود
        /// </summary>
        public List<string> Cards
        {
            get;
            set;
        }
        
        /// <summary>
        /// این متغیر برای ذخیره آدرس فایل کارت ها استفاده می شود
        /// </summary>
        private string CardSourceFile
        {
            get;
            set;
        }

        /// <summary>
        /// این متغیر برای ذخیره آدرس فایل درایوری سخت افزار استفاده می شود
        /// </summary>
        private string DevFile
        {
            get;
            set;
        }

        /// <summary>
        /// این رویداد زمانی اجرا می شود که داده از درگاه سریال دریافت می شود
        /// </summary>
        public event EventHandler2 DataReceived;

        /// <summary>
        /// این رویداد زمانی اجرا می شود که داده به درگاه سریال ارسال می شود
        /// </summary>
        public event EventHandler2 DataSent;

        /// <summary>
        /// این رویداد زمانی اجرا می شود که درگاه سریال باز می شود 
        /// </summary>
        public event EventHandler1 PortConnected;

        /// <summary>
        /// این رویداد زمانی اجرا می شود که درگاه سریال بسته می شود
        /// </summary>
        public event EventHandler1 PortDisconnected;

        /// <summary>
        /// این رویداد زمانی اجرا میشود که پیغام در درون نمایش داده می شود
        /// </summary>
        public event EventHandler1 MessageShown;

        /// <summary>
        /// این رویداد زمانی اجرا میشود که عنوانها در درون نمایش داده می شود
        /// </summary>
        public event EventHandler1 SalonShown;

        /// <summary>
        /// این رویداد زمانی اجرا می شود که در کنترل مقدار عنوان ها تغییر پیدا می کند
        /// </summary>
        public event EventHandler1 SalonChanged;

        public event EventHandler1 SalonSelected;

        /// <summary>
        /// این متغیر برای ذخیره عنوان انتخاب شده در درون استفاده می شود
        /// </summary>
        private Salon selectedSalon;

        /// <summary>
        /// این رویداد زمانی اجرا می شود که آرایش عنوان ها در کنترل به روز شده است
        /// </summary>
        public event EventHandler1 Refreshed;
        /// <summary>
        /// این رویداد زمانی اجرا می شود که عنوانها در کنترل ذخیره می شوند
        /// </summary>
        public event EventHandler1 Saved;

        /// <summary>
        /// این متغیر برای نگهداری لیست دستورات در حال ارسال استفاده می شود
        /// </summary>
        private List<Command> WaitingCommands;

        /// <summary>
        /// این متغیر برای نگهداری لیست دستورات ارسال شده استفاده می شوند
        /// </summary>
        private List<Command> ExecutedCommands;

        /// <summary>
        /// این متغیر برای دسترسی به سخت افزار استفاده میشود
        /// </summary>
        private SerialPort SerialPort;

        /// <summary>
        /// این متغیر نام درگاه سریال را استفاده می شود
        /// </summary>
        private string Port;

        /// <summary>
        /// این تایمر برای کنترل و باز و بسته کردن درگاه سریال و ارسال و دریافت دستورات استفاده می شود
        /// </summary>
        private Timer Timer1;

        /// <summary>
        /// این تایمر برای ارسال دستور زمان و نمایش اطلاعات استفاده می شود
        /// </summary>
        private Timer Timer2;

        /// <summary>
        /// این متغیر برای ارسال دستور مدیریت می کنند استفاده می شود
        /// </summary>
        private bool Wait = false;

        /// <summary>
        /// این متغیر برای ذخیره تاریخ تضمین استفاده می شود
        /// </summary>
        public Date Guaranteed = null;

        /// <summary>
        /// این متغیر برای مدیریت ارسال دستورات به دستگاه استفاده می شود
        /// </summary>
        public bool Connected;

        /// <summary>
        /// این متغیر برای مدیریت اتصال و عدم اتصال کنترل استفاده می شود
        /// هر زمان که تعداد تلاش از این مقدار عبور کند کنترل به عنوان قطع شده
        /// شناسایی می شود
        /// </summary>
        private int Count = 0;

        /// <summary>
        /// این متغیر به عنوان کد دستور آرسالی به درون استفاده می شود
        /// </summary>
        private uint IdentitySeed;

        /// <summary>
        /// این متغیر نگهداری کنترل درون را به عهده دارد
        /// </summary>
        public Door Door;

        /// <summary>
        /// این متغیر نگهداری 2 آدرس عنوانها در درون را به عهده دارد
        /// </summary>
        public Salon[] Salons;

        /// <summary>
        /// این متغیر برای مقدار دهی ابتدایی متغیر های کنترل دستگاه استفاده می شود
        /// </summary>
        /// <param name="Port"></param>
        /// <param name="ReadCardTime"></param>
        /// <param name="CardSourceFile"></param>
        /// <param name="DevFile"></param>
        public SDK(string Port, byte ReadCardTime, string CardSourceFile, string DevFile)
        {
            this.Port = Port;

            IdentitySeed = 0;
            this.CardSourceFile = CardSourceFile;
            this.DevFile = DevFile;
            Cards = new List<string>();
            WaitingCommands = new List<Command>();
            ExecutedCommands = new List<Command>();

            // Two hall titles are created with indexes 1 and 2, which the device uses for the
            // INDEX parameter.
            Salons = new Salon[2] { new Salon(1, "سالن 1", this), new Salon(2, "سالن 2", this) };
            // Saving runs as a chain: door first, then hall 1, then hall 2, and SDK.Saved is
            // raised only when every step has replied.
            Salons[0].Saved += new EventHandler1(PGCV1_Salon1Saved);
            Salons[1].Saved += new EventHandler1(PGCV1_Salon2Saved);

            Door = new Door(this);
            Door.Refreshed += new EventHandler1(PGCV1_DoorRefreshed);
            Door.Saved += new EventHandler1(PGCV1_DoorSaved);

            DateTime = new DateTime(this);
            Reader = new Reader(this, ReadCardTime);
        }

        /// <summary>
        /// این متد برای باز کردن و ایجاد درگاه سریال استفاده می شود
        /// </summary>
        /// <returns></returns>
        public Exception Connect()
        {
            try
            {
                if (SerialPort == null)
                {
                    // The port is built once and reused, so the DataReceived handler is attached
                    // only one time.
                    SerialPort = new SerialPort(Port);
                    SerialPort.Handshake = Handshake.None;
                    SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
                    SerialPort.ReadTimeout = 1000;
                    SerialPort.WriteTimeout = 1000;
                }
                if (SerialPort != null && !SerialPort.IsOpen)
                {
                    // Buffers are flushed and the port closed before reopening; pending queued
                    // commands are dropped because the device cannot answer them on the new
                    // session.
                    Disconnect();
                    SerialPort.Open();
                    lock (WaitingCommands)
                        WaitingCommands.Clear();
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// این متد برای بستن اتصال درگاه سریال استفاده می شود
        /// </summary>
        /// <returns></returns>
        public Exception Disconnect()
        {
            try
            {
                // Discarding can race with incoming bytes, so the loop repeats until both buffers
                // read empty; a port whose device is gone reads -1, and the loop stops.
                while (SerialPort.BytesToRead > 0 || SerialPort.BytesToWrite > 0)
                {
                    SerialPort.DiscardInBuffer();
                    SerialPort.DiscardOutBuffer();
                }
                // Disconnect throws on a null port, and the error is returned as a value rather
                // than thrown.
                SerialPort.Close();
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// این متد برای شروع به کار کردن عملکردهای دستگاه استفاده می شود
        /// </summary>
        public void Start()
        {
            // Start runs only once; End disables the timers but does not clear them, so calling
            // Start again does nothing.
            if (Timer1 == null && Timer2 == null)
            {
                ResetDevice();

                // Timer1 sends queued commands one at a time, and Timer2 checks the connection
                // every 2000 ms after a 1000 ms start delay.
                Timer1 = new Timer(1, 5, 0);
                Timer1.Tick += new EventHandler1(Timer1_Tick);
                Timer1.Enabled = true;

                Timer2 = new Timer(1000, 2000, 0);
                Timer2.Tick += new EventHandler1(Timer2_Tick);
                Timer2.Enabled = true;
            }
        }

        /// <summary>
        /// این متد برای بستن تایمرهای استفاده شده استفاده می شود
        /// </summary>
        public void End()
        {
            if (Timer1 != null && Timer2 != null)
            {
                Timer1.Enabled = false;
                Timer2.Enabled = false;
            }
        }

        /// <summary>
        /// این متد برای ثبت کردن دستورات در لیست دستورات ارسالی استفاده می شود
        /// </summary>
        /// <param name="Command"></param>
        public void Add(Command Command)
        {
            // Each command gets a unique ID that is used to match its reply; ID "000" is kept for
            // messages the device sends on its own. Callers, the timers and the serial port's
            // thread all add, so the seed and the list change under the list's lock.
            lock (WaitingCommands)
            {
                IdentitySeed++;
                Command.Add(new Parameter("ID", IdentitySeed.ToString()));
                WaitingCommands.Add(Command);
            }
        }

        /// <summary>
        /// این متد برای ری ست کردن کنترل استفاده می شود
        /// </summary>
        public void Reset()
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "RESET"));
            Command.TimeOut = 3000;
            Add(Command);
        }

        /// <summary>
        /// این متد برای نمایش پیغام در درون استفاده می شود
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="Delay"></param>
        /// <param name="Icon"></param>
        public void ShowMessage(string Text, uint Delay, MessageBoxIcon Icon)
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "MESSAGE"));
            Command.Add(new Parameter("TEXT", TextGenerator.ConvertToString(Text)));
            Command.Add(new Parameter("ICON", Icon.ToString().ToUpper()));
            Command.Add(new Parameter("DELAY", Delay));
            Command.TimeOut = 3000;
            Command.Received += delegate(object Sender)
            {
                if (Command.Result == "OK" && MessageShown != null)
                    MessageShown(this);
            };
            Add(Command);
        }

        /// <summary>
        /// این متد برای نمایش عنوان ها در درون استفاده می شود
        /// </summary>
        /// <param name="Delay"></param>
        public void ShowSalon(int Delay)
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "SALON"));
            Command.Add(new Parameter("DELAY", Delay));
            Command.TimeOut = 3000;
            Command.Received += delegate(object Sender)
            {
                if (Command.Result == "OK" && SalonShown != null)
                    SalonShown(this);
            };
            Add(Command);
        }

        public void Refresh()
        {
            Door.Refresh();
        }
        private void PGCV1_DoorRefreshed(object Sender)
        {
            if (Refreshed != null)
                Refreshed(this);
        }

        public void Save()
        {
            Door.Save();
        }
        private void PGCV1_DoorSaved(object Sender)
        {
            Salons[0].Save();
        }
        private void PGCV1_Salon1Saved(object Sender)
        {
            Salons[1].Save();
        }
        private void PGCV1_Salon2Saved(object Sender)
        {
            if (Saved != null)
                Saved(this);
        }

        /// <summary>
        /// این متد برای دریافت دستورات از کنترل استفاده می شود
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // ReadLine blocks until a newline arrives or the 1000 ms read timeout passes; any
                // error while reading or parsing is swallowed.
                string text = SerialPort.ReadLine();
                if (DataReceived != null)
                    DataReceived(this, text);
                
                Command Command = Command.Parse(text);
                if (Command != null && Command.GetValue("ID") == "000")
                {
                    int index; 
                    switch (Command.GetValue("NAME"))
                    {
                        case "DOOR":
                            Door.SetStatus(Command.GetValue("STATUS") == "OPEN");
                            break;
                        case "CARD":
                            Reader.SetCard(new DALDENOR.Data.Card(Command.GetValue("VALUE")));
                            break;
                        case "SALON":
                            // Indexes 3 and 4 pass this range check, but Salons has only two
                            // entries, so they raise an exception that the catch below swallows.
                            if (Int32.TryParse(Command.GetValue("INDEX"), out index) && index >= 1 && index <= 4)
                            {
                                // SalonChanged fires only on an actual change, while SalonSelected
                                // fires on every report.
                                if (!Salons[index - 1].Equals(selectedSalon))
                                {
                                    selectedSalon = Salons[index - 1];
                                    if (SalonChanged != null)
                                        SalonChanged(this);
                                }
                                if (SalonSelected != null)
                                    SalonSelected(this);
                            }
                            break;
                    }
                }
                else
                {
                    // A reply is matched to the command waiting for it by ID, which is taken from
                    // the list under its lock; setting Result then raises that command's Received
                    // event outside the lock.
                    Command Executed = null;
                    lock (ExecutedCommands)
                        for (int i = 0; Command != null && i < ExecutedCommands.Count; i++)
                            if (ExecutedCommands[i].GetValue("ID") == Command.GetValue("ID"))
                            {
                                Executed = ExecutedCommands[i];
                                ExecutedCommands.Remove(ExecutedCommands[i]);
                                break;
                            }
                    if (Executed != null)
                        Executed.Result = Command.GetValue("VALUE");
                }
            }
            catch { }
        }

        /// <summary>
        /// این متد برای ری ست کردن کنترل استفاده می شود
        /// </summary>
        private void ResetDevice()
        {
            try
            {
                if (File.Exists(DevFile))
                {
                    // The device is restarted through the external tool given by DevFile; nothing
                    // happens when that file does not exist.
                    string HardwareId = @"USB\VID_16C0&PID_05E1&REV_0100";
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    psi.FileName = DevFile;
                    psi.Arguments = "restart " + HardwareId;
                    // The tool runs on its own; only this program's handle to it is released.
                    using (Process.Start(psi))
                    {
                    }
                }
            }
            catch { }
        }

        public Salon SelectedSalon
        {
            get
            {
                return selectedSalon;
            }
        }

        /// <summary>
        /// این متد برای تایمر ارسال دستورات استفاده می شود
        /// </summary>
        /// <param name="Sender"></param>
        private void Timer1_Tick(object Sender)
        {
            // Wait keeps the queue from sending a new command while a sent command is still
            // waiting for its reply or its timeout.
            if (WaitingCommands != null && WaitingCommands.Count > 0 && !Wait)
            {
                // The head is taken under the list's lock, since Connect may have cleared it.
                Command Command = null;
                lock (WaitingCommands)
                    if (WaitingCommands.Count > 0)
                    {
                        Command = WaitingCommands[0];
                        WaitingCommands.RemoveAt(0);
                    }
                if (Command != null)
                {
                    Command.Executed += delegate(object S)
                    {
                        Wait = true;
                    };
                    Command.Received += delegate(object S)
                    {
                        Wait = false;
                    };
                    Command.TimeOuted += delegate(object S)
                    {
                        Wait = false;
                        lock (ExecutedCommands)
                            ExecutedCommands.Remove(Command);
                    };
                    // The command goes into ExecutedCommands before it is sent, so a fast reply
                    // can still find its entry.
                    lock (ExecutedCommands)
                        ExecutedCommands.Add(Command);
                    if (Command.Execute(this.SerialPort) == null)
                        if (DataSent != null)
                            this.DataSent(this, Command.ToString());
                }
            }
        }

        /// <summary>
        /// این متد برای تایمر ارسال دستور تاریخ و نمایش استفاده می شود
        /// </summary>
        /// <param name="Sender"></param>
        private void Timer2_Tick(object Sender)
        {
            // Every tick tries to reopen the port, so the link comes back on its own after a
            // disconnect.
            Connect();
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "SERIAL"));
            Command.TimeOut = 2000;
            Add(Command);
            Command.TimeOuted += delegate(object Sender1)
            {
                this.Count++;
                // Three missed probes in a row, roughly 6 seconds at this interval, count as a
                // lost device: the port closes, the cached date and time are cleared, and the
                // device is restarted.
                if (this.Count >= 3)
                {
                    Disconnect();
                    // Clearing the cached time forces the current time and date to be sent again
                    // once the device reconnects.
                    this.DateTime.Clean();
                    this.Count = 0;
                    ResetDevice();
                    if (this.Connected)
                    {
                        this.Connected = false;
                        if (this.PortDisconnected != null)
                            this.PortDisconnected(this);
                    }
                }
            };
            Command.Received += delegate(object Sender1)
            {
                if (Command != null && Command.Result != null)
                {
                    // The reader is enabled once per reconnect, 1000 ms after the connection is
                    // made.
                    if (!Connected)
                    {
                        if (this.PortConnected != null)
                            this.PortConnected(this);
                        Timer timer = new Timer(1000, 1, 1);
                        timer.Tick += delegate(object Sender3) 
                        {
                            this.Reader.Enabled = true;
                            this.Reader.SetEnabled();
                        };
                        timer.Enabled = true;
                    }

                    this.Connected = true;
                    // Each successful probe sends the time if the minute has changed, then the
                    // date if the day has changed.
                    this.DateTime.Refresh();
                    this.Count = 0;
                }
                else
                    this.Count++;
            };
        }

        /// <summary>
        /// این متد برای بارگذاری اطلاعات درون فایل استفاده می شود
        /// </summary>
        public void Load()
        {
            // GetList can return null; Reader checks for a null list before searching it.
            this.Cards = Card.GetList(CardSourceFile);
        }

        #region " Class Vars"

        public DateTime DateTime;
        public Reader Reader;

        #endregion
    }
}
