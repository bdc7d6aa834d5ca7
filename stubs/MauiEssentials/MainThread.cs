// Stand-in for .NET MAUI Essentials' MainThread, which needs a phone: the action runs on the
// thread pool, one at a time, as on a main thread.
using System;
using System.Threading.Tasks;

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        private static readonly object MainThreadLock = new object();

        public static void BeginInvokeOnMainThread(Action action)
        {
            Task.Run(() =>
            {
                lock (MainThreadLock) action();
            });
        }
    }
}
