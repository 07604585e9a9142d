/*
 * A static event channel for each EventArgs type: subscribers attach to OnEvent, and Send or
 * SendAsync pass the arguments to each handler on the thread pool, wait for all of them and drop
 * any exceptions the handlers throw.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Peltara.Framework.Events
{
    public static class GlobalEvents<T> where T : EventArgs
    {
        public static event EventHandler<T> OnEvent;

        public static void Send(object sender, T args) => SendAsync(sender, args).GetAwaiter().GetResult();

        public static async Task SendAsync(object sender, T args, CancellationToken ct = default)
        {
            // Taking a copy of the delegate means subscribers added or removed during the send do
            // not affect this round.
            var handlers = OnEvent;
            if (handlers == null) return;

            var invocationList = handlers.GetInvocationList();
            // Handlers run at the same time and in no fixed order.
            var tasks = invocationList.Select(x => SendAsync(x, sender, args, ct)).ToArray();
            // Not resumed on the caller's context, so Send can block a UI thread without a deadlock.
            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        public static void RemoveAllListeners() => OnEvent = null;

        /// <summary>
        /// The handler is called by reflection inside Task.Run; the token only stops tasks that
        /// have not started yet, and such a task makes WhenAll throw a cancellation.
        /// </summary>
        private static Task SendAsync(Delegate d, object sender, T args, CancellationToken ct) => Task.Run(() =>
        {
            try
            {
                d.Method.Invoke(d.Target, new object[] { sender, args });
            }
            catch
            {
                // Ignore
            }
        }, ct);
    }
}
