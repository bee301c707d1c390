/*
 * Copies a managed string into unmanaged ANSI memory, which Marshal.FreeHGlobal must release.
 */
using System.Runtime.InteropServices;

namespace Liquid
{
    public class Utils
    {
        public unsafe static sbyte* ToCString(string str)
        {
            return (sbyte*)(Marshal.StringToHGlobalAnsi(str)).ToPointer();
        }
    }
}
