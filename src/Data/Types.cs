using System;

namespace DALDENOR.Data
{
    /// <summary>
    /// این شمارش نوع دستور ارسالی به کنترل را مشخص می کند
    /// </summary>
    public enum CommandMode
    {
        CMD
    }

    /// <summary>
    /// این شمارش نحوه عملکرد درب را مشخص می کند
    /// </summary>
    public enum DoorOperation
    {
        Open,
        Command
    }

    /// <summary>
    /// این شمارش باز یا بسته کردن قفل را مشخص می کند
    /// </summary>
    public enum DoorAction
    {
        Open,
        Close
    }

    /// <summary>
    /// این شمارش نماد پیغام روی نمایشگر کنترل را مشخص می کند
    /// </summary>
    public enum MessageBoxIcon
    {
        None,
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// این کلاس یک پارامتر دستور را با نام و مقدار آن نگهداری می کند
    /// </summary>
    public class Parameter
    {
        public string Name;
        public object Value;

        public Parameter(string Name, object Value)
        {
            this.Name = Name;
            this.Value = Value;
        }
    }

    /// <summary>
    /// این کلاس شماره یک کارت را نگهداری می کند
    /// </summary>
    public class Card
    {
        public string Number;

        public Card(string Number)
        {
            this.Number = Number;
        }

        /// <summary>
        /// متن کارت شماره آن است، چون به عنوان مقدار پارامتر ارسال می شود
        /// </summary>
        public override string ToString()
        {
            return Number;
        }
    }
}
