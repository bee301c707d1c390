/*
 * Abstract WPF application base that runs in two phases: boarding, a paged setup flow run by
 * BoardingController, and a main phase that shows either StarGateController's UI or a LunaWindow,
 * depending on AllowsStargateUI. InitBoarding starts a network-name poll timer and builds the page
 * list from Settings; InitStargate stops that timer, builds a fresh State and tears down the
 * boarding objects. Requests from the tray, pages and windows all arrive at User_WantsInteraction,
 * which opens single-instance helper windows whose properties are cleared in their Closed
 * handlers. Subclasses supply monitors, network names, calculators, diagnostics and update checks
 * through the abstract members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI;
using UI.Boarding;
using UI.Boarding.DepsInstallation;
using static UI.Controls.AppMenu;
using UI.Interfaces;
using UI.Luna;
using UI.ReportGenerator;
using UI.RetinaProfiler;

namespace UI.Logic {
    public abstract class StargateApp : Application {
        /// <summary>
        /// Poll period for NetworkTimer in milliseconds, the unit System.Timers.Timer expects.
        /// </summary>
        private double CheckNetworkInterval { get; } = 3000.0;

        public abstract BundleID BundleID { get; }

        public Version Version { get; }

        /// <summary>
        /// Frames per second a retina test must reach to count as supported; both the test window
        /// and the boarding test compare with &gt;=, so exactly 50 passes.
        /// </summary>
        public static int RetinaMinFPSSupported { get; } = 50;

        protected ISettings Settings { get; set; }

        public virtual ILuna Luna { get; }

        private Timer NetworkTimer { get; set; }

        protected BoardingController BoardingCtrl { get; set; }

        /// <summary>
        /// Becomes true in the first InitBoarding, after DefaultBoardingPages has run, so only the
        /// first boarding can offer the dependency page.
        /// </summary>
        private bool HasShownBoarding { get; set; }

        protected ManualWiFiPage ManualWiFiPage { get; set; }

        protected DiscoveryPage DiscoveryPage { get; set; }

        protected DepsInstallationPage DepsInstallationPage { get; set; }

        /// <summary>
        /// Only set when UseLunaStyleBoarding; kept so the Luna handlers can toggle ReplugMode and
        /// InitStargate can unsubscribe it from Luna.
        /// </summary>
        protected PlugPage LunaBoardingPlugPage { get; private set; }

        protected State State { get; set; }

        public StarGateController StargateCtrl { get; protected set; }

        protected LunaWindow LunaWindow { get; private set; }

        protected SysTrayController SysTrayCtrl { get; set; }

        protected AboutWindow AboutWindow { get; private set; }

        protected FeedbackWindow FeedbackWindow { get; private set; }

        protected PrefsWindow PrefsWindow { get; private set; }

        protected VitalsWindow VitalsWindow { get; private set; }

        protected Window RetinaTestWindow { get; private set; }

        protected Window PerfReportWindow { get; private set; }

        protected bool IsBoarding { get; set; }

        /// <summary>
        /// DefaultBoardingPages reads Count on this during the first boarding, so it must be
        /// non-null before the first InitBoarding.
        /// </summary>
        protected List<Dependency> MissingDeps { get; set; }

        protected bool ShowingStargate { get; set; }

        protected bool ShowingIncompatibleNetProtocol { get; set; }

        public abstract IUITheme Theme { get; }

        public abstract bool UseLunaStyleBoarding { get; }

        public abstract bool AllowsStargateUI { get; }

        protected StargateApp() {
            // The version is taken from the entry assembly, the launched executable, not from this
            // library; InitUI then runs before the derived constructor body, so it cannot rely on
            // anything that body sets.
            this.Version = Assembly.GetEntryAssembly().GetName().Version;
            InitUI();
        }

        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);

            // InitBoarding and InitStargate write tray flags on this controller, so they depend on
            // OnStartup having run first.
            this.SysTrayCtrl = new SysTrayController(this);
        }

        protected override void OnExit(ExitEventArgs e) {
            base.OnExit(e);

            this.SysTrayCtrl?.Dispose();
        }

        protected override void OnDeactivated(EventArgs e) {
            base.OnDeactivated(e);

            // Losing app focus schedules hiding of the stargate UI, and OnActivated cancels that
            // when focus returns.
            StargateCtrl?.ScheduleUIDismissal();
        }

        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);

            StargateCtrl?.CancelUIDismissal();
        }

        protected void OnWokenUp(object sender, EventArgs e) {
            Activate();
        }

        public void Activate() {
            // Marshalled to the UI thread so background events such as wake-up can call it;
            // boarding takes priority, then the stargate UI, and LunaWindow is used only when
            // stargate UI is not allowed.
            Dispatcher.Invoke(() => {
                if(IsBoarding) {
                    BoardingCtrl.UI.Activate();
                } else if(AllowsStargateUI) {
                    StargateCtrl.Show();
                } else {
                    LunaWindow.Activate();
                }
            });
        }

        protected void InitBoarding() {
            // Elapsed fires on a thread-pool thread every interval; its handler switches to the
            // dispatcher before touching pages.
            this.NetworkTimer = new Timer(this.CheckNetworkInterval) { Enabled = true, AutoReset = true };
            this.NetworkTimer.Elapsed += NetworkTimer_Elapsed;
            this.NetworkTimer.Start();

            Dispatcher.Invoke(() => {
                this.ManualWiFiPage = new ManualWiFiPage(this.Theme, Settings);

                // DefaultBoardingPages also assigns DiscoveryPage, LunaBoardingPlugPage and
                // DepsInstallationPage, which later handlers and the timer read.
                this.BoardingCtrl = new BoardingController(Theme, DefaultBoardingPages(), this.ManualWiFiPage);
                this.BoardingCtrl.HasReachedDiscovery += BoardingReachedDiscovery;
                this.BoardingCtrl.UI.WantsInteraction += User_WantsInteraction;
                this.BoardingCtrl.PageChanged += BoardingCtrl_PageChanged;

                // Re-entering boarding from the main phase closes its windows and clears their
                // references, so Activate and the tray route to boarding.
                if(ShowingStargate) {
                    this.StargateCtrl?.Close();
                    this.LunaWindow?.Close();

                    ShowingStargate = false;
                    this.SysTrayCtrl.StargateEnabled = false;
                    this.StargateCtrl = null;
                    this.LunaWindow = null;
                }

                IsBoarding = true;
                // Must come after DefaultBoardingPages above, which checks this flag to decide
                // whether to add the dependency page.
                HasShownBoarding = true;
                this.BoardingCtrl.Start();

                // In Luna-style flows, plug and replug events rewind boarding to the plug page;
                // InitStargate removes exactly these handlers.
                if(!AllowsStargateUI) {
                    Luna.Plugged += Luna_Plugged;
                    Luna.ShouldReplugChanged += Luna_ShouldReplug;
                }
            });
        }

        protected void InitStargate(InitialState initialState) {
            // Network polling only feeds the discovery page during boarding, so it stops here.
            if(this.NetworkTimer != null) {
                this.NetworkTimer.Stop();
                this.NetworkTimer.Close();
                this.NetworkTimer = null;
            }

            Dispatcher.Invoke(() => {
                State = new State(initialState.ClientInfo.DisplaySize);

                if(AllowsStargateUI) {
                    List<Monitor> monitors = GetMonitors();
                    // MonitorIdx must be a valid index into GetMonitors(); the others keep their
                    // order, so three monitors and index 1 give selected monitor 1 and others [0,
                    // 2].
                    Monitor selectedMonitor = monitors[initialState.MonitorIdx];
                    List<Monitor> otherMonitors = monitors.Where((_, idx) => idx != initialState.MonitorIdx).ToList();

                    this.StargateCtrl = new StarGateController(
                        state: this.State,
                        stargateCalcs: GetStargateCalculator(initialState.ClientInfo.DisplaySize),
                        settings: Settings,
                        theme: Theme,
                        selectedMonitor: selectedMonitor,
                        restOfMonitors: otherMonitors
                    );

                    this.StargateCtrl.StarGateWindow.WantsInteraction += User_WantsInteraction;

                    // Init comes after the controller is built because the starting selection is
                    // converted relative to its stargate window.
                    this.State.Init(
                        initialSelection: initialState.Selection.ToWPFUnits(
                            refWindow: this.StargateCtrl.StarGateWindow
                        )
                    );
                } else {
                    ShowLunaWindow();
                }

                // From here on, selection and monitor changes reach the subclass handlers in both
                // UI modes.
                this.State.SelectionUpdated += OnSelectionUpdated;
                this.State.MonitorUpdated += OnMonitorUpdated;
                this.SysTrayCtrl.StargateEnabled = true;

                // Boarding teardown runs only when arriving from boarding, undoing InitBoarding's
                // subscriptions and setting Settings.Boarded so the next boarding uses the boarded
                // page list.
                if(IsBoarding) {
                    if(!AllowsStargateUI) {
                        Luna.Plugged -= Luna_Plugged;
                        Luna.ShouldReplugChanged -= Luna_ShouldReplug;

                        this.LunaBoardingPlugPage.UnsubscribeFromLuna();
                        this.LunaBoardingPlugPage = null;
                    }

                    this.BoardingCtrl.Stop();
                    this.SysTrayCtrl.ManualWiFiEnabled = false;

                    IsBoarding = false;
                    Settings.Boarded = true;

                    this.DiscoveryPage = null;
                    this.ManualWiFiPage = null;
                    this.BoardingCtrl = null;
                }
            });

            // Set after Invoke returns; Invoke is synchronous, so the dispatcher work above is
            // done by then.
            ShowingStargate = true;
        }

        /// <summary>
        /// A completed plug ends replug mode; an unplug outside replug mode rewinds to the plug
        /// page, while one during replug mode leaves the page where it is.
        /// </summary>
        private void Luna_Plugged(object sender, bool plugged) {
            if(plugged) {
                this.LunaBoardingPlugPage.ReplugMode = false;
            } else {
                if(!this.LunaBoardingPlugPage.ReplugMode) {
                    GoBackToPlugPage();
                }
            }
        }

        /// <summary>
        /// Only true acts: replug mode is set before the rewind, so the unplug that follows does
        /// not trigger a second rewind in Luna_Plugged.
        /// </summary>
        private void Luna_ShouldReplug(object sender, bool shouldReplug) {
            if(shouldReplug) {
                this.LunaBoardingPlugPage.ReplugMode = true;
                GoBackToPlugPage();
            }
        }

        /// <summary>
        /// Reset target is the plug page's index: 0 when already boarded, 1 after the small setup
        /// page on first run. A dependency page inserted there is passed over once it is done.
        /// </summary>
        private void GoBackToPlugPage() {
            // Reset changes boarding UI, so it runs on the dispatcher thread whichever thread
            // raised the Luna event.
            Dispatcher.Invoke(() => {
                this.BoardingCtrl.Reset(Settings.Boarded ? 0 : 1);
            });
        }

        private void BoardingCtrl_PageChanged(object sender, EventArgs e) {
            // The manual Wi-Fi tray entry is hidden while the plug page is showing and enabled on
            // any other page.
            this.SysTrayCtrl.ManualWiFiEnabled = !(BoardingCtrl?.CurrentPage is PlugPage);
        }

        /// <summary>
        /// async void because it is an event handler; the update and dependency cases return
        /// control to the caller at their first await, and unlisted values do nothing.
        /// </summary>
        public async void User_WantsInteraction(object sender, DesiredInteraction e) {
            switch(e) {
                case DesiredInteraction.ShowAbout: {
                    ShowAboutWindow();
                    break;
                }
                case DesiredInteraction.ShowPreferences: {
                    ShowPrefsWindow();
                    break;
                }
                case DesiredInteraction.ShowSoftwareUpdate: {
                    await CheckForUpdates();
                    break;
                }
                case DesiredInteraction.ShowManualWiFiConnect: {
                    // Valid only while boarding; InitStargate hides the tray item when it drops
                    // BoardingCtrl.
                    BoardingCtrl.MoveToManualWiFi(this, EventArgs.Empty);
                    break;
                }
                case DesiredInteraction.ShowVitals: {
                    ShowVitalsWindow();
                    break;
                }
                case DesiredInteraction.ShowLogFiles: {
                    RevealLogFiles();
                    break;
                }
                case DesiredInteraction.ShowMissingFramework: {
                    await CheckForMissingDeps();
                    break;
                }
                case DesiredInteraction.ShowRetinaTest: {
                    ShowRetinaTestWindow();
                    break;
                }
                case DesiredInteraction.ShowSystemReport: {
                    ShowPerfReportWindow();
                    break;
                }
                case DesiredInteraction.ShowFeedback: {
                    ShowFeedbackWindow();
                    break;
                }
            }
        }

        /// <summary>
        /// The flag stays true only while the alert is open, because ShowDialog blocks inside the
        /// synchronous Invoke until the user closes it.
        /// </summary>
        protected void ShowNetProtocolAlert() {
            ShowingIncompatibleNetProtocol = true;

            Dispatcher.Invoke(() => {
                NetProtocolAlert alert = new NetProtocolAlert(this.Theme);
                alert.ShowDialog();
            });

            ShowingIncompatibleNetProtocol = false;
        }

        public void ShowAboutWindow() {
            // A window is built only when none is open, since Closed clears the property; an open
            // one is restored if minimized, otherwise brought to the front.
            if(this.AboutWindow == null) {
                this.AboutWindow = new AboutWindow(this.Theme);
                this.AboutWindow.Closed += AboutWindow_Closed;
                this.AboutWindow.Show();
            } else {
                if(this.AboutWindow.WindowState == WindowState.Minimized) {
                    this.AboutWindow.WindowState = WindowState.Normal;
                } else {
                    this.AboutWindow.Activate();
                }
            }
        }

        private void AboutWindow_Closed(object sender, EventArgs e) {
            this.AboutWindow = null;
        }

        public void ShowFeedbackWindow() {
            // Same single-instance pattern as the About window, but without the minimized-state
            // check.
            if(this.FeedbackWindow == null) {
                this.FeedbackWindow = new FeedbackWindow(this.Theme);
                this.FeedbackWindow.Closed += FeedbackWindow_Closed;
                this.FeedbackWindow.Show();
            } else {
                this.FeedbackWindow.Activate();
            }
        }

        public void FeedbackWindow_Closed(object sender, EventArgs e) {
            this.FeedbackWindow = null;
        }

        public void ShowPrefsWindow() {
            if(this.PrefsWindow == null) {
                this.PrefsWindow = new PrefsWindow(Settings, this.Theme);
                this.PrefsWindow.Closed += PrefsWindow_Closed;
                this.PrefsWindow.Show();
            } else {
                this.PrefsWindow.Activate();
            }
        }

        private void PrefsWindow_Closed(object sender, EventArgs e) {
            this.PrefsWindow = null;
        }

        public void ShowVitalsWindow() {
            // Same restore-or-activate pattern as the About window.
            if(this.VitalsWindow == null) {
                this.VitalsWindow = new VitalsWindow(this.Theme);
                this.VitalsWindow.Closed += VitalsWindow_Closed;
                this.VitalsWindow.Show();
            } else {
                if(this.VitalsWindow.WindowState == WindowState.Minimized) {
                    this.VitalsWindow.WindowState = WindowState.Normal;
                } else {
                    this.VitalsWindow.Activate();
                }
            }
        }

        private void VitalsWindow_Closed(object sender, EventArgs e) {
            this.VitalsWindow = null;
        }

        public void ShowLunaWindow() {
            if(this.LunaWindow == null) {
                // The window's own interaction requests are wired to User_WantsInteraction, so its
                // menu actions reach the same dispatcher as the tray.
                this.LunaWindow = new LunaWindow(Settings, Theme, Luna);
                this.LunaWindow.Closed += LunaWindow_Closed;
                this.LunaWindow.WantsInteraction += User_WantsInteraction;
                this.LunaWindow.Show();
            } else {
                this.LunaWindow.Activate();
            }
        }

        private void LunaWindow_Closed(object sender, EventArgs e) {
            this.LunaWindow = null;
        }

        /// <summary>
        /// Fixed-size, topmost, centred host for a spinner page whose Content is later swapped for
        /// a result page.
        /// </summary>
        private static Window BuildProgressWindow(string title, Page content, double width = 400.0, double height = 300.0) {
            return new Window {
                Title = title,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true,
                ResizeMode = ResizeMode.NoResize,
                Width = width,
                Height = height,
                Content = content
            };
        }

        public void ShowRetinaTestWindow() {
            if(this.RetinaTestWindow == null) {
                SpinnerPage spinner = new SpinnerPage("Testing Retina performance...");
                this.RetinaTestWindow = BuildProgressWindow(title: "Retina performance test", content: spinner);
                this.RetinaTestWindow.Closed += RetinaTestWindow_Closed;

                // The test starts only once the spinner has loaded, after the dialog appears; the
                // null check skips the update if the window closed meanwhile. A null result shows
                // the failure page, otherwise 48 fps is shown as unsupported and 50 as supported.
                spinner.Loaded += async (object sender, RoutedEventArgs args) => {
                    int? result = await RetinaPerformance();

                    if(this.RetinaTestWindow != null) {
                        this.RetinaTestWindow.Content = result switch {
                            null => new FailurePage(this.Theme, this.BundleID, "retina test"),
                            _ => new UI.RetinaProfiler.ResultsPage(result.Value, result.Value >= RetinaMinFPSSupported),
                        };
                    }
                };
                // ShowDialog is modal and returns only when the window closes, and by then the
                // Closed handler has cleared the property.
                this.RetinaTestWindow.ShowDialog();
            } else {
                this.RetinaTestWindow.Activate();
            }
        }

        private void RetinaTestWindow_Closed(object sender, EventArgs e) {
            this.RetinaTestWindow = null;
        }

        public void ShowPerfReportWindow() {
            if(this.PerfReportWindow == null) {
                SpinnerPage spinner = new SpinnerPage("Generating performance report...");
                this.PerfReportWindow = BuildProgressWindow(title: "Performance report generator", content: spinner);
                // This Closed handler is an inline lambda, unlike the retina window's, but it also
                // clears the property so the next call builds a new window.
                this.PerfReportWindow.Closed += (object sender, EventArgs e) => {
                    this.PerfReportWindow = null;
                };

                spinner.Loaded += async (object sender, RoutedEventArgs args) => {
                    // A null report selects the failure page; any other string is passed to the
                    // results page.
                    string result = await PerformanceReport();

                    if(this.PerfReportWindow != null) {
                        this.PerfReportWindow.Content = result switch {
                            null => new FailurePage(this.Theme, this.BundleID, "performance report"),
                            _ => new UI.ReportGenerator.ResultsPage(this.Theme, this.BundleID, result),
                        };
                    }
                };
                this.PerfReportWindow.ShowDialog();
            } else {
                this.PerfReportWindow.Activate();
            }
        }

        public void RevealLogFiles() {
            // Opens Explorer at the app's local data folder, which this method treats as the log
            // location.
            string localAppData = Storage.LocalAppDataFolder(BundleID);
            Process.Start("explorer.exe", localAppData);
        }

        /// <summary>
        /// Boarded: plug page (Luna only), discovery, connect. First run with Luna: small setup,
        /// plug, get app, connect. First run without Luna: quote, setup, retina test, get app,
        /// connect.
        /// </summary>
        protected List<BoardingPage> DefaultBoardingPages() {
            List<BoardingPage> boardingPages = new List<BoardingPage>();

            if(Settings.Boarded) {
                this.DiscoveryPage = new DiscoveryPage(Theme, Settings);

                if(UseLunaStyleBoarding) {
                    this.LunaBoardingPlugPage = new PlugPage(Theme, Luna);
                    boardingPages = new List<BoardingPage> { this.LunaBoardingPlugPage };
                }

                boardingPages.AddRange(new BoardingPage[] {
                        this.DiscoveryPage,
                        new ConnectPage(Theme),
                    }
                );
            } else {
                if(UseLunaStyleBoarding) {
                    this.LunaBoardingPlugPage = new PlugPage(Theme, Luna);
                    boardingPages = new List<BoardingPage> {
                        new SmallSetupPage(Theme),
                        this.LunaBoardingPlugPage,
                    };
                } else {
                    RetinaTestPage retinaTestPage = new RetinaTestPage(Theme, this.BundleID);
                    // The retina test starts when its page loads and writes the outcome to
                    // Settings.
                    retinaTestPage.Loaded += async (object sender, EventArgs args) => {
                        await TestAndSetRetinaSupport(retinaTestPage);
                    };
                    boardingPages = new List<BoardingPage> {
                        new QuotePage(Theme),
                        new SetupPage(Theme),
                        retinaTestPage,
                    };
                }

                boardingPages.AddRange(new BoardingPage[] {
                    new GetAppPage(Theme),
                    new ConnectPage(Theme),
                }
                );
            }

            if(!HasShownBoarding) {
                if(MissingDeps.Count > 0) {
                    // Boarded users get the page only when CheckDepsEveryLaunch is set; first-run
                    // users always do when something is missing.
                    if(!Settings.Boarded || Settings.CheckDepsEveryLaunch) {
                        this.DepsInstallationPage = new DepsInstallationPage(Theme, BundleID, Settings, MissingDeps);
                        this.DepsInstallationPage.InstallationRequested += DependencyInstallationRequested;
                        // The index puts the page first when boarded, after the small setup page
                        // for Luna first runs, and after quote and setup otherwise, e.g. quote,
                        // setup, deps, retina test, get app, connect.
                        boardingPages.Insert(Settings.Boarded ? 0 : UseLunaStyleBoarding ? 1 : 2, this.DepsInstallationPage);
                    }
                }
            }

            return boardingPages;
        }

        /// <summary>
        /// Any failure or result under the threshold stores RetinaModeEnabled false: 60 stores true
        /// and shows the result, null shows the failure view.
        /// </summary>
        private async Task TestAndSetRetinaSupport(RetinaTestPage page) {
            int? result = await RetinaPerformance();

            bool supported = false;
            if(result.HasValue) {
                int val = result.Value;
                supported = val >= RetinaMinFPSSupported;

                page.ShowResult(val, supported);
            } else {
                page.ShowFailure();
            }

            Settings.RetinaModeEnabled = supported;
        }

        /// <summary>
        /// This and the next two methods pass install outcomes from the subclass to the dependency
        /// page, and do nothing when no such page was created.
        /// </summary>
        protected void InstallationSucceeded(bool needsReboot) {
            if(DepsInstallationPage != null) {
                DepsInstallationPage.OnInstallationSucceeded(needsReboot);
            }
        }

        protected void InstallationFailed(List<string> errors, bool needsReboot) {
            if(DepsInstallationPage != null) {
                DepsInstallationPage.OnInstallationFailed(errors, needsReboot);
            }
        }

        protected void InstallationSkipped() {
            if(DepsInstallationPage != null) {
                DepsInstallationPage.OnInstallationSkipped();
            }
        }

        /// <summary>
        /// Runs on a timer thread; a TaskCanceledException from Invoke, as when the dispatcher
        /// shuts down, is ignored. DiscoveryPage exists only in the boarded page list, so the
        /// update is skipped otherwise.
        /// </summary>
        private void NetworkTimer_Elapsed(object sender, ElapsedEventArgs e) {
            try {
                Dispatcher.Invoke(() => {
                    this.DiscoveryPage?.UpdateNetworkName(GetConnectedNetwork());
                });
            } catch(TaskCanceledException) {
            }
        }

        public virtual void CrashGUI() {
            throw new Exception("GUI Crash Test");
        }

        /// <summary>
        /// Converts a rect in WPF units to device pixels with the visual's DPI transform: at 150%
        /// scaling, (100, 50, 200, 100) becomes (150, 75, 300, 150). The visual must be attached to
        /// a presentation source.
        /// </summary>
        public static Rect PhysicalResSelection(Rect selection, Visual visualRef) {
            return TransformedRect(selection, PresentationSource.FromVisual(visualRef).CompositionTarget.TransformToDevice);
        }

        private static Rect TransformedRect(Rect rect, Matrix transformMatrix) {
            Point rectOrigin = transformMatrix.Transform(rect.TopLeft);
            // The size is transformed as a vector, so any translation in the matrix moves only the
            // origin, never the width and height.
            Vector transformedSize = transformMatrix.Transform((Vector)rect.Size);

            return new Rect(rectOrigin.X, rectOrigin.Y, transformedSize.X, transformedSize.Y);
        }

        protected abstract void InitUI();

        protected abstract List<Monitor> GetMonitors();

        protected abstract string GetConnectedNetwork();

        protected abstract IStargateCalcs GetStargateCalculator(Size referenceSize);

        protected abstract void OnSelectionUpdated(object sender, Rect selection);

        protected abstract void OnMonitorUpdated(object sender, Monitor monitor);

        protected abstract void SendSystemReport();

        /// <summary>
        /// Null stands for a failed test; both callers show a failure view and store no support.
        /// </summary>
        protected abstract Task<int?> RetinaPerformance();

        /// <summary>
        /// Null stands for a failed report; the report window then shows its failure page.
        /// </summary>
        protected abstract Task<string> PerformanceReport();

        public abstract Task CheckForUpdates();

        public abstract Task CheckForMissingDeps();

        public abstract void BoardingReachedDiscovery(object sender, EventArgs e);

        public abstract void DependencyInstallationRequested(object sender, EventArgs e);

        public abstract void CrashLiquid();

        public abstract void CrashLiquidBridgeException();

        public abstract void CrashClient();
    }
}
