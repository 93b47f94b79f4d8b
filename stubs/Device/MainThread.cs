// Part of the stand-in device: its one main (UI) thread, a queue of work with a
// SynchronizationContext over it, timers that post to it, and the wait for idle.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Handheld
{
    static class MainThread
    {
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static Thread thread;
        static bool busy;
        static int operations;
        static int firstTicks;
        static int timerGeneration;
        static long lastWork;

        internal static readonly List<Exception> Crashes = new List<Exception>();
        internal static int CrashesSeen;

        /// <summary>
        /// Set by the device while it waits on its user (a dialog or a system screen is open):
        /// work still awaiting then counts as waiting on the user, not as busy.
        /// </summary>
        internal static Func<bool> WaitingOnUser = () => false;

        internal static bool IsCurrent => Thread.CurrentThread == thread;

        internal static void EnsureStarted()
        {
            lock (gate)
            {
                if (thread != null)
                {
                    return;
                }
                thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                thread.Start();
            }
        }

        internal static void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                lastWork = Environment.TickCount64;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs the function on the main thread and waits for it (inline when already there), at
        /// most Handset.Timeout.
        /// </summary>
        internal static T Call<T>(Func<T> func)
        {
            EnsureStarted();
            if (IsCurrent)
            {
                return func();
            }
            T result = default(T);
            Exception error = null;
            // Not disposed: after a timeout the work may still end and set it.
            var done = new ManualResetEventSlim();
            Post(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            });
            if (!done.Wait(Handset.Timeout))
            {
                throw new TimeoutException("The device's main thread stayed busy for " + Handset.Timeout + ".");
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(gate);
                    }
                    action = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    action();
                    Handset.AfterWork();
                }
                catch (Exception e)
                {
                    Crash(e);
                }
                lock (gate)
                {
                    busy = false;
                    lastWork = Environment.TickCount64;
                    Monitor.PulseAll(gate);
                }
            }
        }

        internal static void Crash(Exception e)
        {
            lock (Crashes)
            {
                Crashes.Add(e);
            }
            Console.Error.WriteLine("The app crashed on the device: " + e);
        }

        /// <summary>
        /// Calls the callback on the main thread after the interval (clamped to 100 ms) and again
        /// while it returns true. A timer's first tick, if due within a second, counts as pending
        /// work for idle; its repeats do not.
        /// </summary>
        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            int ms = (int)Math.Max(100, interval.TotalMilliseconds);
            int generation;
            bool counted = ms <= 1000;
            lock (gate)
            {
                generation = timerGeneration;
                if (counted)
                {
                    firstTicks++;
                }
            }
            Timer timer = null;
            bool first = true;
            timer = new Timer(_ => Post(() =>
            {
                bool again = false;
                try
                {
                    if (generation == timerGeneration)
                    {
                        again = callback();
                    }
                }
                finally
                {
                    if (first && counted)
                    {
                        lock (gate)
                        {
                            if (generation == timerGeneration)
                            {
                                firstTicks--;
                            }
                        }
                    }
                    first = false;
                    if (again && generation == timerGeneration)
                    {
                        timer.Change(ms, Timeout.Infinite);
                    }
                    else
                    {
                        timer.Dispose();
                    }
                }
            }), null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(ms, Timeout.Infinite);
        }

        /// <summary>
        /// Stops every timer and forgets the work counted so far (between tests).
        /// </summary>
        internal static void Forget()
        {
            lock (gate)
            {
                timerGeneration++;
                firstTicks = 0;
                operations = 0;
            }
            lock (Crashes)
            {
                Crashes.Clear();
                CrashesSeen = 0;
            }
        }

        static bool Idle()
        {
            return queue.Count == 0 && !busy && firstTicks == 0 && (operations == 0 || WaitingOnUser());
        }

        /// <summary>
        /// Waits until nothing is queued or running, no timer's first tick is due, and no async
        /// handler is still running unless it waits on the user; idle must hold for a short quiet
        /// spell, so that work handed back from other threads lands first.
        /// </summary>
        internal static void WaitIdle(TimeSpan timeout)
        {
            EnsureStarted();
            if (IsCurrent)
            {
                throw new InvalidOperationException("Wait for the device from the test's thread, not from its main thread.");
            }
            long end = Environment.TickCount64 + (long)timeout.TotalMilliseconds;
            lock (gate)
            {
                while (true)
                {
                    long now = Environment.TickCount64;
                    // With the lock held and nothing running, the main thread cannot change the
                    // screen that WaitingOnUser reads.
                    if (Idle() && now - lastWork >= 30)
                    {
                        break;
                    }
                    if (now >= end)
                    {
                        throw new TimeoutException(string.Format(
                            "The device did not become idle in {0}: {1} queued, {2} async handlers running, {3} first timer ticks due.",
                            timeout, queue.Count, operations, firstTicks));
                    }
                    Monitor.Wait(gate, 10);
                }
            }
            ThrowNewCrash();
        }

        internal static void ThrowNewCrash()
        {
            Exception crash = null;
            lock (Crashes)
            {
                if (CrashesSeen < Crashes.Count)
                {
                    crash = Crashes[Crashes.Count - 1];
                    CrashesSeen = Crashes.Count;
                }
            }
            if (crash != null)
            {
                throw new InvalidOperationException("The app crashed on the device: " + crash.Message, crash);
            }
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainThread.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                MainThread.Call<object>(() =>
                {
                    d(state);
                    return null;
                });
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref operations);
            }

            public override void OperationCompleted()
            {
                lock (gate)
                {
                    if (operations > 0)
                    {
                        operations--;
                    }
                    lastWork = Environment.TickCount64;
                    Monitor.PulseAll(gate);
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
