/*
 * Exposes the Windows RegisterApplicationRestart call, which registers a command line for
 * restarting this process; RestartFlags values are bit flags and can be combined with |.
 */
using System;
using System.Runtime.InteropServices;

namespace UI.Logic {
    public class RelaunchHelper {
        [Flags]
        public enum RestartFlags : int {
            NONE = 0,
            RESTART_NO_CRASH = 1,
            RESTART_NO_HANG = 2,
            RESTART_NO_PATCH = 4,
            RESTART_NO_REBOOT = 8
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RegisterApplicationRestart(string pwzCommandLine, RestartFlags dwFlags);
    }
}
