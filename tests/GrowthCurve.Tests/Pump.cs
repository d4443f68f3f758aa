using System;
using System.Windows.Threading;
using Cyriza.WinApp.GrowthCurve;

namespace GrowthCurve.Tests
{
    /// <summary>
    /// The models post their results to the dispatcher of the thread that made them; this runs
    /// that dispatcher until the model has left Fetching. Mono's dispatcher can lose the mark of
    /// a queue that another thread posts to while it empties a queue of another priority, so each
    /// round posts to the priorities the models use, which marks their queues again.
    /// </summary>
    internal static class Pump
    {
        public static void Until(Func<bool> done)
        {
            DateTime limit = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < limit)
            {
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { }));
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { }));
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                    new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
                Dispatcher.PushFrame(frame);
            }
        }

        public static void UntilLoaded(Func<ModelState> state)
        {
            Until(() => state() != ModelState.Fetching);
        }

        /// <summary>
        /// Runs the dispatcher for a while, so that every load started before has posted its
        /// result.
        /// </summary>
        public static void For(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            Until(() => DateTime.Now >= end);
        }
    }
}
