using System;
using System.Threading;

namespace DALDENOR.Threading
{
    /// <summary>
    /// این کلاس رویداد Tick را بعد از DueTime و سپس هر Period میلی ثانیه، به تعداد Count بار
    /// (صفر: تا زمان غیرفعال شدن) روی رشته پس زمینه خودش اجرا می کند
    /// </summary>
    public class Timer
    {
        public int DueTime;
        public int Period;
        public int Count;

        /// <summary>
        /// این متغیر رشته در حال اجرای تایمر را نگهداری می کند
        /// </summary>
        private volatile Thread Worker;

        public event EventHandler1 Tick;

        public Timer(int DueTime, int Period, int Count)
        {
            this.DueTime = DueTime;
            this.Period = Period;
            this.Count = Count;
        }

        public bool Enabled
        {
            get { return Worker != null; }
            set
            {
                lock (this)
                {
                    if (value == (Worker != null))
                        return;
                    Worker = value ? new Thread(Run) : null;
                    if (value)
                    {
                        Worker.IsBackground = true;
                        Worker.Start();
                    }
                }
            }
        }

        private void Run()
        {
            Thread Self = Thread.CurrentThread;
            Thread.Sleep(DueTime);
            for (int i = 0; Worker == Self && (Count == 0 || i < Count); i++)
            {
                if (i > 0)
                    Thread.Sleep(Period);
                if (Worker == Self && Tick != null)
                    Tick(this);
            }
            lock (this)
            {
                if (Worker == Self)
                    Worker = null;
            }
        }
    }
}
