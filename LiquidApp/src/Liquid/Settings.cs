/*
 * Exposes the app's preferences as bindable properties backed by a native settings manager and a
 * native server handle. The constructor converts the bundle identifier to a C string once and
 * creates the native manager into the readonly pointer. Every getter and setter then calls the
 * native library with either that manager or the bundle string, and logs failures instead of
 * throwing. ResetToSuggested restores defaults in a fixed order around a connectivity pause and
 * then raises change events. Properties that use the manager must not be touched after Dispose
 * frees it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using LiquidFFI;
using UI.Interfaces;
using UI.Logic;

namespace Liquid {
    public class Settings: IDisposable, ISettings, INotifyPropertyChanged {
        /// <summary>
        /// Native manager handle. It is filled in only by the constructor, which passes the field's
        /// address to native code.
        /// </summary>
        readonly unsafe ui_settings_manager_t* settings;
        const string HidDisplayName = "High resolution input";

        /// <summary>
        /// C string reused by every services and Stargate call for the object's lifetime.
        /// </summary>
        unsafe sbyte* BundleID { get; }
        Server ServerRef { get; set; }
        unsafe liquid_server_manager_t* ServerPtrRef { get; set; }
        bool HidInputAvailable { get; set; }

        public unsafe Settings(BundleID bundleID, List<Dependency> missingDeps, Server server) {
            BundleID = Utils.ToCString(bundleID.ToString());
            ServerRef = server;
            ServerPtrRef = ServerRef._server;
            // HID starts as available unless a missing dependency carries the matching
            // description. OnNewFeatureAvailable can later set it to true, and nothing here sets
            // it back to false.
            HidInputAvailable = !missingDeps.Exists(dep => dep.Description == HidDisplayName);
            // fixed pins this object so the field's address stays valid while native code writes
            // the new manager pointer into it.
            fixed(ui_settings_manager_t** s = &settings)
                Methods.ui_settings_manager_t_new(s, BundleID);
        }

        public unsafe void Dispose() {
            Methods.ui_settings_manager_t_free(settings);
        }

        public async Task ResetToSuggested(bool? retinaModeAvailability) {
            Logger.InfoMessage("About to reset prefs to the suggested values...");
            unsafe {
            // Each of the three resets runs regardless of the others' results. A failure is only
            // logged.
            var res1 = new Result(Methods.ui_settings_reset_defaults(settings));
            if (!res1.IsOk) {
                Logger.ErrorMessage("Could not reset UI prefs");
            }
            var res2 = new Result(Methods.services_settings_reset_defaults(BundleID));
            if (!res2.IsOk) {
                Logger.ErrorMessage("Could not reset Services prefs");
            }
            var res3 = new Result(Methods.liquid_server_manager_reset_network_prefs(ServerPtrRef));
            if (!res3.IsOk) {
                Logger.ErrorMessage("Could not reset Network prefs");
            }
            }
            // Connectivity stays off while the retina decision and the Stargate reset run, and is
            // switched back on only after that reset.
            await Task.Run(() => { ServerRef.SetConnectivityEnabled(false); });

            bool isRetinaEnabled;
            // A value supplied by the caller skips the profiler test entirely.
            if (retinaModeAvailability != null) {
                isRetinaEnabled = retinaModeAvailability.Value;
            } else {
                var fps = await Task.Run(() => RetinaProfiler.FPSPerformance());
                // A null result disables retina mode. Otherwise the measured rate must reach the
                // minimum; for example, with a minimum of 30, a result of 29 disables it and 30
                // enables it.
                isRetinaEnabled = fps != null && fps >= StargateApp.RetinaMinFPSSupported;
                Logger.InfoMessage($"Retina test performed {fps} FPS, WillEnable = {isRetinaEnabled}");
            }

            unsafe {
            // The native API takes the flag as a byte, 1 for enabled and 0 for disabled.
            var res4 = new Result(Methods.liquid_server_manager_reset_stargate_prefs(ServerPtrRef, isRetinaEnabled ? (byte)1 : (byte)0));
            if (!res4.IsOk) {
                Logger.ErrorMessage("Could not reset Stargate prefs");
            }
            }
            ServerRef.SetConnectivityEnabled(true);
            // Raises one event per exposed value, because all of them may have changed natively
            // without going through the setters.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Boarded)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CheckDepsEveryLaunch)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ManualWiFiOptionInHome)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CloseToSysTray)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GPUDiffEnabled)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HIDEnabled)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RetinaModeEnabled)));
        }

        /// <summary>
        /// Only an exact name match counts; any other feature is ignored. No PropertyChanged is
        /// raised, so views see the new HIDEnabled value only on their next read.
        /// </summary>
        public void OnNewFeatureAvailable(string featureName) {
            if (featureName == HidDisplayName) {
                HidInputAvailable = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region UI-generic settings
        public unsafe bool Boarded {
            get {
                var ok = false;
                // Native code writes the value through a pointer to this local. If the call fails,
                // the getter logs it and returns false, which looks the same as a stored false.
                var res = new Result(Methods.ui_settings_get_boarded(settings, &ok));
                if(!res.IsOk) {
                    Logger.ErrorMessage("Could not get \"boarded\" UI setting!");
                }

                return ok;

            }
            set {
                var res = new Result(Methods.ui_settings_set_boarded(settings, (byte)(value ? 1 : 0)));
                if(!res.IsOk) {
                    Logger.ErrorMessage("Could not set \"boarded\" UI setting");
                }
                // Raised even when the native write failed, so bound views reread the stored value
                // rather than keep the unsaved one.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Boarded)));
            }
        }

        public unsafe bool CheckDepsEveryLaunch {
            get {
                var ok = false;
                var res = new Result(Methods.ui_settings_get_check_deps_every_launch(settings, &ok));
                if(!res.IsOk) {
                    Logger.ErrorMessage("could not get \"check_deps_every_launch\" UI setting");
                }

                return ok;

            }
            set {
                var res = new Result(Methods.ui_settings_set_check_deps_every_launch(settings, (byte)(value ? 1 : 0)));
                if(!res.IsOk) {
                    Logger.ErrorMessage("could not set \"check_deps_every_launch\" UI setting");
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CheckDepsEveryLaunch)));
            }
        }
        public unsafe bool ManualWiFiOptionInHome { 
            get {
                var ok = false;
                var res = new Result(Methods.ui_settings_get_manual_wifi_option_in_home(settings, &ok));
                if(!res.IsOk) {
                    Logger.ErrorMessage("Could not get \"manual_wifi_option_in_home\" UI setting!");
                }

                return ok;

            }
            set {
                var res = new Result(Methods.ui_settings_set_manual_wifi_option_in_home(settings, (byte)(value ? 1 : 0)));
                if(!res.IsOk) {
                    Logger.ErrorMessage("Could not set \"manual_wifi_option_in_home\" UI setting");
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ManualWiFiOptionInHome)));
            }
        }

        public unsafe bool CloseToSysTray {
            get {
                var ok = false;
                var res = new Result(Methods.ui_settings_get_close_to_systray(settings, &ok));
                if(!res.IsOk) {
                    Logger.ErrorMessage("Could not get \"close_to_systray\" UI setting!");
                }

                return ok;

            }
            set {
                var res = new Result(Methods.ui_settings_set_close_to_systray(settings, (byte)(value ? 1 : 0)));
                if(!res.IsOk) {
                    Logger.ErrorMessage("Could not set \"close_to_systray\" UI setting");
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CloseToSysTray)));
            }
        }
        #endregion
        #region Stargate settings
        public unsafe bool RetinaModeEnabled {
            get {
                var ok = false;
                // Read through the bundle ID rather than the manager, and written through the
                // server.
                var res = new Result(Methods.stargate_settings_get_retina_mode_enabled(BundleID, &ok));
                if(!res.IsOk) {
                    Logger.ErrorMessage("Could not get \"retina_mode_enabled\" Stargate setting");
                }

                return ok;
            }
            set {
                var setting = new liquid_server_manager_setting { tag = liquid_server_manager_setting_Tag.RetinaMode };
                setting.retina_mode = value;
                SetServerSetting(setting, "retina_mode_enabled", nameof(RetinaModeEnabled));
            }
        }

        /// <summary>
        /// Writes one tagged setting through the server, logs a failure as the other setters do and
        /// raises PropertyChanged either way.
        /// </summary>
        unsafe void SetServerSetting(liquid_server_manager_setting setting, string settingName, string propertyName) {
            var res = new Result(Methods.liquid_server_manager_set_setting(ServerPtrRef, setting));
            if(!res.IsOk) {
                Logger.ErrorMessage($"Could not set \"{settingName}\" setting");
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The secret is reset first. If that fails, the method returns before disconnecting, so
        /// current connections stay up. If it succeeds, a failed disconnect is only logged.
        /// </summary>
        public unsafe void RevokeAccessToKnownDevices() {
            var res = new Result(Methods.liquid_server_manager_reset_network_secret(ServerPtrRef));
            if (!res.IsOk) {
                Logger.ErrorMessage("Could not reset network prefs secret");
                Logger.ErrorMessage("Failed to revoke access to known devices");
                return;
            }
            var res2 = new Result(Methods.liquid_server_manager_disconnect(ServerPtrRef));
            if (!res2.IsOk) {
                Logger.ErrorMessage("Could not disconnect server after revoking access to known devices");
            }
        }

        #endregion

        #region Services settings
        public unsafe bool GPUDiffEnabled {
            get {
                var ok = false;
                // Read keyed by the bundle ID, like the other services settings, and written
                // through the server.
                var res = new Result(Methods.services_settings_get_gpu_diff(BundleID, &ok));
                if(!res.IsOk) {
                    Logger.ErrorMessage("Could not get \"gpu_diff\" Services setting");
                }

                return ok;
            }
            set {
                var setting = new liquid_server_manager_setting { tag = liquid_server_manager_setting_Tag.GpuDiff };
                setting.gpu_diff = value;
                SetServerSetting(setting, "gpu_diff", nameof(GPUDiffEnabled));
            }
        }

        public unsafe bool? HIDEnabled {
            get {
                // Null means HID input is unavailable, which is distinct from false, meaning it is
                // available but turned off.
                if (!HidInputAvailable) {
                    return null;
                }

                var ok = false;
                var res = new Result(Methods.services_settings_get_hid_input(BundleID, &ok));
                if(!res.IsOk) {
                    Logger.ErrorMessage("Could not get \"pen_input_backend\" Services setting");
                }

                return ok;
            }
            set {
                // A null value has nothing to write: it only means the input is unavailable.
                if (value == null) {
                    return;
                }
                var setting = new liquid_server_manager_setting { tag = liquid_server_manager_setting_Tag.HidInput };
                setting.hid_input = value.Value;
                SetServerSetting(setting, "pen_input_backend", nameof(HIDEnabled));
            }
        }
        #endregion
    }
}
