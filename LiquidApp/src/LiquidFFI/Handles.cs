namespace LiquidFFI
{
    /// <summary>
    /// Opaque native handles: the managed side only holds pointers to them and hands them back to
    /// the native functions that made them.
    /// </summary>
    public struct liquid_appinfo_t { }
    public struct liquid_logger_t { }
    public struct liquid_message_t { }
    public struct liquid_network_quality_lock_t { }
    public struct liquid_runtime { }
    public struct liquid_runtime_iter { }
    public struct liquid_runtime_subscriber { }
    public struct liquid_server_manager_t { }
    public struct liquid_server_manager_qrinfo_t { }
    public struct liquid_session_channels_t { }
    public struct liquid_session_dgram_receiver_t { }
    public struct liquid_session_dgram_sender_t { }
    public struct liquid_session_lost_receiver_t { }
    public struct liquid_session_stream_receiver_t { }
    public struct liquid_session_stream_sender_t { }
    public struct networks_network_t { }
    public struct ui_settings_manager_t { }
}
