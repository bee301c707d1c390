/*
 * Plain structs and int-backed enums describe, field by field, data passed as raw memory: sizes
 * and rectangles in floats, monitors, message headers, network statistics, result codes and
 * manager events. Strings appear as byte pointers and arrays as a pointer plus a pointer-sized
 * count, so reading them needs unsafe code. C# structs use sequential layout by default, so field
 * order and field types fix each struct's byte layout, and reordering or retyping a field changes
 * what code sharing this memory by pointer sees.
 */
using System;

namespace LiquidFFI
{
    public struct liquid_client_info_t
    {
        public liquid_size_t size;
        public float scale;
    }

    /// <summary>
    /// Holds an array as a pointer plus a count; an entry is read as data[i], and i must stay below
    /// len cast to an integer.
    /// </summary>
    public struct liquid_dependencies_t
    {
        public unsafe liquid_dependency_t* data;
        public System.UIntPtr len;
    }

    /// <summary>
    /// The int underlying type keeps the enum the size of a C int; each member has an explicit
    /// value, so renumbering changes what a stored value means.
    /// </summary>
    public enum liquid_dependency_op : int
    {
        Install = 0,
        Update = 1,
        RebootNeeded = 2,
    }

    public struct liquid_dependency_t
    {
        /// <summary>
        /// Both strings are byte pointers; new string(sbyte*) copies one by reading up to the first
        /// zero byte.
        /// </summary>
        public unsafe sbyte* description;
        public unsafe sbyte* use_case;
        public liquid_dependency_op operation;
    }

    public struct liquid_initial_state_t
    {
        public liquid_client_info_t client_info;
        public System.UIntPtr monitor_idx;
        public liquid_rect_t selection;
    }

    public struct liquid_lost_message_t
    {
        public uint msg_id;
        public byte msg_type;
        public byte channel;
    }

    public struct liquid_message_header_t
    {
        public byte channel;
        public byte msg_type;
        /// <summary>
        /// Being a ushort, payload_len caps a payload at 65535 bytes; channel and msg_type each
        /// span 0 to 255.
        /// </summary>
        public ushort payload_len;
    }

    public struct liquid_monitor_t
    {
        public uint index;
        /// <summary>
        /// Scale is kept as an x and y pair of floats, while the corners are whole ints.
        /// </summary>
        public liquid_point_t scale;
        public int upper_left_x;
        public int upper_left_y;
        public int lower_right_x;
        public int lower_right_y;
    }

    public struct liquid_monitors_t
    {
        public unsafe liquid_monitor_t* data;
        public System.UIntPtr len;
    }

    public struct liquid_network_quality_t
    {
        public double rtt;
        public double last_rtt;
        public double signal_rtt;
        public double throughput;
        public double last_throughput;
        public liquid_session_connection_type_t connection_type;
    }

    public struct liquid_point_t
    {
        public float x;
        public float y;
    }

    public struct liquid_rect_t
    {
        public liquid_point_t origin;
        public liquid_size_t size;
    }

    /// <summary>
    /// Negative codes cover argument and general failures, 3000 and up cover handshake, channel,
    /// settings and runtime failures, and 4000 marks capture; only zero means success.
    /// </summary>
    public enum liquid_result_code_t : int
    {
        LiquidResultSuccess = 0,
        LiquidResultInvalidArgument = -1,
        LiquidResultInvalidString = -2,
        LiquidResultInvalidSession = -3,
        LiquidResultInvalidAppInfo = -4,
        LiquidResultPayloadToolarge = -5,
        LiquidResultUnexpectedError = -1000,
        LiquidResultHandshakeVersionMismatch = 3001,
        LiquidResultHandshakeAppIdentityMismatch = 3002,
        LiquidResultHandshakeCommunicationError = 3003,
        LiquidResultHandshakePairingRejected = 3004,
        LiquidResultEmptyChannel = 3005,
        LiquidResultFeatureUnavailable = 3006,
        LiquidResultSettingsError = 3007,
        LiquidResultRustPanicError = 3008,
        LiquidResultNetworksError = 3009,
        LiquidResultUnsupportedOsVersion = 3010,
        LiquidResultManagerStopped = 3011,
        LiquidResultCaptureSystemUnsupported = 4000,
    }

    public unsafe struct liquid_result_t
    {
        public liquid_result_code_t code;
        /// <summary>
        /// msg is a raw byte pointer with no length, so reading it relies on a zero terminator.
        /// </summary>
        public sbyte* msg;
    }

    public struct liquid_runtime_event
    {
        public unsafe sbyte* key;
        public unsafe LiquidRuntimeType* ty;
    }

    public enum liquid_runtime_origin : int
    {
        Client = 0,
        Server = 1,
        Either = 2,
    }

    /// <summary>
    /// Here failures are positive and UnknownError is -1, the reverse of the sign rule in
    /// liquid_result_code_t, so codes from the two enums must not be compared or mixed.
    /// </summary>
    public enum liquid_runtime_result : int
    {
        UnknownError = -1,
        Success = 0,
        InvalidArgument = 1,
        InvalidString = 2,
        UnsupportedString = 3,
        IOError = 4,
        DBError = 5,
        InvalidKeypathError = 6,
        TypeMismatchError = 7,
        MigrationError = 8,
    }

    public enum liquid_server_manager_event_type_t : int
    {
        liquid_server_manager_event_type_t_QrCodeGenerated = 0,
        liquid_server_manager_event_type_t_ClientConnected = 1,
        liquid_server_manager_event_type_t_PairRequest = 2,
        liquid_server_manager_event_type_t_IncompatibleNetProtocol = 3,
        liquid_server_manager_event_type_t_ClientDisconnected = 4,
        liquid_server_manager_event_type_t_ServicesStarted = 5,
        liquid_server_manager_event_type_t_ServicesStopped = 6,
        liquid_server_manager_event_type_t_VideoStarted = 7,
        liquid_server_manager_event_type_t_QualityUpdate = 8,
        liquid_server_manager_event_type_t_ConnectionTypeChanged = 9,
    }

    public struct liquid_server_manager_event_t
    {
        public liquid_server_manager_event_type_t event_type;
        /// <summary>
        /// payload is untyped; only event_type tells events apart, and the pointer must be cast
        /// before use.
        /// </summary>
        public unsafe void* payload;
    }

    public enum liquid_server_manager_setting_Tag : int
    {
        RetinaMode = 0,
        GpuDiff = 1,
        HidInput = 2,
    }

    public enum liquid_session_connection_type_t : int
    {
        liquid_session_connection_type_t_USB = 0,
        liquid_session_connection_type_t_Net4 = 1,
        liquid_session_connection_type_t_Net6 = 2,
    }

    public struct liquid_size_t
    {
        public float width;
        public float height;
    }
}
