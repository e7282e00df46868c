using System;
using System.Text;

namespace DALDENOR.Font
{
    /// <summary>
    /// این کلاس متن را برای درگاه سریال که فقط اسکی می برد آماده می کند
    /// </summary>
    public static class TextGenerator
    {
        /// <summary>
        /// هر نویسه به چهار رقم هگزادسیمال کد یونیکد آن تبدیل می شود
        /// </summary>
        public static string ConvertToString(string Text)
        {
            StringBuilder Builder = new StringBuilder();
            foreach (char Char in Text)
                Builder.Append(((int)Char).ToString("X4"));
            return Builder.ToString();
        }
    }
}
