using System;
using System.Runtime.InteropServices;

namespace LiquidFFI
{
    /// <summary>
    /// Thin P/Invoke surface over the native library. Every entry point uses Cdecl, so the caller
    /// pops the arguments; a different calling convention corrupts the stack on return.
    /// ExactSpelling stops the runtime from also probing for names with an A or W suffix, so each
    /// C# name must match the exported symbol exactly. Booleans going into native code are typed as
    /// byte because P/Invoke marshals a plain bool parameter as a four-byte Win32 BOOL by default,
    /// which would not match a one-byte native flag. Pass 0 for false and 1 for true. Pointers
    /// returned through double-pointer out parameters refer to native allocations, and each one has
    /// a matching free function here. Release each one exactly once with its own free function, and
    /// never with a managed allocator.
    /// </summary>
    public static class Methods
    {
        /// <summary>
        /// Allocate a new "LiquidServerManager" object
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_new(
            liquid_server_manager_t** server,
            liquid_appinfo_t * app_info);

        /// <summary>
        /// Start the session server
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_start(
            liquid_server_manager_t* server,
            byte full_stack);

        /// <summary>
        /// Stop the session server
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_stop(
            liquid_server_manager_t * server);

        /// <summary>
        /// Enable or disable network access to the server.
        /// This does not stop the server, but prevents new incoming connections.
        /// There is no need to restart the server after running this function.
        /// </summary>
        /// <param name="server">Server instance</param>
        /// <param name="enabled">If true enable connectivity, otherwise disable</param>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_set_connectivity_enabled(
            liquid_server_manager_t* server,
            byte enabled);

        /// <summary>
        /// Approve or refuse the pending pairing request.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_approve_pairing(
            liquid_server_manager_t* server,
            byte approve);

        /// <summary>
        /// Disconnect the client
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_disconnect(
            liquid_server_manager_t* server);

        /// <summary>
        /// Poll the server for new events
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_try_recv_event(
            liquid_server_manager_t * server,
            liquid_server_manager_event_t ** @event);

        /// <summary>
        /// Get the network quality from the server event
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_event_get_quality(
            liquid_server_manager_event_t * @event,
            liquid_network_quality_t ** quality);

        /// <summary>
        /// Free the event
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_server_manager_event_free(liquid_server_manager_event_t* @event);

        /// <summary>
        /// Retrieve the string version of the QR info
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_qrinfo_get_string(
            liquid_server_manager_qrinfo_t * qrinfo, 
            sbyte** out_str);

        /// <summary>
        /// Retrieve the QR code image which may be displayed on a UI dialog
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_qrinfo_get_code(
            liquid_server_manager_qrinfo_t * qrinfo,
            byte** data, 
            nuint* data_len);

        /// <summary>
        /// Set the used display at the given index, and define the encoded zone to encode for the client.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_set_display(
            liquid_server_manager_t * server, 
            nuint index,
            liquid_rect_t* initial_selection, 
            liquid_rect_t* out_selection);

        /// <summary>
        /// Set the zone to encode for the client.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_set_selection(
            liquid_server_manager_t* server,
            liquid_rect_t* selection);

        /// <summary>
        /// Send a report
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_send_report(
            liquid_server_manager_t* server);

        /// <summary>
        /// Free the server manager
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_server_manager_free(liquid_server_manager_t* server);

        /// <summary>
        /// Allocate a runtime instance representing the current
        /// runtime state of the server.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_get_global_state(
            liquid_server_manager_t* server,
            liquid_runtime** state);

        /// <summary>
        /// Diagnostic entry point with no arguments. It reports through liquid_result_t like the
        /// other fallible calls, so the caller inspects the result instead of expecting a managed
        /// exception.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_panic_test();

        /// <summary>
        /// Diagnostic entry point that returns void, so no status comes back to check. Call it only
        /// where losing the process is acceptable.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_hard_crash_test();

        /// <summary>
        /// Diagnostic entry point that acts on a live server handle. The handle must come from
        /// liquid_server_manager_new and must not yet have been passed to
        /// liquid_server_manager_free.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_test_client_crash(
            liquid_server_manager_t* server);

        /// <summary>
        /// The measured rate is written through the fps pointer. The caller must pass the address
        /// of a writable int, for example a local taken with &amp;. Read the value only after
        /// checking the returned liquid_result_t.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_test_retina_performances(
            int* fps);

        /// <summary>
        /// Takes the app info from liquid_appinfo_new and a runtime from
        /// liquid_server_get_global_state, and writes a native string pointer into out_path. That
        /// string is native memory, so copy it into a managed string before it is released.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_generate_perf_report(
            liquid_appinfo_t * app_info,
            liquid_runtime* global_state,
            sbyte** out_path);

        /// <summary>
        /// This function returns true if the "Luna" debugging is enabled.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte liquid_luna_debug_enabled();

        /// <summary>
        /// Move the left cursor
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_luna_move_left();

        /// <summary>
        /// Move the right cursor
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_luna_move_right();

        /// <summary>
        /// Check for missing dependencies
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_get_missing_deps(liquid_dependencies_t * deps);

        /// <summary>
        /// Free check_dependencies return 
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void liquid_dependencies_free(liquid_dependencies_t deps);

        /// <summary>
        /// Get all monitors
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_monitors_get_all(liquid_monitors_t * monitors);
        /// <summary>
        /// Free monitors
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void liquid_monitors_free(liquid_monitors_t monitors);

        /// <summary>
        /// Get the first connected network
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t networks_get_first_connected(networks_network_t** network);

        /// <summary>
        /// Get the name of a network
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t networks_get_name(networks_network_t* network, sbyte** out_str);

        /// <summary>
        /// Free a network
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void networks_network_t_free(networks_network_t* network);

        /// <summary>
        /// Compute the zoomed selection rectangle of a display from the client size,
        /// the monitor size and the monitor scale.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_selection_get_zoomed_client_rect(
            liquid_size_t client_size,
            liquid_size_t monitor_size,
            liquid_point_t monitor_scale,
            float zoom,
            liquid_rect_t* out_rect);

        /// <summary>
        /// Compute the selection rectangle covering the whole monitor.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_selection_get_fullscreen_rect(
            liquid_size_t client_size,
            liquid_size_t monitor_size,
            liquid_rect_t* out_rect);

        /// <summary>
        /// Set the server settings
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_set_setting(
            liquid_server_manager_t* server,
            liquid_server_manager_setting setting);

        /// <summary>
        /// Reset the stargate preferences of the server part
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_reset_stargate_prefs(
            liquid_server_manager_t* server,
            byte retina_mode_enabled);

        /// <summary>
        /// Reset the network secret
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_reset_network_secret(
            liquid_server_manager_t * server);

        /// <summary>
        /// Reset the network prefs
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention =CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_server_manager_reset_network_prefs(
            liquid_server_manager_t * server);

        /// <summary>
        /// Get the "allow gpu copy" setting of the given app id.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t services_settings_get_gpu_diff(
            sbyte * bundle_id, 
            bool * value);

        /// <summary>
        /// Get the "allow hid input" setting of the given app id
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t services_settings_get_hid_input(
            sbyte * bundle_id, 
            bool * value);

        /// <summary>
        /// Reset default settings of the given app id.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t services_settings_reset_defaults(sbyte * bundle_id);

        /// <summary>
        /// Get the "retina mode" setting of the given app id.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t stargate_settings_get_retina_mode_enabled(
            sbyte * bundle_id, 
            bool * value);

        /// <summary>
        /// Allocate a ui_settings_manager_t instance
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_manager_t_new(
            ui_settings_manager_t** settings_manager,
            sbyte * bundle_id);

        /// <summary>
        /// Free a ui_settings_manager_t instance
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void ui_settings_manager_t_free(ui_settings_manager_t* settings_manager);

        /// <summary>
        /// Reset to the default UI setting values
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_reset_defaults(
            ui_settings_manager_t* settings_manager);

        /// <summary>
        /// Get the boarded setting
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_get_boarded(
            ui_settings_manager_t* settings_manager,
            bool * value);

        /// <summary>
        /// Set the boarded setting
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_set_boarded(
            ui_settings_manager_t* settings_manager,
            byte value);

        /// <summary>
        /// Get the check deps every launch setting
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_get_check_deps_every_launch(
            ui_settings_manager_t * settings_manager,
            bool * value);

        /// <summary>
        /// Set the check deps every launch setting
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_set_check_deps_every_launch(
            ui_settings_manager_t* settings_manager,
            byte value);

        /// <summary>
        /// Get the show manual wifi/network settings in home tab setting
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_get_manual_wifi_option_in_home(
            ui_settings_manager_t* settings_manager,
            bool* value);

        /// <summary>
        /// Set the show manual wifi/network settings in home tab setting
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_set_manual_wifi_option_in_home(
            ui_settings_manager_t* settings_manager,
            byte value);

        /// <summary>
        /// Get the close to system tray setting
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_get_close_to_systray(
            ui_settings_manager_t* settings_manager,
            bool* value);

        /// <summary>
        /// Set the close to system tray setting
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t ui_settings_set_close_to_systray(
            ui_settings_manager_t * settings_manager,
            byte value);

        /// <summary>
        /// Call this function when the library is loaded
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void liquid_startup();

        /// <summary>
        /// Call this function when the library is unloaded
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void liquid_shutdown();

        /// <summary>
        /// Releases a native string handed back through one of the sbyte** out parameters. Copy the
        /// text first, for example with new string(ptr) or Marshal.PtrToStringUTF8, because the
        /// pointer must not be read after this call. Pass each pointer here only once, and never a
        /// pointer the managed side allocated itself.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_string_free(sbyte* @string);

        /// <summary>
        /// Allocate the application info instance.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_appinfo_new(
            liquid_appinfo_t** app_info,
            sbyte* bundle_id,
            sbyte* version,
            sbyte* build);

        /// <summary>
        /// Free the app info
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_appinfo_free(liquid_appinfo_t* app_info);

        /// <summary>
        /// Allocate a new logger object
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_logger_t* liquid_logger_init(
            sbyte* bundle_id, 
            LiquidLoggerLevel filter_level);

        /// <summary>
        /// Retrieve the log file path string from the instance
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_logger_get_log_file_path(
            liquid_logger_t* ptr, 
            sbyte** out_path);

        /// <summary>
        /// Start the logger.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_logger_start(liquid_logger_t* ptr);

        /// <summary>
        /// Set the runtime log level for a registered component.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_logger_set_comp_level(
            liquid_logger_t* ptr, 
            sbyte* component, 
            LiquidLoggerLevel level);

        /// <summary>
        /// Free the liquid logger instance
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_logger_free(liquid_logger_t* ptr);

        /// <summary>
        /// Send a log message
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_log(
            LiquidLoggerLevel level,
            sbyte* file,
            uint line,
            sbyte* component,
            sbyte* message);

        /// <summary>
        /// Clone a network quality lock.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_network_quality_lock_clone(
            liquid_network_quality_lock_t * network_quality_lock,
            liquid_network_quality_lock_t** cloned_network_quality_lock);

        /// <summary>
        /// Retrieve the current network quality lock in the session channels.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_get_network_quality_lock(
            liquid_session_channels_t* channels,
            liquid_network_quality_lock_t** network_quality_lock);

        /// <summary>
        /// Retrieve the current network quality.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_get_network_quality(
            liquid_network_quality_lock_t* network_quality_lock,
            liquid_network_quality_t** network_quality);

        /// <summary>
        /// Free the network quality lock.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_session_network_quality_lock_free(
            liquid_network_quality_lock_t* network_quality_lock);

        /// <summary>
        /// Free the network quality.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_session_network_quality_free(
            liquid_network_quality_t* network_quality);

        /// <summary>
        /// Log a message.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_message_log(liquid_message_t* message);

        /// <summary>
        /// Retrieve the header of this message.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_message_get_header(
            liquid_message_t* message,
            liquid_message_header_t** header);

        /// <summary>
        /// Free the message header.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_message_header_free(liquid_message_header_t* header);

        /// <summary>
        /// Get the payload of the message.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_message_get_payload(
            liquid_message_t* message,
            byte** bytes);

        /// <summary>
        /// Free the message.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_message_free(liquid_message_t* message);

        /// <summary>
        /// Free the channels instance.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_session_channels_free(liquid_session_channels_t* channels);

        /// <summary>
        /// Retrieve a sender for the specified stream.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_channels_get_stream_sender(
            liquid_session_channels_t* channels,
            liquid_session_stream_sender_t** sender);

        /// <summary>
        /// Send a message.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_stream_sender_send(
            liquid_session_stream_sender_t* sender,
            byte channel,
            byte msg_type,
            byte* payload,
            nuint payload_len);

        /// <summary>
        /// Free the sender.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_session_stream_sender_free(
            liquid_session_stream_sender_t* sender);

        /// <summary>
        /// Retrieve a datagram sender.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_channels_get_dgram_sender(
            liquid_session_channels_t* channels,
            liquid_session_dgram_sender_t** sender);

        /// <summary>
        /// Send a message within a datagram.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_dgram_sender_send(
            liquid_session_dgram_sender_t* sender,
            byte channel,
            byte msg_type,
            uint msg_id,
            byte* payload,
            nuint payload_len);

        /// <summary>
        /// Free the datagram sender.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_session_dgram_sender_free(
            liquid_session_dgram_sender_t* sender);

        /// <summary>
        /// Retrieve a stream receiver.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_channels_get_stream_receiver(
            liquid_session_channels_t* channels,
            liquid_session_stream_receiver_t** receiver);

        /// <summary>
        /// Receive a message.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_stream_receiver_recv(
            liquid_session_stream_receiver_t* receiver,
            liquid_message_t** message);

        /// <summary>
        /// Free the stream receiver instance.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_session_stream_receiver_free(
            liquid_session_stream_receiver_t* receiver);

        /// <summary>
        /// Retrieve a datagram receiver.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_channels_get_dgram_receiver(
            liquid_session_channels_t* channels,
            liquid_session_dgram_receiver_t** receiver);

        /// <summary>
        /// Receive a message.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_dgram_receiver_recv(
            liquid_session_dgram_receiver_t* receiver,
            liquid_message_t** message);

        // Iterate on a batch of messages
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_dgram_iter_message_batch(
            liquid_session_dgram_receiver_t* receiver,
            void* context,
            nint callback);

        /// <summary>
        /// Free the datagram receiver instance.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_session_dgram_receiver_free(
            liquid_session_dgram_receiver_t* receiver);

        /// <summary>
        /// Retrieve a receiver for lost packets.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_session_channels_get_lost_receiver(
            liquid_session_channels_t* channels,
            liquid_session_lost_receiver_t** receiver);

        /// <summary>
        /// cb is passed as a raw nint function pointer, so the marshaller does nothing to keep its
        /// source alive. If it comes from a delegate through Marshal.GetFunctionPointerForDelegate,
        /// keep that delegate referenced, for example with GC.KeepAlive after the call, for as long
        /// as native code may invoke it. Otherwise the garbage collector may reclaim the delegate
        /// and the native side will call a dangling pointer. context is forwarded untouched, so any
        /// managed object it points to must be pinned or reached through a GCHandle.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_result_t liquid_socket_event_iter_lost_ids(
            liquid_session_lost_receiver_t* receiver,
            void* context,
            nint cb);

        /// <summary>
        /// Free a lost packet receiver.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_session_lost_receiver_free(
            liquid_session_lost_receiver_t* receiver);

        /// <summary>
        /// Allocate a new iterator on the runtime.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_iter_new(
            liquid_runtime* runtime,
            liquid_runtime_iter** @out);

        /// <summary>
        /// Allocate a new subscriber on the map
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_subscriber_new(
            liquid_runtime* runtime,
            liquid_runtime_subscriber** @out);
            
        /// <summary>
        /// Allocate a new subscriber on the map from a specific origin.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_synced_subscriber_new(
            liquid_runtime* runtime,
            liquid_runtime_origin origin,
            liquid_runtime_subscriber** @out);

        /// <summary>
        /// Get the type of the value at the given keypath.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_get_type(
            liquid_runtime* runtime,
            sbyte* keypath,
            LiquidRuntimeType** @out);

        /// <summary>
        /// Reset the value to its default value at the given keypath.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_reset_default(
            liquid_runtime* runtime,
            sbyte* keypath);

        /// <summary>
        /// Return the value at the given keypath as a json string.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_get_json(
            liquid_runtime* runtime,
            sbyte* keypath,
            sbyte** @out);

        /// <summary>
        /// Attempt to set a value from json format.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_set_json(
            liquid_runtime* runtime,
            sbyte* keypath,
            sbyte* val);

        /// <summary>
        /// The runtime accessors report through liquid_runtime_result, not liquid_result_t, so
        /// check their status against that type. The value is written through a C# bool pointer,
        /// which is one byte in unsafe code. This differs from the byte used by the setter only at
        /// the marshalling level; both carry a single byte. Read the out value only after a
        /// successful result.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_get_bool(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            bool* @out);

        /// <summary>
        /// The value is typed as byte to avoid the default four-byte BOOL marshalling of bool.
        /// keypath must be a valid string pointer that stays valid for the length of the call, for
        /// example a fixed buffer or a pinned array.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_set_bool(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            byte val);

        /// <summary>
        /// The value is written as a 32-bit float through the out pointer. The stored type at
        /// keypath must be compatible, so use liquid_runtime_get_type first when the type is not
        /// known.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_get_f32(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            float* @out);

        /// <summary>
        /// The value is passed as a 32-bit float by value. Narrowing a double to float on the
        /// managed side can lose precision before the call; for example, 0.1 becomes about
        /// 0.100000001.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_set_f32(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            float val);

        /// <summary>
        /// The value is read as a signed 32-bit integer, and the setter below uses the same width.
        /// Keys holding unsigned values go through the u32 pair instead.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_get_i32(
            liquid_runtime* runtime, 
            sbyte* keypath,  
            Int32* @out);

        /// <summary>
        /// The value is passed as a signed 32-bit integer. Casting an out-of-range long down to
        /// Int32 wraps silently in an unchecked context; for example, 2147483648 becomes
        /// -2147483648.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_set_i32(
            liquid_runtime* runtime, 
            sbyte* keypath,  
            Int32 val);

        /// <summary>
        /// The value is read as an unsigned 32-bit integer. Reading it through an Int32 variable
        /// would turn values above 2147483647 negative.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_get_u32(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            UInt32* @out);

        /// <summary>
        /// The value is passed as an unsigned 32-bit integer. Passing a negative int cast to UInt32
        /// wraps it; for example, -1 becomes 4294967295.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_set_u32(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            UInt32 val);

        /// <summary>
        /// The value is read as a single unsigned byte, so the range is 0 to 255.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_get_u8(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            Byte* @out);

        /// <summary>
        /// The value is passed as a single unsigned byte. Casting a larger int to Byte keeps only
        /// the low eight bits in an unchecked context; for example, 300 becomes 44.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_set_u8(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            Byte val);

        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_get_str(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            sbyte** @out);

        /// <summary>
        /// Both keypath and val are string pointers borrowed for the duration of the call. They
        /// must stay pinned, or otherwise valid, until the call returns.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_set_str(
            liquid_runtime* runtime, 
            sbyte* keypath, 
            sbyte* val);

        /// <summary>
        /// Free a runtime event
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_runtime_event_free(
            liquid_runtime_event* @event);

        /// <summary>
        /// Free an iterator for the runtime
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_runtime_iter_free(liquid_runtime_iter* iter);

        /// <summary>
        /// Get the next key in the runtime.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_iter_next(
            liquid_runtime_iter* iter,
            liquid_runtime_event** @out);

        /// <summary>
        /// Free a runtime pointer
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_runtime_free(liquid_runtime* runtime);

        /// <summary>
        /// Free a subscriber
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_runtime_subscriber_free(
            liquid_runtime_subscriber* subscriber);

        /// <summary>
        /// Wait and retrieve the next runtime event.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_subscriber_recv(
            liquid_runtime_subscriber* subscriber,
            liquid_runtime_event** @out);

        /// <summary>
        /// Wait for and retrieve the next runtime event, or timeout if reached.
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe liquid_runtime_result liquid_runtime_subscriber_recv_timeout(
            liquid_runtime_subscriber* subscriber,
            ulong timeout_ms,
            liquid_runtime_event** @out);

        /// <summary>
        /// Free a runtime type instance
        /// </summary>
        [DllImport("liquid_ffi_server", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe void liquid_runtime_type_free(LiquidRuntimeType* ty);
    }
}
