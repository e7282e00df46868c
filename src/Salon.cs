using DALDENOR.Font;
using System;

namespace DALDENOR
{
    public class Salon
    {
        /// <summary>
        /// این متغیر برای ذخیره شماره ردیف عنوان استفاده می شود
        /// </summary>
        public int Index;

        /// <summary>
        /// این متغیر برای ذخیره نام عنوان استفاده می شود
        /// </summary>
        public string Name;

        /// <summary>
        /// این متغیر به سی دی کی درون اشاره میکند
        /// </summary>
        public SDK PGCV1;

        /// <summary>
        /// این سازنده برای نمونه سازی سالن استفاده می شود
        /// </summary>
        public Salon(int Index, string Name, SDK PGCV1)
        {
            // Index is the device's hall position and is sent as INDEX in the SALON command.
            this.Index = Index; this.Name = Name;
            this.PGCV1 = PGCV1;
            TitleUpdated += new EventHandler1(Salon_TitleUpdated);
        }

        /// <summary>
        /// این متد برای ارسال عنوان به درون استفاده می شود
        /// </summary>
        private void SetTitle()
        {
            Command Command = new Command(DALDENOR.Data.CommandMode.CMD);
            Command.Add(new DALDENOR.Data.Parameter("NAME", "SALON"));
            Command.Add(new DALDENOR.Data.Parameter("INDEX", Index));
            Command.Add(new DALDENOR.Data.Parameter("VALUE", DALDENOR.Font.TextGenerator.ConvertToString(Name)));
            // Title writes time out after 1000 ms, shorter than the 3000 ms used by door commands.
            Command.TimeOut = 1000;
            Command.Received += delegate(object Sender)
            {
                // Saved is raised only after the device replies "OK", so a failed write stops the
                // save chain at this hall.
                if (Command.Result == "OK" && TitleUpdated != null)
                    TitleUpdated(this);
            };
            PGCV1.Add(Command);
        }

        internal event EventHandler1 Saved;

        internal void Save()
        {
            SetTitle();
        }
        internal event EventHandler1 TitleUpdated;
        internal void Salon_TitleUpdated(object Sender)
        {
            if (Saved != null)
                Saved(PGCV1);
        }
    }
}
