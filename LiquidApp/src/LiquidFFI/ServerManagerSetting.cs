/*
 * Managed mirror of a native tagged union of server manager settings. The tag says which setting
 * is held, and the three one-field structs overlay each other at offset zero, so retina_mode,
 * gpu_diff and hid_input share storage. Only the member matching tag is meaningful, and writing
 * one overwrites the others. The ref properties give by-reference access to each overlapped bool.
 */
#pragma warning disable CS0169

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LiquidFFI
{
    public struct liquid_server_manager_setting
    {
        public liquid_server_manager_setting_Tag tag;

        public _Anonymous_e__Union Anonymous;

        /// <summary>
        /// Explicit layout with every field at offset zero is what turns these structs into a
        /// union.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct _Anonymous_e__Union
        {
            [FieldOffset(0)]
            public _Anonymous1_e__Struct Anonymous1;

            [FieldOffset(0)]
            public _Anonymous2_e__Struct Anonymous2;

            [FieldOffset(0)]
            public _Anonymous3_e__Struct Anonymous3;

            public struct _Anonymous1_e__Struct
            {
                [NativeTypeName("bool")]
                public bool retina_mode;
            }

            public struct _Anonymous2_e__Struct
            {
                [NativeTypeName("bool")]
                public bool gpu_diff;
            }

            public struct _Anonymous3_e__Struct
            {
                [NativeTypeName("bool")]
                public bool hid_input;
            }
        }

        /// <summary>
        /// CreateSpan over one element followed by GetReference yields a ref to the field itself.
        /// Callers can therefore assign through the property, e.g. setting.retina_mode = true
        /// writes into the shared union storage.
        /// </summary>
        public ref bool retina_mode => ref MemoryMarshal.GetReference(MemoryMarshal.CreateSpan(ref Anonymous.Anonymous1.retina_mode, 1));

        public ref bool gpu_diff => ref MemoryMarshal.GetReference(MemoryMarshal.CreateSpan(ref Anonymous.Anonymous2.gpu_diff, 1));

        public ref bool hid_input => ref MemoryMarshal.GetReference(MemoryMarshal.CreateSpan(ref Anonymous.Anonymous3.hid_input, 1));
    }
}

namespace LiquidFFI
{
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = true)]
    [Conditional("DEBUG")]
    internal sealed class NativeTypeNameAttribute : Attribute
    {
        private readonly string _name;

        public NativeTypeNameAttribute(string name)
        {
            _name = name;
        }

        public string Name => _name;
    }
}
