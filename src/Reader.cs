using DALDENOR.Data;
using System;
using System.IO.Ports;

namespace DALDENOR
{
    /// <summary>
    /// این کلاس برای خواندن کارت از سخت افزار استفاده می شود
    /// </summary>
    public class Reader
    {
        /// <summary>
        /// این خصوصیت برای فعال و غیرفعال کردن فعالیت خواندن کارت در سخت افزار استفاده می شود
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// این خصوصیت برای ذخیره کارت خوانده شده استفاده می شود
        /// </summary>
        private DALDENOR.Data.Card card { get; set; }

        /// <summary>
        /// این خصوصیت برای ذخیره و دسترسی به کلاس کنترل سخت افزاری دستگاه استفاده می شود
        /// </summary>
        private SDK SDK { get; set; }

        /// <summary>
        /// این خصوصیت برای ذخیره زمان خواندن آخرین کارت استفاده می شود
        /// </summary>
        private System.DateTime Time { get; set; }

        /// <summary>
        /// این خصوصیت برای ذخیره مدت زمان در واحد ثانیه برای نگهداری کارت آخر خوانده شده استفاده می شود
        /// </summary>
        private byte ReadCardTime { get; set; }

        /// <summary>
        /// این خصوصیت به متغیر خصوصی کارت اشاره میکند
        /// </summary>
        public DALDENOR.Data.Card Card
        {
            get { return card; }
        }

        /// <summary>
        /// ReadCardTime is the number of seconds during which later card reads are ignored after a
        /// match.
        /// </summary>
        public Reader(SDK SDK, byte ReadCardTime = 3)
        {
            this.SDK = SDK;
            this.ReadCardTime = ReadCardTime;
            this.Time = System.DateTime.Now;
        }

        public void SetEnabled()
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "READER"));
            // The value is sent as "TRUE" or "FALSE".
            Command.Add(new Parameter("ENABLED", this.Enabled.ToString().ToUpper()));
            Command.TimeOut = 1000;
            Command.Received += delegate(object Sender)
            {
                if (Command.Result == "OK" && EnabledUpdated != null)
                    EnabledUpdated(this);
            };
            SDK.Add(Command);
        }

        /// <summary>
        /// این متد برای ثبت کردن کارت دریافت شده استفاده می شود
        /// </summary>
        /// <param name="Card"></param>
        internal void SetCard(DALDENOR.Data.Card Card)
        {
            if (Card != null)
            {
                // With no CardRecevied subscriber, scans are ignored completely and Card is never
                // updated.
                if (CardRecevied != null)
                {
                    // The hold time starts only after a matching card, so unknown cards never
                    // block the next read.
                    if ((System.DateTime.Now - this.Time).TotalSeconds < this.ReadCardTime)
                        return;
                    card = Card;
                    // The card number must match an entry in SDK.Cards exactly, as returned by
                    // Card.GetList.
                    if (this.SDK.Cards != null && this.SDK.Cards.IndexOf(Card.Number) > -1)
                    {
                        this.Time = System.DateTime.Now;
                        CardRecevied(this.SDK, Card.Number);
                    }
                }
            }
        }

        /// <summary>
        /// این رویداد برای استفاده و اطلاع دریافت داده سخت افزار استفاده می شود
        /// </summary>
        public event EventHandler2 CardRecevied;

        public event EventHandler1 EnabledUpdated;
    }
}
