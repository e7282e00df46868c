using DALDENOR.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;

namespace DALDENOR
{
    /// <summary>
    /// این کلاس برای عملیات فایل کارت های ثبت شده در سیستم استفاده می شود
    /// </summary>
    public class Card
    {
        /// <summary>
        /// این متد برای کپی کردن فایل کارت ها استفاده می شود
        /// </summary>
        /// <param name="Destination"></param>
        /// <param name="Source"></param>
        /// <returns></returns>
        public static bool Copy(string Destination, string Source)
        {
            // When the destination file is absent, the whole source file is copied as is and no
            // rows are read; otherwise the source rows are appended to the existing destination.
            if (!File.Exists(Destination) && File.Exists(Source))
            {
                File.Copy(Source, Destination);
                return true;
            }

            // GetList returns null for an empty or unreadable source; an empty one gives zero
            // inserts, and one that cannot be read fails the copy.
            List<string> datas = GetList(Source);
            if (datas == null && ExecuteQuery(Source, "SELECT * FROM Cards") == null)
                return false;
            List<string> commands = new List<string>();
            for (int i = 0; datas != null && i < datas.Count; i++)
                commands.Add("INSERT INTO Cards VALUES ('" + Base64Encode(datas[i]) + "')");
            return ExecuteNoneQuery(Destination, commands);
        }

        /// <summary>
        /// این متد برای کپی کردن آنتری های فایل استفاده می شود
        /// </summary>
        /// <param name="Destination"></param>
        /// <param name="Cards"></param>
        /// <returns></returns>
        public static bool Copy(string Destination, List<string> Cards)
        {
            List<string> commands = new List<string>();
            // A null list is treated like an empty one: no commands are built and the connection
            // still opens and closes.
            for (int i = 0; Cards != null && i < Cards.Count; i++)
                commands.Add("INSERT INTO Cards VALUES ('" + Base64Encode(Cards[i]) + "')");
            return ExecuteNoneQuery(Destination, commands);
        }

        /// <summary>
        /// این متد برای گرفتن لیست کارت های فایل استفاده می شود
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static List<string> GetList(string FileName)
        {
            // Rows are read from the "Id" column and decoded, so the table must hold Base64 text
            // in that column.
            DataTable table = ExecuteQuery(FileName, "SELECT * FROM Cards");
            if (table != null && table.Rows.Count > 0)
            {
                List<string> list = new List<string>();
                for (int i = 0; i < table.Rows.Count; i++)
                    list.Add(Base64Decode(table.Rows[i].Field<string>("Id")));
                return list;
            }
            // Callers receive null rather than an empty list for both a missing table and zero
            // rows.
            return null;
        }

        /// <summary>
        /// این متد برای ایجاد کردن کانکشن استفاده می شود
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private static string GetConnection(string FileName)
        {
            // Every file opened through this class must carry the same database password, because
            // it is fixed in the connection string.
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + FileName + ";User ID=Admin;" +
                "Jet OLEDB:Database Password=DATABASE_PASSWORD_PLACEHOLDER";
        }

        /// <summary>
        /// این متد برای اجرای کام جستجوی فایل استفاده می شود
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="CommandText"></param>
        /// <returns></returns>
        private static DataTable ExecuteQuery(string FileName, string CommandText)
        {
            using (OleDbConnection connection = new OleDbConnection(GetConnection(FileName)))
            {
                try
                {
                    // Any failure in opening or filling is swallowed and reported as a null table.
                    DataTable DataTable = null;
                    connection.Open();
                    using (OleDbCommand command = new OleDbCommand(CommandText, connection))
                    {
                        DataTable = new DataTable();
                        command.CommandType = CommandType.Text;
                        OleDbDataAdapter DataAdapter = new OleDbDataAdapter(command);
                        DataAdapter.Fill(DataTable);
                    }
                    return DataTable;
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // The using block would dispose the connection anyway; closing here only runs
                    // when the open succeeded.
                    if (connection != null && connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// این متد برای اجرای کام ورودی و خروجی فایل استفاده می شود
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="Commands"></param>
        /// <returns></returns>
        private static bool ExecuteNoneQuery(string FileName, List<string> Commands)
        {
            using (OleDbConnection connection = new OleDbConnection(GetConnection(FileName)))
            {
                try
                {
                    connection.Open() ;
                    // Commands run one by one without a transaction, so a failure midway leaves
                    // the earlier inserts in place and returns false.
                    for (int i = 0; i < Commands.Count; i++)
                    {
                        using (OleDbCommand command = new OleDbCommand(Commands[i], connection))
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandText = Commands[i];
                            command.ExecuteNonQuery();
                        }
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (connection != null && connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
            }
        }

        private static string Base64Encode(string Data)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(Data);
                return Convert.ToBase64String(bytes);
            }
            catch { }
            // A null input lands here and becomes an empty string, which is then stored as a row.
            return "";
        }

        private static string Base64Decode(string Data)
        {
            try
            {
                UTF8Encoding encoder = new UTF8Encoding();
                Decoder utf8Decode = encoder.GetDecoder();
                // Text that is not valid Base64 throws and is returned as an empty string instead
                // of failing the whole list.
                byte[] todecode_byte = Convert.FromBase64String(Data);
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
                return new String(decoded_char);
            }
            catch { }
            return "";
        }
    }
}
