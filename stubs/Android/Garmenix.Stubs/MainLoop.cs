// Stand-in for Android's main looper: one thread with a SynchronizationContext queue that counts async-void work.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Garmenix.Stubs
{
    sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int queued;
        int operations;

        public MainLoop()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;
        public bool IsIdle => Volatile.Read(ref queued) == 0 && Volatile.Read(ref operations) <= 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref queued);
            queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
            done.Wait();
            if (error != null) throw error;
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Forgets pending async-void work (a restart drops the old process's work).</summary>
        public void ForgetOperations() => Interlocked.Exchange(ref operations, 0);

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                try { callback(state); }
                catch (Exception e) { Device.ReportCrash(e); }
                finally
                {
                    SetSynchronizationContext(this);
                    Interlocked.Decrement(ref queued);
                }
            }
        }
    }
}
