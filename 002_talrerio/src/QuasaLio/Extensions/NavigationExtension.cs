/*
 * Guards against double taps with one process-wide flag: TapLocked sets the flag and returns true
 * only when it was clear, and that caller must then call TapRelease, or every later TapLocked
 * returns false.
 */
using System;
namespace QuasaLio.Extensions
{
    public static class NavigationExtension
    {
        private static object syncLock = new Object();
        private static bool isInCall = false;
        public static bool TapLocked()
        {
            lock (syncLock)
            {
                if (isInCall)
                {
                    return false;
                }
                isInCall = true;
            }
            return true;
        }
        public static void TapRelease()
        {
            lock (syncLock)
            {
                isInCall = false;
            }
        }
    }
}
