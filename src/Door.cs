using DALDENOR.Data;
using System;
using System.IO.Ports;

namespace DALDENOR
{
    /// <summary>
    /// این کلاس برای کنترل در استفاده می شود
    /// </summary>
    public class Door
    {
        /// <summary>
        /// این رویداد زمانی اجرا می شود که قفل باز می شود
        /// </summary>
        public event EventHandler1 DoorOpened;

        /// <summary>
        /// این رویداد زمانی اجرا می شود که قفل بسته می شود
        /// </summary>
        public event EventHandler1 DoorClosed;

        /// <summary>
        /// این متغیر برای تنظیمات عملیات درون کنترل استفاده می شود
        /// </summary>
        public DoorOperation Operation;

        /// <summary>
        /// این آرایه برای گرفتن تنظیمات باز کردن قفل استفاده می شود
        /// </summary>
        public DALDENOR.Data.Card[] Keys;
        
        /// <summary>
        /// این متغیر مقدار وضعیت درب کنترل را نگهداری می کند
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// این متغیر به سی دی کی دستگاه اشاره میکند
        /// </summary>
        private SDK SDK;

        /// <summary>
        /// این خصوصیت برای گرفتن وضعیت درب درون کنترل استفاده می شود
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
        }

        /// <summary>
        /// این سازنده برای نمونه سازی اولیه استفاده می شود
        /// </summary>
        /// <param name="SDK"></param>
        public Door(SDK SDK)
        {
            // The door sends every command through the shared SDK queue and receives its replies
            // through that queue's events.
            this.SDK = SDK;
            isOpen = false;
            Operation = DoorOperation.Command;
            // Five master key slots map to device indexes 1 to 5; a ten-zero card stands for an
            // empty slot.
            Keys = new DALDENOR.Data.Card[5] 
            { 
                new DALDENOR.Data.Card("0000000000"),
                new DALDENOR.Data.Card("0000000000"),
                new DALDENOR.Data.Card("0000000000"),
                new DALDENOR.Data.Card("0000000000"),
                new DALDENOR.Data.Card("0000000000")
            };

            // These handlers chain the reads and writes, so each step is queued only after the
            // previous reply arrives.
            OperationReceived += new EventHandler1(Door_OperationReceived);
            OperationUpdated += new EventHandler1(Door_OperationUpdated);

            Key1Updated += new EventHandler1(Door_Key1Updated);
            Key1Received += new EventHandler1(Door_Key1Received);

            Key2Updated += new EventHandler1(Door_Key2Updated);
            Key2Received += new EventHandler1(Door_Key2Received);

            Key3Updated += new EventHandler1(Door_Key3Updated);
            Key3Received += new EventHandler1(Door_Key3Received);

            Key4Updated += new EventHandler1(Door_Key4Updated);
            Key4Received += new EventHandler1(Door_Key4Received);

            Key5Updated += new EventHandler1(Door_Key5Updated);
            Key5Received += new EventHandler1(Door_Key5Received);
        }

        /// <summary>
        /// این سازنده برای تخریب نمونه استفاده می شود
        /// </summary>
        ~Door(){}

        /// <summary>
        /// این متد برای باز و بند کردن در درون کنترل استفاده می شود
        /// </summary>
        /// <param name="Action"></param>
        /// <param name="Delay"></param>
        public void Open(DoorAction Action, uint Delay)
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "DOOR"));
            Command.Add(new Parameter("ACTION", Action.ToString().ToUpper()));
            Command.Add(new Parameter("DELAY", Delay));
            // Commands wait 3000 ms for a reply before their timeout event fires.
            Command.TimeOut = 3000;
            SDK.Add(Command);
        }

        /// <summary>
        /// این متد برای توضیف فرمان در تنظیمات درون کنترل استفاده می شود
        /// </summary>
        private void SetOperation()
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "DOOR"));
            Command.Add(new Parameter("OPERATION", Operation.ToString().ToUpper()));
            Command.TimeOut = 3000;
            Command.Received += delegate(object Sender)
            {
                // OperationUpdated starts the key-writing chain, so a reply other than "OK" stops
                // Save before any key is written.
                if (Command.Result == "OK" && OperationUpdated != null)
                    OperationUpdated(SDK);
            };
            SDK.Add(Command);
        }

        /// <summary>
        /// این متد برای گرفتن فرمان در تنظیمات درون کنترل استفاده می شود
        /// </summary>
        private void GetOperation()
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "DOOR"));
            Command.Add(new Parameter("OPERATION", "?"));
            Command.TimeOut = 3000;
            Command.Received += delegate(object Sender)
            {
                if (Command.Result != null)
                {
                    // Replies other than "OPEN" or "COMMAND" keep the current Operation value but
                    // still continue the refresh chain.
                    if (Command.Result == "OPEN")
                        Operation = DoorOperation.Open;
                    else if (Command.Result == "COMMAND")
                        Operation = DoorOperation.Command;
                    if (OperationReceived != null)
                        OperationReceived(SDK);
                }
            };
            SDK.Add(Command);
        }

        /// <summary>
        /// این متد برای ارتباط با درون و تنطیم کد کلید برای باز شدن درون استفاده می شود
        /// </summary>
        /// <param name="Index"></param>
        private void SetKey(int Index)
        {
            // Indexes outside 1 to 5 are ignored silently, which also ends any chain that reaches
            // them.
            if (Index < 1 || Index > 5)
                return;
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "MASTER"));
            Command.Add(new Parameter("INDEX", Index));
            // Keys uses zero-based positions while the device counts from 1.
            Command.Add(new Parameter("VALUE", Keys[Index - 1]));
            Command.TimeOut = 3000;
            Command.Received += delegate(object Sender)
            {
                if (Command.Result == "OK")
                {
                    switch (Index)
                    {
                        case 1:
                            if (Key1Updated != null)
                                Key1Updated(SDK);
                            break;
                        case 2:
                            if (Key2Updated != null)
                                Key2Updated(SDK);
                            break;
                        case 3:
                            if (Key3Updated != null)
                                Key3Updated(SDK);
                            break;
                        case 4:
                            if (Key4Updated != null)
                                Key4Updated(SDK);
                            break;
                        case 5:
                            if (Key5Updated != null)
                                Key5Updated(SDK);
                            break;
                    }
                }
            };
            SDK.Add(Command);
        }

        /// <summary>
        /// این متد برای ارتباط با درون و گرفتن کد کلید باز شدن درون استفاده می شود
        /// </summary>
        /// <param name="Index"></param>
        private void GetKey(int Index)
        {
            if (Index < 1 || Index > 5)
                return;
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "MASTER"));
            Command.Add(new Parameter("INDEX", Index));
            Command.TimeOut = 3000;
            Command.Received += delegate(object Sender)
            {
                // "NONE" from the device means an empty slot and is stored as the ten-zero
                // placeholder card.
                if (Command.Result == "NONE")
                    Keys[Index - 1] = new DALDENOR.Data.Card("0000000000");
                else
                    Keys[Index - 1] = new DALDENOR.Data.Card(Command.Result);
                // The KeyNReceived events are raised without a null check; they are never null
                // here because the constructor subscribes to each one.
                switch (Index)
                {
                    case 1:
                        Key1Received(SDK);
                        break;
                    case 2:
                        Key2Received(SDK);
                        break;
                    case 3:
                        Key3Received(SDK);
                        break;
                    case 4:
                        Key4Received(SDK);
                        break;
                    case 5:
                        Key5Received(SDK);
                        break;
                }
            };
            SDK.Add(Command);
        }

        /// <summary>
        /// این متد برای ثبت وضعیت درب درون استفاده می شود
        /// </summary>
        /// <param name="IsOpen"></param>
        internal void SetStatus(bool IsOpen)
        {
            this.isOpen = IsOpen;
            if (IsOpen && DoorOpened != null)
                DoorOpened(this);
            else if (!IsOpen && DoorClosed != null)
                DoorClosed(this);
        }

        /// <summary>
        /// این متد برای دریافت وضیت درب درون از سخت افزار استفاده می شود
        /// </summary>
        private void GetStatus()
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "DOOR"));
            Command.Add(new Parameter("STATUS", "?"));
            Command.TimeOut = 3000;
            Command.Received += delegate(object Sender)
            {
                if (Command.Result != null)
                {
                    // The status changes only on a real transition, so repeated identical replies
                    // raise no events.
                    if (Command.Result == "OPEN" && !IsOpen)
                        SetStatus(true);
                    else if (Command.Result == "CLOSE" && IsOpen)
                        SetStatus(false);
                }
            };
            SDK.Add(Command);
        }

        internal void Refresh()
        {
            // Refresh reads the operation and then keys 1 to 5, one after another, and raises
            // Refreshed after key 5.
            GetOperation();
        }
        internal event EventHandler1 OperationUpdated;
        internal event EventHandler1 OperationReceived;
        private void Door_OperationReceived(object Sender)
        {
            GetKey(1);
        }
        internal event EventHandler1 Key1Updated;
        internal event EventHandler1 Key1Received;
        private void Door_Key1Received(object Sender)
        {
            GetKey(2);
        }
        internal event EventHandler1 Key2Updated;
        internal event EventHandler1 Key2Received;
        private void Door_Key2Received(object Sender)
        {
            GetKey(3);
        }
        internal event EventHandler1 Key3Updated;
        internal event EventHandler1 Key3Received;
        private void Door_Key3Received(object Sender)
        {
            GetKey(4);
        }
        internal event EventHandler1 Key4Updated;
        internal event EventHandler1 Key4Received;
        private void Door_Key4Received(object Sender)
        {
            GetKey(5);
        }
        internal event EventHandler1 Key5Updated;
        internal event EventHandler1 Key5Received;
        private void Door_Key5Received(object Sender)
        {
            if (Refreshed != null)
                Refreshed(SDK);
        }
        internal event EventHandler1 Refreshed;

        internal void Save()
        {
            // Save writes the operation and then keys 1 to 5, one after another, and raises Saved
            // after the last "OK"; a failed step stops the chain without raising Saved.
            SetOperation();
        }
        internal event EventHandler1 Saved;

        internal void Door_OperationUpdated(object Sender)
        {
            SetKey(1);
        }
        internal void Door_Key1Updated(object Sender)
        {
            SetKey(2);
        }
        internal void Door_Key2Updated(object Sender)
        {
            SetKey(3);
        }
        internal void Door_Key3Updated(object Sender)
        {
            SetKey(4);
        }
        internal void Door_Key4Updated(object Sender)
        {
            SetKey(5);
        }
        internal void Door_Key5Updated(object Sender)
        {
            if (Saved != null)
                Saved(SDK);
        }
    }
}
