using System;
using System.Collections.Generic;
using UI.Logic;
using UI.Interfaces;
using System.Windows;
using System.Net.Sockets;
using System.Timers;
using System.Runtime.InteropServices;
using System.Linq;
using System.Threading.Tasks;

namespace Liquid {
public class Server : IDisposable {
    // FFI Pointer
    unsafe internal LiquidFFI.liquid_server_manager_t* _server;
    unsafe private LiquidFFI.liquid_logger_t* _logger;
    /// Event fired when a background Liquid Event is received.  This may be arbitrarily off of the main thread
    public event EventHandler<LiquidFFI.liquid_server_manager_event_type_t> LiquidEvent;
    /// True if this Server is listening on some endpoint(s) (i.e., we have touched ::Start).
    /// Use this to programmatically shut down Liquid while still preserving the ::GlobalState
    public bool IsRunning { get; private set; }
    public bool IsConnected { get => InitialState != null; }
    /// Event fired when another instance of this app wants the focus
    public event EventHandler WokenUp;
    /// Whether the ::ConnectivityManager should fire background services for discoverability, etc
    /// You can change this with ::SetConnectivityEnabled, this is just a read-only interface
    public bool ConnectivityEnabled { get; private set; } = true;
    /// Underlying recv interval timer
    private Timer RecvTimer { get; set; }
    /// Held while the server's events are fetched, connectivity changes and the server is freed
    private readonly object RecvLock = new object();
    /// Duration in ms to sleep between perioidic recv polling
    private double RecvIntervalMs = 500;
    /// Port that LIQUID's Mutex server uses
    private int MutexServerPort = 44558;
    /// Timeout used for mutexing with other Liquid processes
    private TimeSpan MutexKnockTimeout = TimeSpan.FromMilliseconds(300);
    /// Socket used to query LIQUID's Mutex server and get activity up-to-date state
    private TcpClient MutexSocket { get; set; }
    /// `Welcome` event received from the Mutex server
    private string MutexSocketWelcomeEvent = "Welcome";
    /// `WakeUp` event received from the Mutex server
    private string MutexSocketWakeUpEvent = "WakeUp";

    /// The initial_state of the client, null if no client connected
    public InitialState InitialState { get; private set; }
    /// The name of the connected client if any, otherwise null
    public string PeerName { get; private set; }
    /// Current network quality
    public NetworkQuality? CurrentQuality { get; private set; }
    /// String for pending pair request if any, otherwise null
    public string PendingPairingName { get; private set; }
    /// QR string for the current pairing, if any
    public string QrString { get; private set; }
    /// QR Bitmap for the current pairing, if any, formatted for ::System.Drawing
    public List<byte> QrCode { get; private set; }
    /// Global State
    public GlobalState GlobalState {
        get {
            if (globalState == null) { SetupGlobalState(); }
            return globalState;
        }
    }
    /// Backing variable for the `GlobalState` property
    private GlobalState globalState;
    /// Startup and setup an env and logger using the filesystem for persistence
    private unsafe static LiquidFFI.liquid_logger_t* LiquidStartup(sbyte* bundleID) {
        LiquidFFI.Methods.liquid_startup();
        var logger = LiquidFFI.Methods.liquid_logger_init(bundleID, 
            LiquidFFI.LiquidLoggerLevel.LiquidLoggerLevel_Info);
        LiquidFFI.Methods.liquid_logger_start(logger);
        return logger;
    }
    /// Create a new Liquid Server & server manager
    public unsafe Server(BundleID bundleID, string version, string build) {
        var cBundleID = Utils.ToCString(bundleID.ToString());
        _logger = LiquidStartup(cBundleID);
        try {
            Logger.InfoMessage($"{bundleID} {version}.{build} started");
            KnockMutexServer();

            LiquidFFI.liquid_appinfo_t* appInfo;
            var cVersion = Utils.ToCString(version);
            var cBuild = Utils.ToCString(build);
            var resAppInfo = new Result(LiquidFFI.Methods.liquid_appinfo_new(
                    &appInfo,
                    cBundleID, 
                    cVersion,
                    cBuild
            ));
            if (!resAppInfo.IsOk) {
                throw new LiquidException("Failed to create appinfo", resAppInfo);
            }

            fixed (LiquidFFI.liquid_server_manager_t** serverPtr = &_server) {
                var servRes = new Result(LiquidFFI.Methods.liquid_server_manager_new(
                    serverPtr,
                    appInfo
                ));
                if (!servRes.IsOk) {
                    throw new LiquidException("Failed to create server", servRes);
                }
            }

            BindWithMutexServer();
        } catch {
            // No Server is returned to dispose later, so what was started is released here
            Dispose();
            throw;
        }
    }

    /// Kill any connections with LIQUID's Mutex server
    public void Dispose() {
        // No more polling of the server that is freed below
        RecvTimer?.Dispose();
        // Closing a Mutex socket notifies the Mutex server of our death/pass our duty to any remaining LIQUID instances
        MutexSocket?.Close();

        globalState?.Dispose();
        unsafe {
            // A poll in progress ends before the server is freed, and none polls after
            lock (RecvLock) {
                if (_server != null) { LiquidFFI.Methods.liquid_server_manager_free(_server); _server = null; }
            }
            if (_logger != null) { LiquidFFI.Methods.liquid_logger_free(_logger); }
        }
        LiquidFFI.Methods.liquid_shutdown();
    }

    /// Start listening on all major services with the current configuration.
    public unsafe void Start() {
        var res = new Result(LiquidFFI.Methods.liquid_server_manager_start(_server, 1));
        if (!res.IsOk) {
            throw new LiquidException("Failed to start server", res);
        }

        RecvTimer = new Timer(RecvIntervalMs);
        RecvTimer.AutoReset = true;
        RecvTimer.Elapsed += OnRecvTimer;
        OnRecvTimer(null, null);

        IsRunning = true;
    }


    /// Change whether the Server's background services are running
    public unsafe void SetConnectivityEnabled(bool enabled) {
        // The timer's poll waits, so that it neither fetches alongside the wait below nor restarts
        // the timer stopped here
        lock (RecvLock) {
            if (enabled == this.ConnectivityEnabled) { return; }

            if (!enabled) { RecvTimer?.Stop(); }
            var res = new Result(LiquidFFI.Methods.liquid_server_manager_set_connectivity_enabled(_server, Convert.ToByte(enabled)));
            if (!res.IsOk) {
                Logger.ErrorMessage($"Failed to set connectivity_enabled as {enabled}: {res}");
                // Connectivity stays on, and so does the polling
                if (!enabled) { RecvTimer?.Start(); }
                return;
            }

            if (!enabled && IsConnected) {
                // We disconnect the client lazily, so it's entirely possible that another client
                // connected while the Server is disabled (e.g., remote access) that's still live.
                // In that case, we need to disconnect them ourselves so it shuts down
                Logger.InfoMessage("Waiting for the ServicesStopped signal...");
                var maybeEvent = FetchEvent();
                while (maybeEvent != LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_ServicesStopped) {
                    if (maybeEvent != null) {
                        Logger.InfoMessage($"Fetched Server event ({maybeEvent:G}) while waiting");
                        LiquidEvent?.Invoke(this, (LiquidFFI.liquid_server_manager_event_type_t)maybeEvent);
                    }
                    maybeEvent = FetchEvent();
                }
                // Fire liquid events and then let the client know
                LiquidEvent?.Invoke(this, LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_ServicesStopped);
            }

            Logger.InfoMessage($"Server's ConnectivityEnabled = {enabled}");
            ConnectivityEnabled = enabled;
            if (enabled) { RecvTimer?.Start(); }
        }
    }

    // If there is another Liquid starting up, we want to wait until they're done to start Liquid
    // This uses a pretty hacky system facilitated by Liquid Servers with the same port
    // If we can bind the port, we're definitely the first server and we should continue on
    // If we wander into another Liquid running state, they're sure to let us know
    private unsafe void KnockMutexServer() {
        using (var knocker = new TcpClient(System.Net.Sockets.AddressFamily.InterNetwork)) {
            bool successfullyConnected;
            try {
                successfullyConnected = knocker.ConnectAsync("localhost", MutexServerPort).Wait(MutexKnockTimeout);
            } catch (AggregateException e) when ((e.InnerException as SocketException)?.SocketErrorCode == SocketError.ConnectionRefused) {
                // Nothing listens on the port: no other instance runs
                successfullyConnected = false;
            }
            if (!successfullyConnected) {
                Logger.InfoMessage("No other LIQUID instance appears to be running, moving forward...");
                return;
            }

            // Read if someone beat our knock...
            byte[] exclusivityByte = new byte[1];
            var numRead = knocker.GetStream().Read(exclusivityByte);
            if (numRead == 0) {
                throw new AppAlreadyRunningException();
            }
            throw new LiquidException("Found unexpected Server Mutex with no bound client, dangling?", new Result(new LiquidFFI.liquid_result_t {code = LiquidFFI.liquid_result_code_t.LiquidResultUnexpectedError}));
        }
    }
    
    private void BindWithMutexServer() {
        MutexSocket = new TcpClient(System.Net.Sockets.AddressFamily.InterNetwork);
        MutexSocket.Connect("localhost", MutexServerPort);
        byte[] initialResponseBytes = new byte[MutexSocketWelcomeEvent.Length];
        // Make sure we get the initial generation number from LIQUID's Mutex server and observe any updates
        MutexSocket.GetStream().ReadExact(initialResponseBytes);

        var initialResponseString = System.Text.Encoding.UTF8.GetString(initialResponseBytes);
        if (initialResponseString == MutexSocketWelcomeEvent) {
            Logger.InfoMessage($"`{MutexSocketWelcomeEvent}` message received from LIQUID's Mutex server");
            Task.Run(async () => await StartMutexReaderLoop());
        } else {
            throw new LiquidException($"Unexpected message received from LIQUID's Mutex server: {initialResponseString}", new Result(new LiquidFFI.liquid_result_t {code = LiquidFFI.liquid_result_code_t.LiquidResultUnexpectedError}));
        }
    }

    private async Task StartMutexReaderLoop() {
        NetworkStream networkStream = MutexSocket.GetStream();
        var buffer = new byte[MutexSocketWakeUpEvent.Length];

        while (true) {
            await networkStream.ReadExactAsync(buffer);

            var generation = System.Text.Encoding.UTF8.GetString(buffer);
            if (generation == MutexSocketWakeUpEvent) {
                WokenUp?.Invoke(this, EventArgs.Empty);
            } else {
                Logger.ErrorMessage($"Unexpected message from LIQUID's Mutex server: {generation}");
            }
        }
    }

    /// Event handler to poll for events every X seconds and fire off any if needed
    /// No polling while connectivity is off or once the server is freed; a throwing subscriber does not stop it
    private unsafe void OnRecvTimer(object _sender, ElapsedEventArgs s) {
        LiquidFFI.liquid_server_manager_event_type_t? maybeEvent;
        lock (RecvLock) {
            if (!ConnectivityEnabled || _server == null) { return; }
            RecvTimer.Stop();
            maybeEvent = FetchEvent();
        }
        try {
            if (maybeEvent != null) {
                LiquidEvent?.Invoke(this, (LiquidFFI.liquid_server_manager_event_type_t)maybeEvent);
            }
        } finally {
            lock (RecvLock) {
                if (ConnectivityEnabled && _server != null) { RecvTimer.Start(); }
            }
        }
    }

    /// Poll for the next pending event and trigger any changes; event is nonblocking.
    /// Don't use this if you're setting up a background thread, instead use the LiquidEvent event
    /// No two concurrent calls to ::TryRecv should be made, but concurrent calls to ::event_free/::new may be made
    private unsafe LiquidFFI.liquid_server_manager_event_type_t? FetchEvent() {
        LiquidFFI.liquid_server_manager_event_t* maybeEvent = null;
        var res = new Result(LiquidFFI.Methods.liquid_server_manager_try_recv_event(
            _server, &maybeEvent
        ));
        if (!res.IsOk && res.Code != LiquidFFI.liquid_result_code_t.LiquidResultEmptyChannel) {
            Logger.ErrorMessage($"try receive event failed: {res}");
            return null;
        } else if (res.Code == LiquidFFI.liquid_result_code_t.LiquidResultEmptyChannel) {
            // No event found
            return null;
        }

        switch (maybeEvent->event_type) {
            case LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_QrCodeGenerated:
                HandleQrCodeGenerated((LiquidFFI.liquid_server_manager_qrinfo_t*)maybeEvent->payload);
                break;
            case LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_VideoStarted:
                HandleVideoStarted((LiquidFFI.liquid_initial_state_t*)maybeEvent->payload);
                break;
            case LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_ClientDisconnected:
                HandleClientDisconnected();
                break;
            case LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_IncompatibleNetProtocol:
                Logger.ErrorMessage("Incompatible Net Protocol");
                break;
            case LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_PairRequest:
                HandlePairRequest(maybeEvent->payload);
                break;
            case LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_QualityUpdate:
                HandleQualityUpdate(maybeEvent);
                break;
            case LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_ServicesStarted:
                Logger.InfoMessage("Services started");
                HandleServicesStarted((sbyte*)maybeEvent->payload);
                break;
            case LiquidFFI.liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_ServicesStopped:
                Logger.InfoMessage("Services stopped");
                break;
        }

        var t = maybeEvent->event_type;
        LiquidFFI.Methods.liquid_server_manager_event_free(maybeEvent);
        return t;
    }

    /// Allow or deny a pending pair request, this clears PendingPairingName
    public unsafe void ApprovePairing(bool approve) {
        PendingPairingName = null;
        var result = new Result(LiquidFFI.Methods.liquid_server_manager_approve_pairing(_server, (byte)(approve ? 1 : 0)));
        if (!result.IsOk) {
            Logger.ErrorMessage("Failed to approve pairing");
        }
    }

    public unsafe void UpdateStargateSelection(Rect newSelection) {
        Logger.InfoMessage($"Updating stargate selection: {newSelection}");

        var rect = Converters.ToLiquid(newSelection);
        
        // Mind squid!!! this is definitely not threadsafe, but no events should be triggered here 
        // otherwise, which would be why you'd want to make this thread-safe
        var result = new Result(LiquidFFI.Methods.liquid_server_manager_set_selection(
            _server, &rect
        ));

        if (!result.IsOk) {
            Logger.ErrorMessage($"Failed to update Stargate: {result}");
        }
    }
    private unsafe void HandleQrCodeGenerated(LiquidFFI.liquid_server_manager_qrinfo_t* payload) {
        // Construct the pairing UUID
        sbyte* buf = null;
        var qrStringResult = new Result(LiquidFFI.Methods.liquid_server_manager_qrinfo_get_string(payload, &buf));
        if (qrStringResult.IsOk) {
            QrString = new string(buf);
            LiquidFFI.Methods.liquid_string_free(buf);
            Logger.InfoMessage("QR Payload received: " + QrString);
        } else {
            Logger.ErrorMessage($"Failed to get QR code: {qrStringResult}");
        }

        // Decode Codes (avoid repeated marshalling)
        byte* codes = null;
        UInt64 count = 0;
        var codeResult = new Result(LiquidFFI.Methods.liquid_server_manager_qrinfo_get_code(payload, &codes, (nuint*)&count));
        var list = new List<byte>();
        for (UInt64 i = 0; i < count; i++) {
            list.Add(codes[i]);
        }
        QrCode = list;
    }

    private unsafe void HandleServicesStarted(sbyte* remotePeerName) {
        PeerName = new string(remotePeerName);
    }

    private unsafe void HandleVideoStarted(LiquidFFI.liquid_initial_state_t* initial_state) {
        Logger.InfoMessage("Video service started");
        InitialState = Converters.ToUI(*initial_state);
    }

    private void HandleClientDisconnected() {
        Logger.InfoMessage("Client disconnected");
        InitialState = null;
    }

    private unsafe void HandlePairRequest(void* payload) {
        PendingPairingName = new string((sbyte*)payload);
        Logger.InfoMessage($"Client pairing name: {PendingPairingName}");
    }

    private unsafe void HandleQualityUpdate(LiquidFFI.liquid_server_manager_event_t* s_event) {
        LiquidFFI.liquid_network_quality_t* payload = null;
        var res = new Result(LiquidFFI.Methods.liquid_server_event_get_quality(s_event, &payload));

        if (res.IsOk) {
            this.CurrentQuality = new NetworkQuality {
                rtt = payload->rtt,
                last_rtt = payload->last_rtt,
                signal_rtt = payload->signal_rtt,
                throughput = payload->throughput,
                last_throughput = payload->last_throughput
            };
        } else {
            Logger.ErrorMessage($"Failed to access quality struct, invalid event? result: {res}");
        }
    }

    public unsafe void SendSystemReport() {
        LiquidFFI.Methods.liquid_server_manager_send_report(_server);
    }

    /// Test Rust Panic reporting, this should print to the event log if enabled
    public void CrashLiquid() {
        unsafe {
            try {
                var res = new Result(LiquidFFI.Methods.liquid_panic_test());
                throw new Exception("Liquid Rust Panic Test Failed");
            } catch (LiquidException l) {
                if (l.Result.Code == LiquidFFI.liquid_result_code_t.LiquidResultRustPanicError) {
                    throw new LiquidException("Liquid Rust Panic Test", l.Result);
                }
            }
        }
    }

    /// Test exception reporting, this should print to the event log if enabled
    public void CrashLiquidBridgeException() {
        throw new Exception("LiquidBridge exception test");
    }

    // Crash the client and test our server's resiliance
    public unsafe void CrashClient() {
        LiquidFFI.Methods.liquid_server_test_client_crash(_server);
    }

    private unsafe void SetupGlobalState() {
        LiquidFFI.liquid_runtime* global_state;
        var res = new Result(LiquidFFI.Methods.liquid_server_get_global_state(_server, &global_state));
        if (!res.IsOk) {
            throw new LiquidException("Failed to access global state", res);
        } else {
            this.globalState = new GlobalState(global_state);
        }
    }
}
}
