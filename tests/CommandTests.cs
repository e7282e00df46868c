using DALDENOR;
using DALDENOR.Data;
using DALDENOR.Font;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Xunit;

namespace AccessControl.Tests
{
    public class CommandTests
    {
        [Fact]
        public void LinesAreWrittenAndParsedInTheWireFormat()
        {
            Command Command = new Command(CommandMode.CMD);
            Command.Add(new Parameter("NAME", "DOOR"));
            Command.Add(new Parameter("ACTION", DoorAction.Open.ToString().ToUpper()));
            Command.Add(new Parameter("DELAY", 5u));
            Command.Add(new Parameter("ID", 7));
            Assert.Equal("CMD;NAME=DOOR;ACTION=OPEN;DELAY=5;ID=7", Command.ToString());

            Command Reply = Command.Parse("CMD;ID=7;VALUE=OK\r");
            Assert.Equal("7", Reply.GetValue("ID"));
            Assert.Equal("OK", Reply.GetValue("VALUE"));
            Assert.Null(Reply.GetValue("NAME"));
            Assert.Null(Command.Parse("hello"));
            Assert.Null(Command.Parse("CMD;BROKEN"));
        }

        [Fact]
        public void TextIsHexAndDatesArePersian()
        {
            Assert.Equal("063306270644064600200031", TextGenerator.ConvertToString("سالن 1"));
            Assert.Equal("1405/09/22", new Date(1405, 9, 22).ToString());
            Assert.Equal("یکشنبه 22 آذر 1405", new Date(1405, 9, 22).ToLongString());
        }

        [Fact]
        public void CommandsAddedFromManyThreadsGetDistinctIds()
        {
            SDK SDK = new SDK("/dev/null", 0, "", "");
            Command[] Commands = new Command[200000];
            Thread[] Threads = new Thread[4];
            for (int t = 0; t < Threads.Length; t++)
            {
                int First = t;
                Threads[t] = new Thread(delegate()
                {
                    for (int i = First; i < Commands.Length; i += Threads.Length)
                    {
                        Commands[i] = new Command(CommandMode.CMD);
                        SDK.Add(Commands[i]);
                    }
                });
                Threads[t].Start();
            }
            foreach (Thread Thread in Threads)
                Thread.Join();
            Assert.Equal(Commands.Length, Commands.Select(delegate(Command C) { return C.GetValue("ID"); }).Distinct().Count());
        }

        [Fact]
        public void TimeOutedComesOnceWithoutReplyOnly()
        {
            int Executed = 0, TimeOuted = 0;
            Command Failed = new Command(CommandMode.CMD);
            Failed.TimeOut = 100;
            Failed.Executed += delegate(object Sender) { Executed++; };
            Failed.TimeOuted += delegate(object Sender) { TimeOuted++; };
            Assert.NotNull(Failed.Execute(new SerialPort("closed")));
            Assert.Equal(1, Executed);

            Command Answered = new Command(CommandMode.CMD);
            Answered.TimeOut = 100;
            Answered.TimeOuted += delegate(object Sender) { TimeOuted += 10; };
            Answered.Execute(new SerialPort("closed"));
            Answered.Result = "OK";
            Thread.Sleep(500);
            Assert.Equal(1, TimeOuted);
        }

        [Fact]
        public void TimerTicksCountTimesThenStops()
        {
            int Ticks = 0;
            DALDENOR.Threading.Timer Timer = new DALDENOR.Threading.Timer(10, 10, 3);
            Timer.Tick += delegate(object Sender) { Ticks++; };
            Timer.Enabled = true;
            Thread.Sleep(500);
            Assert.Equal(3, Ticks);
            Assert.False(Timer.Enabled);
        }
    }
}
