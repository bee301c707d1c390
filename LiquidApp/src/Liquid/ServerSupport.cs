/*
 * Connects the WPF UI layer with the native library reached through LiquidFFI. Extension
 * converters map native point, size, rect, client-info and initial-state structs to and from
 * System.Windows types. A logger marshals messages into the native log call, and a network helper
 * reads the name of the first connected network. Native failures surface either as a
 * LiquidException carrying the native Result or, in Networks, as a logged error and a null return.
 */
using System;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using Windows.Storage;
using LiquidFFI;
using UI.Logic;

namespace Liquid
{
    public class AppAlreadyRunningException : System.Exception
    {
        public AppAlreadyRunningException()
        {
        }
    }

    public static class Converters
    {
        public static UI.Logic.ClientInfo ToUI(this liquid_client_info_t client)
        {
            // The size goes through the liquid_size_t overload below, and the scale passes through
            // unchanged.
            return new UI.Logic.ClientInfo(client.size.ToUI(), client.scale);
        }

        public static UI.Logic.InitialState ToUI(this liquid_initial_state_t state)
        {
            // monitor_idx is cast to int for the UI type, and the selection goes through the rect
            // overload.
            return new UI.Logic.InitialState(state.client_info.ToUI(),
                (int)state.monitor_idx, state.selection.ToUI());
        }

        public static liquid_point_t ToLiquid(this Point point)
        {
            // WPF coordinates are double, so narrowing to float can lose precision for very large
            // or very fine values.
            return new liquid_point_t() {
                x = (float)point.X,
                y = (float)point.Y
            };
        }

        public static Point ToUI(this liquid_point_t point)
        {
            return new Point(point.x, point.y);
        }

        public static liquid_rect_t ToLiquid(this Rect rect)
        {
            // Native rects are an origin plus a size, so a WPF Rect at (10,20) sized 30 by 40
            // becomes origin (10,20), size (30,40).
            return new liquid_rect_t() {
                origin = rect.TopLeft.ToLiquid(),
                size = rect.Size.ToLiquid()
            };
        }

        public static Rect ToUI(this liquid_rect_t rect)
        {
            return new Rect(rect.origin.ToUI(), rect.size.ToUI());
        }

        public static liquid_size_t ToLiquid(this Size size)
        {
            return new liquid_size_t() {
                width = (float)size.Width,
                height = (float)size.Height
            };
        }

        public static Size ToUI(this liquid_size_t size)
        {
            return new Size(size.width, size.height);
        }
    }

    public class LiquidException : Exception
    {
        public Result Result { get; private set; }

        /// <summary>
        /// The message ends with the result appended by string concatenation. The Data entry lets
        /// handlers read the Result without parsing the text.
        /// </summary>
        public LiquidException(string msg, Result res) : base(msg + ": " + res)
        {
            Result = res;
            this.Data.Add("Rust result", Result);
        }
    }

    public class Logger
    {
        const String ModuleName = "UI";

        /// <summary>
        /// The caller attributes make the compiler supply the calling file path and line, so
        /// callers pass only the message. Each level wrapper forwards these to Message unchanged.
        /// </summary>
        public static void TraceMessage(
            string message,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerLineNumber] uint sourceLineNumber = 0)
        {
            Message(LiquidLoggerLevel.LiquidLoggerLevel_Trace, message, sourceFilePath, sourceLineNumber);
        }

        public static void InfoMessage(
            string message,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerLineNumber] uint sourceLineNumber = 0)
        {
            Message(LiquidLoggerLevel.LiquidLoggerLevel_Info, message, sourceFilePath, sourceLineNumber);
        }

        public static void WarnMessage(
            string message,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerLineNumber] uint sourceLineNumber = 0)
        {
            Message(LiquidLoggerLevel.LiquidLoggerLevel_Warn, message, sourceFilePath, sourceLineNumber);
        }

        public static void ErrorMessage(
            string message,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerLineNumber] uint sourceLineNumber = 0)
        {
            Message(LiquidLoggerLevel.LiquidLoggerLevel_Error, message, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// Each string is copied into unmanaged ANSI memory because the native log call takes
        /// C-style char pointers. The buffers are freed as soon as the call returns, so liquid_log
        /// cannot hold on to them.
        /// </summary>
        public unsafe static void Message(
            LiquidLoggerLevel level, string message,
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerLineNumber] uint sourceLineNumber = 0)
        {
            // ANSI conversion uses the current code page, so characters outside it may be
            // replaced.
            sbyte* sourceFilePathPtr = (sbyte*)Marshal.StringToHGlobalAnsi(sourceFilePath).ToPointer();
            sbyte* moduleNamePtr = (sbyte*)Marshal.StringToHGlobalAnsi(ModuleName).ToPointer();
            sbyte* messagePtr = (sbyte*)Marshal.StringToHGlobalAnsi(message).ToPointer();
            Methods.liquid_log(level, sourceFilePathPtr, sourceLineNumber, moduleNamePtr, messagePtr);
            Marshal.FreeHGlobal((IntPtr)sourceFilePathPtr);
            Marshal.FreeHGlobal((IntPtr)moduleNamePtr);
            Marshal.FreeHGlobal((IntPtr)messagePtr);
        }

    }

    public class Monitor
    {
        public int Index { get; private set; }

        /// <summary>
        /// Scale is stored as a Point, which gives it separate X and Y components.
        /// </summary>
        public System.Windows.Point Scale { get; private set; }

        public System.Windows.Rect Bounds { get; private set; }

        public Monitor(int index, System.Windows.Point scale, System.Windows.Rect bounds)
        {
            this.Index = index;
            this.Scale = scale;
            this.Bounds = bounds;
        }
    }

    public class Networks
    {
        /// <summary>
        /// Returns the first connected network's name, or null when the lookup fails, no network is
        /// connected, or the name cannot be read.
        /// </summary>
        public unsafe static string GetConnected()
        {
            LiquidFFI.networks_network_t* network = null;
            Result res = new Result(Methods.networks_get_first_connected(&network));
            if (!res.IsOk)
            {
                Logger.ErrorMessage("Failed to get connected network");
                return null;
            }
            // A successful call can still leave the pointer null, which means no network is
            // connected.
            if (network == null)
                return null;

            sbyte* name;
            Result res2 = new Result(Methods.networks_get_name(network, &name));
            if (!res2.IsOk)
            {
                Logger.ErrorMessage("Failed to get connected network name");
                // The handle from the first call is released on this failure path as well as on
                // success.
                Methods.networks_network_t_free(network);
                return null;
            }

            // The native string is copied into a managed string before both native objects are
            // released, so the returned value does not depend on native memory.
            string strName = new string(name);
            Methods.liquid_string_free(name);
            Methods.networks_network_t_free(network);

            return strName;
        }
    }
}
