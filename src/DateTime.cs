using DALDENOR.Data;
using DALDENOR.Font;
using System;
using Time = DALDENOR.Data.Time;

namespace DALDENOR
{
    public class DateTime
    {
        /// <summary>
        /// این متغیر برای نگهداری مقدار زمان سیستم استفاده می شود
        /// </summary>
        private Time TimeValue;

        /// <summary>
        /// این متغیر برای نگهداری مقدار تاریخ سیستم استفاده می شود
        /// </summary>
        private Date DateValue;

        /// <summary>
        /// این متغیر به سی دی کی دستگاه اشاره میکند
        /// </summary>
        private SDK SDK;

        public DateTime(SDK SDK)
        {
            this.SDK = SDK;
            // Zero values make sure the first Refresh always sends the time and the date.
            TimeValue = new Time(0, 0, 0);
            DateValue = new Date(0, 0, 0);
            TimeUpdated += new EventHandler1(DateTime_TimeUpdated);
        }

        public void Clean()
        {
            TimeValue = new Time(0, 0, 0);
            DateValue = new Date(0, 0, 0);
        }

        /// <summary>
        /// این بزار برای زمان سنج استفاده می شود
        /// </summary>
        public event EventHandler1 TimeUpdated;

        /// <summary>
        /// این رویداد برای فعال کردن تاریخ سنج استفاده می شود
        /// </summary>
        public event EventHandler1 DateUpdated;

        /// <summary>
        /// این متد برای ارسال زمان به درون استفاده می شود
        /// </summary>
        private void SetTime()
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "TIME"));
            // Hour and minute are padded to two digits, so 9:05 is sent as "09.05".
            string h = (TimeValue.Hour < 10 ? "0" + TimeValue.Hour.ToString() : TimeValue.Hour.ToString());
            string m = (TimeValue.Minute < 10 ? "0" + TimeValue.Minute.ToString() : TimeValue.Minute.ToString());
            Command.Add(new Parameter("VALUE", h + "." + m));
            Command.TimeOut = 3000;
            Command.Received += delegate(object Sender)
            {
                if (Command.Result == "OK" && TimeUpdated != null)
                    TimeUpdated(SDK);
            };
            SDK.Add(Command);
        }

        /// <summary>
        /// این متد برای ارسال تاریخ به درون استفاده می شود
        /// </summary>
        private void SetDate()
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "DATE"));
            Command.Add(new Parameter("VALUE", TextGenerator.ConvertToString(DateValue.ToLongString())));
            Command.TimeOut = 3000;
            Command.Received += delegate(object Sender)
            {
                if (Command.Result == "OK" && DateUpdated != null)
                    DateUpdated(SDK);
            };
            SDK.Add(Command);
        }

        public void Refresh()
        {
            Time Time = Time.Now;
            // Only hour and minute are compared, so the device is updated at most once per minute.
            if (Time.Hour * 60 + Time.Minute != TimeValue.Hour * 60 + TimeValue.Minute)
            {
                TimeValue = Time;
                SetTime();
            }
            else
            {
                // When the time is unchanged, the date check runs directly, since no TimeUpdated
                // reply will come to trigger it.
                DateTime_TimeUpdated(SDK);
            }
        }

        private void DateTime_TimeUpdated(object Sender)
        {
            Date Date = Date.Now;
            // Dates are compared through ToString, so two Date objects with the same text count as
            // equal.
            if (Date.ToString() != DateValue.ToString())
            {
                DateValue = Date;
                SetDate();
            }
        }
    }
}
