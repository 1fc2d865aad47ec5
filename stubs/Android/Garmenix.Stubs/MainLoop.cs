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
        int background;
        volatile bool stopped;
        readonly AsyncLocal<object> origin;

        public MainLoop()
        {
            // Work that flowed from the main thread (Task.Run, timers, continuations off the main thread) carries the
            // main thread's mark; other threads count themselves busy while they run it.
            origin = new AsyncLocal<object>(e =>
            {
                if (!e.ThreadContextChanged || IsMainThread) return;
                if (e.PreviousValue == null && e.CurrentValue != null) Interlocked.Increment(ref background);
                else if (e.PreviousValue != null && e.CurrentValue == null) Interlocked.Decrement(ref background);
            });
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == thread;
        public bool IsIdle => Volatile.Read(ref queued) == 0 && Volatile.Read(ref operations) <= 0 && Volatile.Read(ref background) <= 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (stopped) return;
            Interlocked.Increment(ref queued);
            try { queue.Add((d, state)); }
            catch (InvalidOperationException) { }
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

        /// <summary>Stops the thread; what is queued or posted later is dropped, as when the process ends.</summary>
        public void Stop()
        {
            stopped = true;
            queue.CompleteAdding();
        }

        void Loop()
        {
            origin.Value = this;
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                if (stopped) break;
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
