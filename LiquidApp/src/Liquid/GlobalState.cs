/*
 * Mirrors the external display device's entries in a native runtime's key-value state as .NET
 * events and ILuna properties. Recv waits, up to a timeout, for one change notice from a native
 * subscriber. It then reads that key's current value back from the runtime, raises the matching
 * event and frees the notice. Getters and setters call typed native get/set functions by key, and
 * the Mock methods write into the same store that Recv reports on. Dispose stops the receive task
 * before freeing the subscriber and then the runtime.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UI.Interfaces;

namespace Liquid
{
    public class GlobalState : IDisposable, ILuna
    {
        private const string LunaIsPluggedKey = "luna.device_plugged";
        private const string LunaIsStreamableKey = "luna.display_streamable";
        private const string LunaArrangementKey = "luna.arrangement";
        private const string LunaSetupProgressKey = "luna.setup_progress";
        private const string LunaShouldReplugKey = "luna.should_replug";

        public event EventHandler<bool> LunaServiceDidInit;
        public event EventHandler<bool> LunaDevicePlugged;
        public event EventHandler<bool> LunaDisplayStreamable;
        public event EventHandler<bool> LunaReconfiguring;
        public event EventHandler<bool> LunaTestMode;
        public event EventHandler<bool> LunaTelepromptMode;
        public event EventHandler<bool> LunaRetinaEnabled;
        public event EventHandler<LunaArrangement> LunaArrangementChanged;
        public event EventHandler<float> LunaSetupProgressChanged;
        public event EventHandler<bool> LunaShouldReplugChanged;

        /// <summary>
        /// Native runtime handle used by every typed get/set call; Dispose frees it last, after the
        /// subscriber.
        /// </summary>
        internal unsafe readonly LiquidFFI.liquid_runtime* _backend;

        /// <summary>
        /// Read only by Recv; freed in Dispose after the receive task has finished.
        /// </summary>
        private unsafe readonly LiquidFFI.liquid_runtime_subscriber* _subscriber;
        private CancellationTokenSource RecvCancellationSwitch { get; }
        private ulong RecvTimeoutMs { get; }
        private TimeSpan RecvWaitTime { get; }
        private Task RecvTask { get; }

        /// <summary>
        /// Keeps the runtime, subscribes to its changes and starts the task that receives them
        /// until Dispose cancels it.
        /// </summary>
        internal unsafe GlobalState(LiquidFFI.liquid_runtime* backend)
        {
            _backend = backend;
            LiquidFFI.liquid_runtime_subscriber* subscriber;
            if (LiquidFFI.Methods.liquid_runtime_subscriber_new(_backend, &subscriber) != 0)
            {
                throw new Exception("failed to subscribe to global state");
            }
            _subscriber = subscriber;
            RecvWaitTime = TimeSpan.FromMilliseconds(200);
            RecvTimeoutMs = (ulong)RecvWaitTime.TotalMilliseconds;
            RecvCancellationSwitch = new CancellationTokenSource();
            CancellationToken cancellation = RecvCancellationSwitch.Token;
            RecvTask = Task.Factory.StartNew(() => {
                while (!cancellation.IsCancellationRequested)
                {
                    Recv();
                }
            }, TaskCreationOptions.LongRunning);
        }

        private static bool CheckLunaDebugEnable()
        {
            return LiquidFFI.Methods.liquid_luna_debug_enabled() != 0;
        }

        /// <summary>
        /// Returns false when the timeout passes with no notice (the native call leaves a null
        /// event), and true after handling one notice; a nonzero status throws. Handlers run
        /// synchronously inside this call.
        /// </summary>
        private unsafe bool Recv()
        {
            LiquidFFI.liquid_runtime_event* e;
            if (LiquidFFI.Methods.liquid_runtime_subscriber_recv_timeout(_subscriber, RecvTimeoutMs, &e) != 0)
            {
                throw new Exception("failed to recv global state change");
            }
            if ((IntPtr)e == IntPtr.Zero)
            {
                return false;
            }
            // The notice carries only the key; each case re-reads the value from the runtime, so
            // handlers get the value current at read time, which may be newer than the change that
            // raised the notice.
            var key = new string((*e).key);
            switch (key)
            {
                case "luna.service_did_init":
                    LunaServiceDidInit?.Invoke(this, GetBoolProp(key));
                    break;
                case "luna.device_plugged":
                    LunaDevicePlugged?.Invoke(this, GetBoolProp(key));
                    break;
                case "luna.display_streamable":
                    LunaDisplayStreamable?.Invoke(this, GetBoolProp(key));
                    break;
                case "luna.reconfiguring":
                    LunaReconfiguring?.Invoke(this, GetBoolProp(key));
                    break;
                case "luna.test_mode":
                    LunaTestMode?.Invoke(this, GetBoolProp(key));
                    break;
                case "luna.teleprompt_mode":
                    LunaTelepromptMode?.Invoke(this, GetBoolProp(key));
                    break;
                case "luna.retina_enabled":
                    LunaRetinaEnabled?.Invoke(this, GetBoolProp(key));
                    break;
                // Arrangement is stored as a u32 and cast to the enum, with no range check.
                case "luna.arrangement":
                    LunaArrangementChanged?.Invoke(this, GetArrangementFromStateSync());
                    break;
                case "luna.should_replug":
                    LunaShouldReplugChanged?.Invoke(this, GetBoolProp(key));
                    break;
                case "luna.setup_progress":
                    LunaSetupProgressChanged?.Invoke(this, GetFloatFromStateSync(key));
                    break;
                // Unknown keys raise nothing but still reach the free below.
                default:
                    break;
            }
            // The key was already copied into a managed string, so the native event is no longer
            // needed once the handlers return.
            LiquidFFI.Methods.liquid_runtime_event_free(e);
            return true;
        }

        /// <summary>
        /// Any nonzero native status throws, with the key named in the message.
        /// </summary>
        private unsafe bool GetBoolProp(String key)
        {
            bool value;
            if (LiquidFFI.Methods.liquid_runtime_get_bool(_backend, Utils.ToCString(key), &value) != 0)
            {
                throw new Exception("failed to get " + key + " value from global state");
            }
            return value;
        }

        /// <summary>
        /// The flag is passed to the native side as a byte, 1 or 0. A failed write throws, naming
        /// the key.
        /// </summary>
        private unsafe void SetBoolProp(string key, bool value)
        {
            sbyte* keyCString = Utils.ToCString(key);
            if (LiquidFFI.Methods.liquid_runtime_set_bool(_backend, keyCString, (byte) (value ? 1 : 0)) != 0)
            {
                throw new Exception("failed to set " + key + " value in global state");
            }
        }

        /// <summary>
        /// Example: a stored 2 comes back as (LunaArrangement)2.
        /// </summary>
        private unsafe LunaArrangement GetArrangementFromStateSync()
        {
            uint value = 0;
            if (LiquidFFI.Methods.liquid_runtime_get_u32(_backend, Utils.ToCString(LunaArrangementKey), &value) != 0)
            {
                throw new Exception("failed to get luna.arrangement value from global state");
            }
            return (LunaArrangement)value;
        }

        private unsafe float GetFloatFromStateSync(string key)
        {
            float value = 0;
            if (LiquidFFI.Methods.liquid_runtime_get_f32(_backend, Utils.ToCString(key), &value) != 0)
            {
                throw new Exception("failed to get " + key + " value from global state");
            }
            return value;
        }

        /// <summary>
        /// Like the getters, this one throws on a failed write, naming the key.
        /// </summary>
        private unsafe void SetFloatInStateSync(string key, float value)
        {
            sbyte* keyCString = Utils.ToCString(key);
            if (LiquidFFI.Methods.liquid_runtime_set_f32(_backend, keyCString, value) != 0)
            {
                throw new Exception("failed to set " + key + " value in global state");
            }
        }

        bool ILuna.AllowDebugActions => CheckLunaDebugEnable();
        bool ILuna.IsPlugged => GetBoolProp(LunaIsPluggedKey);
        /// <summary>
        /// Forwards to LunaDevicePlugged, so ILuna subscribers get the same raises as direct ones.
        /// </summary>
        event EventHandler<bool> ILuna.Plugged {
            add => LunaDevicePlugged += value;
            remove => LunaDevicePlugged -= value;
        }

        /// <summary>
        /// Clears the replug flag before writing the plugged flag. Plugging then sets setup
        /// progress to 0.2. Unplugging clears streamable, which also clears test mode and sets
        /// reconfiguring, and then resets progress to 0.
        /// </summary>
        void ILuna.MockPlugged(bool plugged)
        {
            (this as ILuna).MockShouldReplug(false);
            SetBoolProp(LunaIsPluggedKey, plugged);
            if (plugged) {
                (this as ILuna).MockSetupProgress(0.2f);
            } else {
                (this as ILuna).MockStreamable(false);
                (this as ILuna).MockSetupProgress(0);
            }
        }

        void ILuna.MockShouldReplug(bool shouldReplug) {
            SetBoolProp(LunaShouldReplugKey, shouldReplug);
        }

        void ILuna.MockSetupProgress(float progress) {
            SetFloatInStateSync(LunaSetupProgressKey, progress);
        }

        bool ILuna.IsStreamable => GetBoolProp(LunaIsStreamableKey);
        event EventHandler<bool> ILuna.Streamable {
            add => LunaDisplayStreamable += value;
            remove => LunaDisplayStreamable -= value;
        }

        /// <summary>
        /// Three writes in a fixed order. Example: MockStreamable(true) sets test_mode true,
        /// reconfiguring false and display_streamable true; false gives the inverse.
        /// </summary>
        void ILuna.MockStreamable(bool streamable)
        {
            SetBoolProp("luna.test_mode", streamable);
            SetBoolProp("luna.reconfiguring", !streamable);
            SetBoolProp(LunaIsStreamableKey, streamable);
        }

        /// <summary>
        /// Reads and writes the native key directly, so the RetinaEnabled event is raised only
        /// through Recv.
        /// </summary>
        bool ILuna.IsRetinaEnabled {
            get => GetBoolProp("luna.retina_enabled");
            set => SetBoolProp("luna.retina_enabled", value);
        }
        event EventHandler<bool> ILuna.RetinaEnabled {
            add => LunaRetinaEnabled += value;
            remove => LunaRetinaEnabled -= value;
        }

        LunaArrangement ILuna.Arrangement => GetArrangementFromStateSync();
        event EventHandler<LunaArrangement> ILuna.ArrangementChanged {
            add => LunaArrangementChanged += value;
            remove => LunaArrangementChanged -= value;
        }

        float ILuna.SetupProgress => GetFloatFromStateSync(LunaSetupProgressKey);
        event EventHandler<float> ILuna.SetupProgressChanged {
            add => LunaSetupProgressChanged += value;
            remove => LunaSetupProgressChanged -= value;
        }

        bool ILuna.ShouldReplug => GetBoolProp(LunaShouldReplugKey);
        event EventHandler<bool> ILuna.ShouldReplugChanged {
            add => LunaShouldReplugChanged += value;
            remove => LunaShouldReplugChanged -= value;
        }

        /// <summary>
        /// Global native calls that take no handle; any result is discarded.
        /// </summary>
        public void MoveLunaLeft()
        {
            LiquidFFI.Methods.liquid_luna_move_left();
        }

        public void MoveLunaRight()
        {
            LiquidFFI.Methods.liquid_luna_move_right();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        /// <summary>
        /// The disposed flag makes repeat calls no-ops. The task is cancelled and awaited before
        /// the native frees, so a Recv still running cannot use a freed subscriber. From the
        /// finalizer (disposing false), only the native frees run.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                // free managed resources
                RecvCancellationSwitch.Cancel();
                RecvTask.Wait();
                RecvTask.Dispose();
                RecvCancellationSwitch.Dispose();
            }
            // free native resources if there are any.
            LiquidFFI.Methods.liquid_runtime_subscriber_free(_subscriber);
            LiquidFFI.Methods.liquid_runtime_free(_backend);
            disposed = true;
        }

        ~GlobalState()
        {
            Dispose(false);
        }
    }
}
