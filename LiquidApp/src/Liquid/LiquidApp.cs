/*
 * The program's core: a StargateApp that owns the engine. Start-up makes the Server first, so a
 * second instance wakes the first and ends, then reads the missing dependencies and the settings,
 * lets the base build the tray and starts boarding. Engine events arrive off the UI thread and
 * drive pairing, the tray's peer name, the session UI and the return to boarding. The abstract
 * members of StargateApp are answered through the Liquid classes and the native engine.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Windows.ApplicationModel;
using LiquidBridge;
using LiquidFFI;
using UI;
using UI.Interfaces;
using UI.Logic;
using UI.UpdatesChecker;

namespace Liquid
{
    /// <summary>
    /// Abstract base for the app: subclasses supply the theme and the fallback update source, and
    /// this class turns engine events and base-class requests into calls on the Server.
    /// </summary>
    public abstract class LiquidApp : StargateApp
    {
        /// <summary>
        /// App installer file used for updates when the package names none.
        /// </summary>
        protected abstract string FallbackUpdatesURL { get; }

        /// <summary>
        /// Set once in OnStartup and left null when another instance was already running, which is
        /// why OnExit reaches it only through null checks.
        /// </summary>
        protected Server Server { get; private set; }

        /// <summary>
        /// Same object as the base Settings, kept with its concrete type so OnExit can dispose it
        /// and the installer handler can call OnNewFeatureAvailable.
        /// </summary>
        private Settings LiquidSettings { get; set; }

        /// <summary>
        /// Backing field for Theme; it stays null until Theme is first read.
        /// </summary>
        private IUITheme theme;

        /// <summary>
        /// Built once, on first use, from GetTheme.
        /// </summary>
        public override IUITheme Theme => theme ??= GetTheme();

        protected abstract IUITheme GetTheme();

        private string VersionName => Version.ToString(3);

        private string BuildName => Version.Revision.ToString();

        /// <summary>
        /// The order matters: the Server must exist before Settings and before boarding, and the
        /// base must build the tray before SysTrayCtrl is set.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The app lives in the tray: closing its windows does not end it.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            try
            {
                // The constructor knocks on the local mutex port; if another instance answers, it
                // throws AppAlreadyRunningException after releasing whatever it had started. Other
                // failures propagate out of OnStartup.
                Server = new Server(BundleID, VersionName, BuildName);
            }
            catch (AppAlreadyRunningException)
            {
                // The running instance has been woken up and takes over.
                Shutdown();
                // Returning here leaves Server and Settings null, so no events are subscribed and
                // OnExit disposes nothing of theirs.
                return;
            }
            // WokenUp comes from the mutex reader task, not the UI thread.
            Server.WokenUp += OnWokenUp;
            // Subscribed before boarding can call Start, so no event polled after Start is raised
            // without this handler.
            Server.LiquidEvent += Server_LiquidEvent;

            // Read before Settings is built, because Settings takes the list.
            MissingDeps = GetMissingDeps();
            Settings = LiquidSettings = new Settings(BundleID, MissingDeps, Server);

            base.OnStartup(e);
            SysTrayCtrl.PrefsEnabled = true;
            // No peer until ServicesStarted reports one.
            SysTrayCtrl.PeerName = null;

            // Boarding leads to BoardingReachedDiscovery, which is what starts the Server.
            InitBoarding();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Base shutdown runs first; the native resources are released after it.
            base.OnExit(e);

            // Server.Dispose stops the polling timer, closes the mutex socket and frees the engine
            // under the poll lock.
            LiquidSettings?.Dispose();
            Server?.Dispose();
        }

        /// <summary>
        /// Raised by the Server's polling timer, off the UI thread.
        /// </summary>
        private void Server_LiquidEvent(object sender, liquid_server_manager_event_type_t e)
        {
            // By the time this runs, FetchEvent has already stored the payload (pair name, peer
            // name, initial state, quality) on the Server. Events not listed, such as
            // QrCodeGenerated or ServicesStopped, are ignored here.
            switch (e)
            {
                case liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_PairRequest:
                    // Invoke blocks the polling thread until the dialog closes; because
                    // OnRecvTimer stops its timer before raising and restarts it only afterwards,
                    // no further events are fetched while the user decides.
                    Dispatcher.Invoke(() => {
                        var dialog = new YesNoDialog($"{Server.PendingPairingName} wants to connect to this computer. Allow it?") {
                            Title = Theme.ProjectName
                        };
                        // Closing the dialog without choosing yields null, which denies the
                        // pairing; ApprovePairing also clears PendingPairingName.
                        Server.ApprovePairing(dialog.ShowDialog() ?? false);
                    });
                    break;
                case liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_ServicesStarted:
                    Dispatcher.Invoke(() => SysTrayCtrl.PeerName = Server.PeerName);
                    break;
                case liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_VideoStarted:
                    // Server.InitialState was set from the VideoStarted payload just before this
                    // event was raised.
                    InitStargate(Server.InitialState);
                    break;
                case liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_ClientDisconnected:
                    // The Server cleared InitialState while fetching this event; the tray loses
                    // the peer name.
                    Dispatcher.Invoke(() => SysTrayCtrl.PeerName = null);
                    // Avoids restarting boarding when it is already showing.
                    if (!IsBoarding)
                    {
                        InitBoarding();
                    }
                    break;
                case liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_QualityUpdate:
                    Dispatcher.Invoke(() => {
                        // CurrentQuality stays null until a quality update is read successfully;
                        // only rtt and throughput reach the vitals window, and only when it is
                        // open.
                        if (Server.CurrentQuality is NetworkQuality quality)
                        {
                            VitalsWindow?.UpdateQuality(quality.rtt, quality.throughput);
                        }
                    });
                    break;
                case liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_IncompatibleNetProtocol:
                    // Repeated protocol events do not stack alerts while one is shown.
                    if (!ShowingIncompatibleNetProtocol)
                    {
                        ShowNetProtocolAlert();
                    }
                    break;
            }
        }

        protected override unsafe List<UI.Monitor> GetMonitors()
        {
            var monitors = new List<UI.Monitor>();
            liquid_monitors_t all;
            // On failure an empty list is returned and nothing is freed, since the engine filled
            // nothing.
            var res = new Result(Methods.liquid_monitors_get_all(&all));
            if (!res.IsOk)
            {
                Logger.ErrorMessage($"Failed to get the monitors: {res}");
                return monitors;
            }

            // Each entry is copied into a managed Monitor before the native list is freed.
            for (nuint i = 0; i < all.len; i++)
            {
                liquid_monitor_t monitor = all.data[i];
                // The native corners become a WPF Rect; the index is narrowed to int.
                monitors.Add(new UI.Monitor((int)monitor.index, monitor.scale.ToUI(), new Rect(
                    new Point(monitor.upper_left_x, monitor.upper_left_y),
                    new Point(monitor.lower_right_x, monitor.lower_right_y))));
            }
            // After this call the native data pointer is no longer read.
            Methods.liquid_monitors_free(all);
            return monitors;
        }

        protected override string GetConnectedNetwork() => Networks.GetConnected();

        protected override IStargateCalcs GetStargateCalculator(Size referenceSize) => new StargateCalc(referenceSize);

        protected override void OnSelectionUpdated(object sender, Rect selection)
        {
            // The selection arrives in WPF units and is converted to physical pixels against the
            // stargate window before reaching the engine.
            Server.UpdateStargateSelection(PhysicalResSelection(selection, StargateCtrl.StarGateWindow));
        }

        /// <summary>
        /// Moves the stream to the monitor, keeping the selection, and takes back the selection as
        /// the engine fits it to that monitor.
        /// </summary>
        protected override unsafe void OnMonitorUpdated(object sender, UI.Monitor monitor)
        {
            Window window = StargateCtrl.StarGateWindow;
            // The current selection is converted to physical pixels so the engine can keep it on
            // the new monitor.
            liquid_rect_t selection = PhysicalResSelection(State.Selection, window).ToLiquid();
            liquid_rect_t fitted;
            var res = new Result(Methods.liquid_server_manager_set_display(Server._server, (nuint)monitor.Index, &selection, &fitted));
            if (!res.IsOk)
            {
                Logger.ErrorMessage($"Failed to set display {monitor.Index}: {res}");
                // On failure the display and State.Selection stay as they were.
                return;
            }
            // The engine's fitted rectangle is converted back to WPF units and replaces the
            // selection.
            State.Selection = fitted.ToUI().ToWPFUnits(window);
        }

        protected override void SendSystemReport() => Server.SendSystemReport();

        /// <summary>
        /// Task.Run keeps the profiling off the UI thread; the report below runs the same way.
        /// </summary>
        protected override Task<int?> RetinaPerformance() => Task.Run(RetinaProfiler.FPSPerformance);

        protected override Task<string> PerformanceReport() => Task.Run(GeneratePerformanceReport);

        /// <summary>
        /// Returns the report's path, or null when it could not be written.
        /// </summary>
        private unsafe string GeneratePerformanceReport()
        {
            liquid_appinfo_t* appInfo;
            // A separate appinfo is built just for the report and freed right after it.
            var res = new Result(Methods.liquid_appinfo_new(&appInfo, Utils.ToCString(BundleID.ToString()),
                Utils.ToCString(VersionName), Utils.ToCString(BuildName)));
            if (!res.IsOk)
            {
                Logger.ErrorMessage($"Failed to create appinfo for the performance report: {res}");
                return null;
            }

            sbyte* path;
            // Reading GlobalState creates it on first use and throws LiquidException if the engine
            // cannot supply it, which faults the returned task.
            var report = new Result(Methods.liquid_generate_perf_report(appInfo, Server.GlobalState._backend, &path));
            // Freed before the result is checked, so it is released on both paths.
            Methods.liquid_appinfo_free(appInfo);
            if (!report.IsOk)
            {
                Logger.ErrorMessage($"Failed to generate the performance report: {report}");
                return null;
            }

            // The path is copied into a managed string before the engine's buffer is freed.
            string reportPath = new string(path);
            Methods.liquid_string_free(path);
            return reportPath;
        }

        /// <summary>
        /// Packaged installs only: asks the package for an update, and installs it through the app
        /// installer when the user wants it.
        /// </summary>
        public override Task CheckForUpdates()
        {
            // Unpackaged installs have no package to query, so nothing is shown.
            if (!UI.Interfaces.AppInstance.IsPackaged)
            {
                return Task.CompletedTask;
            }

            var dialog = new UpdatesCheckerDialog(Theme, BundleID) { Title = Theme.ProjectName };
            // The check starts only once the dialog signals Ready, and each outcome is reported
            // into that dialog.
            dialog.Ready += async (object sender, EventArgs e) => {
                try
                {
                    PackageUpdateAvailabilityResult result = await Package.Current.CheckUpdateAvailabilityAsync();
                    // Available and Required both offer the update; Error shows the package's
                    // extended error; any other state counts as up to date.
                    switch (result.Availability)
                    {
                        case PackageUpdateAvailability.Available:
                        case PackageUpdateAvailability.Required:
                            dialog.ShowAvailable();
                            break;
                        case PackageUpdateAvailability.Error:
                            dialog.ShowFailure(result.ExtendedError);
                            break;
                        default:
                            dialog.ShowUpToDate();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Logger.ErrorMessage($"Failed to check for updates: {ex}");
                    dialog.ShowFailure(ex);
                }
            };

            // True only when the user accepts the offered update.
            if (dialog.ShowDialog() ?? false)
            {
                // The package's app installer address wins; without installer info the chained
                // nulls fall back to FallbackUpdatesURL.
                string source = Package.Current.GetAppInstallerInfo()?.Uri?.AbsoluteUri ?? FallbackUpdatesURL;
                // Explorer opens the ms-appinstaller protocol link with that source, handing the
                // update to the app installer.
                Process.Start("explorer.exe", $"ms-appinstaller:?source={source}");
            }
            return Task.CompletedTask;
        }

        public override Task CheckForMissingDeps()
        {
            // Refreshes the shared list, so later readers of MissingDeps see this result.
            MissingDeps = GetMissingDeps();

            // With two missing dependencies the message is the header followed by each on its own
            // line.
            string message = MissingDeps.Count == 0
                ? "No missing dependencies were found."
                : "Missing dependencies:\n" + string.Join("\n", MissingDeps);
            new AlertDialog(message) { Title = Theme.ProjectName }.ShowDialog();
            return Task.CompletedTask;
        }

        private static unsafe List<Dependency> GetMissingDeps()
        {
            var deps = new List<Dependency>();
            liquid_dependencies_t missing;
            // On failure an empty list is returned, which callers cannot tell apart from nothing
            // missing.
            var res = new Result(Methods.liquid_get_missing_deps(&missing));
            if (!res.IsOk)
            {
                Logger.ErrorMessage($"Failed to check for missing dependencies: {res}");
                return deps;
            }

            for (nuint i = 0; i < missing.len; i++)
            {
                liquid_dependency_t dep = missing.data[i];
                // Strings are copied out before the native list is freed; the operation code is
                // cast straight to Operation.
                deps.Add(new Dependency {
                    Description = new string(dep.description),
                    UseCase = new string(dep.use_case),
                    Operation = (Operation)dep.operation
                });
            }
            Methods.liquid_dependencies_free(missing);
            return deps;
        }

        public override void BoardingReachedDiscovery(object sender, EventArgs e)
        {
            // Start creates a new poll timer on each call, so it runs only once; later boarding
            // rounds after a disconnect find the Server running.
            if (!Server.IsRunning)
            {
                Server.Start();
            }
        }

        /// <summary>
        /// Runs the installer helper and reports its outcome to the dependency page once it has
        /// finished, failed or been cancelled.
        /// </summary>
        public override async void DependencyInstallationRequested(object sender, EventArgs e)
        {
            var installer = new DepInstallController();
            var errors = new List<string>();
            bool needsReboot = false;
            // Set by any terminal event so the catch below does not report a second outcome.
            bool reported = false;
            installer.InstallerEvent += (object _, DepInstallerEvent ev) => {
                switch (ev.EventType)
                {
                    case DepInstallerEventType.FinishedPkgInstall:
                        // Each installed package may enable a feature, so settings are told per
                        // package.
                        LiquidSettings.OnNewFeatureAvailable(ev.Message);
                        break;
                    case DepInstallerEventType.FailedPkgInstall:
                        errors.Add(ev.Message);
                        break;
                    case DepInstallerEventType.FinishedNeedsReboot:
                        needsReboot = true;
                        break;
                    // Finished reports failure if any package failed, passing the collected
                    // messages, otherwise success; in both cases the reboot flag gathered earlier
                    // goes along.
                    case DepInstallerEventType.Finished:
                        reported = true;
                        if (errors.Count > 0)
                        {
                            InstallationFailed(errors, needsReboot);
                        }
                        else
                        {
                            InstallationSucceeded(needsReboot);
                        }
                        break;
                    case DepInstallerEventType.UserCancelled:
                        reported = true;
                        InstallationSkipped();
                        break;
                    case DepInstallerEventType.FailedToConnectToHelper:
                        reported = true;
                        InstallationFailed(new List<string> { ev.Message }, needsReboot);
                        break;
                }
            };

            try
            {
                // If Start throws after a terminal event was already reported, the error is only
                // logged.
                await installer.Start();
            }
            catch (Exception ex)
            {
                Logger.ErrorMessage($"Dependency installation failed: {ex}");
                if (!reported)
                {
                    InstallationFailed(new List<string> { ex.Message }, needsReboot);
                }
            }
        }

        /// <summary>
        /// Test hooks that deliberately fail inside the engine or the client.
        /// </summary>
        public override void CrashLiquid() => Server.CrashLiquid();

        public override void CrashLiquidBridgeException() => Server.CrashLiquidBridgeException();

        public override void CrashClient() => Server.CrashClient();
    }
}
