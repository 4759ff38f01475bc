// Stand-in for the Awesome.Iiko.ViewSession library: the session of the thread that a plugin's
// views are shown on. This plugin shows no view, so the thread only waits to be shut down.
using System.Threading;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        static ManualResetEventSlim stop;
        static Thread thread;

        public static void Initialize()
        {
            stop = new ManualResetEventSlim();
            thread = new Thread(stop.Wait) { Name = "ViewSession", IsBackground = true };
            thread.Start();
        }

        public static void Shutdown()
        {
            stop.Set();
            thread.Join();
        }
    }
}
