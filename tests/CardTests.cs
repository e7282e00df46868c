using DALDENOR;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace AccessControl.Tests
{
    public class CardTests
    {
        private static readonly List<string> Two = new List<string> { "0012345678", "0087654321" };

        /// <summary>
        /// Makes a new, empty card file from the schema that ships with the library.
        /// </summary>
        internal static string NewCardFile()
        {
            string FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            using (SqliteConnection Connection = new SqliteConnection("Data Source=" + FileName))
            {
                Connection.Open();
                SqliteCommand Command = Connection.CreateCommand();
                Command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Cards.sql"));
                Command.ExecuteNonQuery();
            }
            return FileName;
        }

        [Fact]
        public void CopiedListIsReadBackInOrder()
        {
            string FileName = NewCardFile();
            Assert.True(Card.Copy(FileName, Two));
            Assert.Equal(Two, Card.GetList(FileName));
        }

        [Fact]
        public void CopyFromCardFileAppendsOrCopiesTheFile()
        {
            string Source = NewCardFile();
            Card.Copy(Source, Two);
            string Destination = NewCardFile();
            Card.Copy(Destination, new List<string> { "0000000001" });

            Assert.True(Card.Copy(Destination, Source));
            Assert.Equal(new List<string> { "0000000001", "0012345678", "0087654321" }, Card.GetList(Destination));

            string Absent = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            Assert.True(Card.Copy(Absent, Source));
            Assert.Equal(Two, Card.GetList(Absent));
        }

        [Fact]
        public void LoadFillsCards()
        {
            string FileName = NewCardFile();
            Card.Copy(FileName, Two);
            SDK SDK = new SDK("/dev/null", 0, FileName, "");
            SDK.Load();
            Assert.Equal(Two, SDK.Cards);
        }

        [Fact]
        public void MissingOrEmptyFilesGiveNullAndFailedCopiesFalse()
        {
            string Absent = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            Assert.Null(Card.GetList(Absent));
            Assert.Null(Card.GetList(NewCardFile()));
            Assert.False(Card.Copy(Absent, Two));
            Assert.False(File.Exists(Absent));
        }
    }
}
