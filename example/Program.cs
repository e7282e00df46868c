// A short caller of the SDK. Start the device stand-in first (README.md), then this program.
using DALDENOR;
using DALDENOR.Data;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // The card file is made from the schema, then two cards are copied into it.
            string CardFile = Path.Combine(Path.GetTempPath(), "example-cards.db");
            File.Delete(CardFile);
            using (SqliteConnection Connection = new SqliteConnection("Data Source=" + CardFile))
            {
                Connection.Open();
                SqliteCommand Command = Connection.CreateCommand();
                Command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Cards.sql"));
                Command.ExecuteNonQuery();
            }
            DALDENOR.Card.Copy(CardFile, new List<string> { "0012345678", "0087654321" });

            SDK SDK = new SDK(args.Length > 0 ? args[0] : "/tmp/ttyDevice", 3, CardFile, "stubs/devcon");
            SDK.DataSent += delegate(object Sender, string Data) { Console.WriteLine("sent: " + Data); };
            SDK.DataReceived += delegate(object Sender, string Data) { Console.WriteLine("received: " + Data); };
            SDK.PortDisconnected += delegate(object Sender) { Console.WriteLine("disconnected"); };
            SDK.MessageShown += delegate(object Sender) { Console.WriteLine("message shown"); };
            SDK.SalonShown += delegate(object Sender) { Console.WriteLine("halls shown"); };
            SDK.SalonChanged += delegate(object Sender) { Console.WriteLine("hall changed"); };
            SDK.SalonSelected += delegate(object Sender) { Console.WriteLine("hall selected: " + SDK.SelectedSalon.Name); };
            SDK.Door.DoorOpened += delegate(object Sender) { Console.WriteLine("door opened"); };
            SDK.Door.DoorClosed += delegate(object Sender) { Console.WriteLine("door closed"); };
            SDK.Reader.EnabledUpdated += delegate(object Sender) { Console.WriteLine("reader enabled"); };
            SDK.Reader.CardRecevied += delegate(object Sender, string Number) { Console.WriteLine("card: " + Number); };
            SDK.DateTime.TimeUpdated += delegate(object Sender) { Console.WriteLine("time sent"); };
            SDK.DateTime.DateUpdated += delegate(object Sender) { Console.WriteLine("date sent"); };

            SDK.PortConnected += delegate(object Sender)
            {
                Console.WriteLine("connected");
                SDK.Load();
                SDK.Refresh();
            };
            SDK.Refreshed += delegate(object Sender)
            {
                Console.WriteLine("refreshed: " + SDK.Door.Operation + ", key 1 " + SDK.Door.Keys[0]);
                SDK.Door.Keys[0] = new DALDENOR.Data.Card("0012345678");
                SDK.Door.Operation = DoorOperation.Command;
                SDK.Salons[0].Name = "سالن غربی";
                SDK.Salons[1].Name = "سالن شرقی";
                SDK.Save();
            };
            SDK.Saved += delegate(object Sender)
            {
                Console.WriteLine("saved");
                SDK.ShowMessage("خوش آمدید", 5, MessageBoxIcon.Information);
                SDK.ShowSalon(5);
                SDK.Door.Open(DoorAction.Open, 5);
            };

            SDK.Start();
            Console.WriteLine("press Enter to end");
            Console.ReadLine();
            SDK.End();
        }
    }
}
