/*
 * Checks two helpers. The first is the To<T> extension, which reads one column of the current data
 * reader row by name or index and converts it, covering DBNull, nullable types, enums and missing
 * columns. The second is the static GlobalEvents<T> hub, which must call every handler even when
 * one throws, stop after RemoveAllListeners, and return from Send on a thread whose
 * synchronization context never runs posted work. Each event test uses its own EventArgs type
 * because a static generic class keeps separate state for each type argument.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading;
using Peltara.Framework.Data;
using Peltara.Framework.Events;
using Xunit;

namespace Peltara.Framework.Tests
{
    public class DataAndEventsTests
    {
        public enum Color { Red, Green }

        private class PingArgs : EventArgs { }

        private class UiArgs : EventArgs { }

        /// <summary>
        /// Stands in for a UI thread's context whose thread is blocked in Send: posted work never runs.
        /// </summary>
        private class BlockedThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { }
        }

        /// <summary>
        /// Builds a one-row table where Count is DBNull and the color appears both as a name and as
        /// a number. It then moves the reader onto that row so To can read it right away.
        /// </summary>
        private static IDataReader Reader()
        {
            var table = new DataTable();
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(int));
            table.Columns.Add("ColorName", typeof(string));
            table.Columns.Add("ColorNumber", typeof(int));
            table.Rows.Add("widget", DBNull.Value, "Green", 1);
            var reader = table.CreateDataReader();
            reader.Read();
            return reader;
        }

        [Fact]
        public void To_ReadsValuesByNameAndIndex()
        {
            var reader = Reader();

            Assert.Equal("widget", reader.To<string>("Name"));
            Assert.Equal("widget", reader.To<string>(0));
            // DBNull becomes 0 for int and null for int?.
            Assert.Equal(0, reader.To<int>("Count"));
            Assert.Null(reader.To<int?>(1));
        }

        [Fact]
        public void To_ConvertsEnumsFromNameAndNumber()
        {
            var reader = Reader();

            Assert.Equal(Color.Green, reader.To<Color>("ColorName"));
            Assert.Equal(Color.Green, reader.To<Color>(3));
            // Color? reads the number 1, which is Green as the second member of Color.
            Assert.Equal(Color.Green, reader.To<Color?>("ColorNumber"));
        }

        [Fact]
        public void To_HandlesMissingColumns()
        {
            var reader = Reader();

            Assert.Null(reader.To<string>("Missing", optional: true));
            // Without optional, the missing column throws some ArgumentException type, which
            // ThrowsAny accepts.
            Assert.ThrowsAny<ArgumentException>(() => reader.To<string>("Missing"));
        }

        [Fact]
        public void GlobalEvents_SendReachesEveryHandlerUntilRemoved()
        {
            var calls = new ConcurrentBag<string>();
            var args = new PingArgs();
            GlobalEvents<PingArgs>.OnEvent += (sender, e) => calls.Add($"first {sender} {ReferenceEquals(e, args)}");
            GlobalEvents<PingArgs>.OnEvent += (sender, e) => throw new InvalidOperationException();
            GlobalEvents<PingArgs>.OnEvent += (sender, e) => calls.Add($"third {sender} {ReferenceEquals(e, args)}");

            GlobalEvents<PingArgs>.Send("sender", args);
            // The throwing second handler must not stop the third. The bag has no fixed order, so
            // the calls are sorted before comparing.
            Assert.Equal(new[] { "first sender True", "third sender True" }, calls.ToArray().OrderBy(x => x));

            GlobalEvents<PingArgs>.RemoveAllListeners();
            GlobalEvents<PingArgs>.Send("sender", args);
            // After RemoveAllListeners the second Send adds nothing, so only the two earlier calls
            // remain.
            Assert.Equal(2, calls.Count);
        }

        [Fact]
        public void GlobalEvents_SendReturnsOnSingleThreadedContext()
        {
            GlobalEvents<UiArgs>.OnEvent += (sender, e) => { };
            // The thread is marked as a background thread, so a Send that hangs can't keep the
            // test process alive.
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new BlockedThreadContext());
                GlobalEvents<UiArgs>.Send("sender", new UiArgs());
            }) { IsBackground = true };

            thread.Start();
            // Join returns false after ten seconds if Send never returns, for example by waiting
            // on work posted to a context that never runs it.
            Assert.True(thread.Join(TimeSpan.FromSeconds(10)));
        }
    }
}
