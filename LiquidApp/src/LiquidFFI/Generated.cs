/*
 * Declares interop types matching the native liquid library: a logger level enum and a
 * runtime-type value laid out as an enum tag followed by a union payload.
 */
using System.Runtime.InteropServices;

namespace LiquidFFI
{
    public enum LiquidLoggerLevel
    {
        /// <summary>
        /// Values rise with verbosity, from Off at 0 to Trace at 5.
        /// </summary>
        LiquidLoggerLevel_Off = 0,
        LiquidLoggerLevel_Error = 1,
        LiquidLoggerLevel_Warn = 2,
        LiquidLoggerLevel_Info = 3,
        LiquidLoggerLevel_Debug = 4,
        LiquidLoggerLevel_Trace = 5,
    }

    /// <summary>
    /// Integer values must stay in step with the native tag values, because tag is read as a plain
    /// int.
    /// </summary>
    public enum LiquidRuntimeType_Tag
    {
        LiquidRuntimeType_Custom = 0,
        LiquidRuntimeType_Bool = 1,
        LiquidRuntimeType_F32 = 2,
        LiquidRuntimeType_I8 = 3,
        LiquidRuntimeType_I32 = 4,
        LiquidRuntimeType_U8 = 5,
        LiquidRuntimeType_U32 = 6,
        LiquidRuntimeType_Char = 7,
        LiquidRuntimeType_String = 8,
    }

    public unsafe struct LiquidRuntimeType
    {
        public LiquidRuntimeType_Tag tag;
        public _Anonymous_e__Union Anonymous;

        /// <summary>
        /// Explicit layout places every member at offset 0, so the members overlap and tag decides
        /// how the bytes are read.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct _Anonymous_e__Union
        {
            [FieldOffset(0)]
            public _Anonymous_e__Struct Anonymous;

            public unsafe struct _Anonymous_e__Struct
            {
                public sbyte* custom;
            }
        }
    }
}
