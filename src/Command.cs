using DALDENOR.Data;
using DALDENOR.Threading;
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace DALDENOR
{
    /// <summary>
    /// این نماینده برای رویدادهایی استفاده می شود که فقط فرستنده دارند
    /// </summary>
    public delegate void EventHandler1(object Sender);

    /// <summary>
    /// این نماینده برای رویدادهایی استفاده می شود که فرستنده و یک متن دارند
    /// </summary>
    public delegate void EventHandler2(object Sender, string Data);

    /// <summary>
    /// این کلاس یک دستور را نگهداری می کند که به شکل یک خط اسکی مانند
    /// CMD;NAME=DOOR;ACTION=OPEN;DELAY=5;ID=7 بین رایانه و کنترل رد و بدل می شود
    /// </summary>
    public class Command
    {
        public CommandMode Mode;

        private List<Parameter> Parameters;

        /// <summary>
        /// این متغیر زمان انتظار برای پاسخ را به میلی ثانیه نگهداری می کند
        /// </summary>
        public int TimeOut;

        private string result;

        /// <summary>
        /// این متغیر نشان می دهد که پاسخ دستور رسیده است
        /// </summary>
        private volatile bool Replied;

        /// <summary>
        /// این رویداد پیش از نوشتن دستور روی درگاه اجرا می شود
        /// </summary>
        public event EventHandler1 Executed;

        /// <summary>
        /// این رویداد زمانی اجرا می شود که پاسخ دستور رسیده است
        /// </summary>
        public event EventHandler1 Received;

        /// <summary>
        /// این رویداد یک بار اجرا می شود اگر تا پایان زمان انتظار پاسخی نرسد
        /// </summary>
        public event EventHandler1 TimeOuted;

        public Command(CommandMode Mode)
        {
            this.Mode = Mode;
            Parameters = new List<Parameter>();
        }

        public void Add(Parameter Parameter)
        {
            Parameters.Add(Parameter);
        }

        /// <summary>
        /// این متد مقدار پارامتر را برمی گرداند، یا null اگر نباشد
        /// </summary>
        public string GetValue(string Name)
        {
            foreach (Parameter Parameter in Parameters)
                if (Parameter.Name == Name)
                    return Parameter.Value == null ? null : Parameter.Value.ToString();
            return null;
        }

        /// <summary>
        /// این خصوصیت پاسخ دستور را نگهداری می کند و مقدار دادن به آن رویداد Received را اجرا می کند
        /// </summary>
        public string Result
        {
            get { return result; }
            set
            {
                result = value;
                Replied = true;
                if (Received != null)
                    Received(this);
            }
        }

        public override string ToString()
        {
            string Text = Mode.ToString();
            foreach (Parameter Parameter in Parameters)
                Text += ";" + Parameter.Name + "=" + Parameter.Value;
            return Text;
        }

        /// <summary>
        /// این متد یک خط را به دستور تبدیل می کند، یا null اگر خط دستور نباشد
        /// </summary>
        public static Command Parse(string Text)
        {
            string[] Parts = (Text ?? "").Trim().Split(';');
            if (!Enum.IsDefined(typeof(CommandMode), Parts[0]))
                return null;
            Command Command = new Command((CommandMode)Enum.Parse(typeof(CommandMode), Parts[0]));
            for (int i = 1; i < Parts.Length; i++)
            {
                int Index = Parts[i].IndexOf('=');
                if (Index < 1)
                    return null;
                Command.Add(new Parameter(Parts[i].Substring(0, Index), Parts[i].Substring(Index + 1)));
            }
            return Command;
        }

        /// <summary>
        /// این متد دستور را روی درگاه می نویسد و خطا را برمی گرداند، یا null اگر نوشته شود
        /// </summary>
        public Exception Execute(SerialPort SerialPort)
        {
            if (Executed != null)
                Executed(this);
            Timer Timer = new Timer(TimeOut, 0, 1);
            Timer.Tick += delegate(object Sender)
            {
                if (!Replied && TimeOuted != null)
                    TimeOuted(this);
            };
            Timer.Enabled = true;
            try
            {
                SerialPort.WriteLine(ToString());
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }
    }
}
