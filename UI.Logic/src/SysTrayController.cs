/*
 * Puts the application's icon in the Windows notification area and builds its right-click menu
 * once, in the constructor. Most menu items do no work themselves: their click handlers pass a
 * DesiredInteraction value to the StargateApp held in AppRef, which decides what to show. After
 * construction, callers change the menu only through the PrefsEnabled, ManualWiFiEnabled and
 * StargateEnabled setters, which show or hide items and the separators around them, and through
 * PeerName, which rewrites the status line. Dispose releases the NotifyIcon, which takes the icon
 * out of the tray.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;

using UI.Controls;
using UI.Interfaces;

namespace UI.Logic
{
#region SysTrayController
	/// <summary>
	/// Manages life-cycle of the Armadillo's icon in the Windows System Tray.
	/// </summary>
	public class SysTrayController : IDisposable
	{
	#region private implementation
		private StargateApp  AppRef      { get; set; }
		private NotifyIcon   SysTrayIcon { get; set; }
		/// <summary>
		/// Disabled status line, so it reads as a label rather than a command; only PeerName
		/// changes its text.
		/// </summary>
		private ToolStripMenuItem ConnStateItem	  { get; set; }
		private ToolStripMenuItem ShowStarGateItem  { get; set; }
		private ToolStripMenuItem ShowPrefsItem  { get; set; }
		/// <summary>
		/// The init-only separators are assigned once in the constructor, and the setters below
		/// only change their visibility.
		/// </summary>
		private ToolStripSeparator StargateGroupSeparator { get; init; }
		private ToolStripSeparator PrefsGroupSeparator { get; init; }
		private ToolStripMenuItem ManualWiFiItem { get; init; }
		private ToolStripMenuItem VitalsItem	   { get; set; }
		private ToolStripSeparator VitalsGroupSeparator { get; init; }
	#endregion private implementation

	#region API
		public string PeerName {
			// Write-only; a null peer shows as "Disconnected", so passing null restores the text
			// the constructor starts with.
			set => ConnStateItem.Text = $" Connection: {value ?? "Disconnected"}";
		}

		bool prefsEnabled = false;
		public bool PrefsEnabled {
			get => prefsEnabled;
			set {
				// Only a real change touches the menu. The separator stays visible in a packaged
				// install even with preferences hidden, because the "Check for updates" item sits
				// in the same group.
				if(value != prefsEnabled) {
					prefsEnabled = value;
					ShowPrefsItem.Visible = prefsEnabled;
					PrefsGroupSeparator.Visible = prefsEnabled || AppInstance.IsPackaged;
				}
			}
		}

		bool manualWiFiEnabled = false;
		public bool ManualWiFiEnabled {
			get => manualWiFiEnabled;
			set {
				// Unlike PrefsEnabled, this setter applies even when the value is unchanged. The
				// separator is shared with the Network Vitals item, so it is recomputed from both
				// flags: with Wi-Fi false and Stargate true it stays visible.
				manualWiFiEnabled = value;
				ManualWiFiItem.Visible = manualWiFiEnabled;
				VitalsGroupSeparator.Visible = ManualWiFiEnabled || StargateEnabled;
			}
		}

		bool stargateEnabled = false;
		public bool StargateEnabled {
			get => stargateEnabled;
			set {
				stargateEnabled = value;
				// The Selection UI item also needs the app to allow it, so StargateEnabled = true
				// with AllowsStargateUI false shows Network Vitals and the separators but not
				// Selection UI.
				ShowStarGateItem.Visible = (stargateEnabled && AppRef.AllowsStargateUI);
				VitalsItem.Visible = stargateEnabled;
				StargateGroupSeparator.Visible = stargateEnabled;
				VitalsGroupSeparator.Visible = ManualWiFiEnabled || StargateEnabled;
			}
		}
	#endregion API

	#region cons/dest
		//
		// Constructor
		public SysTrayController(StargateApp app)
		{
			AppRef = app;

			// Routes unhandled exceptions on Windows Forms threads to Application.ThreadException
			// instead of ending the process. Windows Forms rejects this call once the thread has
			// created its first control, so it has to come before the menu items below are built.
			System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

			// The backing fields are still false here, so each flag-driven item and separator
			// starts hidden until a setter turns it on.
			this.ShowStarGateItem = new ToolStripMenuItem("Selection UI") {
				Visible	= this.StargateEnabled
			};
			this.ShowStarGateItem.Click += this.ShowStarGateItem_Click;

			var LunaTriggersItem = new ToolStripMenuItem("Luna Controls") {
				Visible = false
			};

			var AboutItem = new ToolStripMenuItem($"About {app.Theme.ProjectName}") {
			};
			AboutItem.Click += (object _, EventArgs _) => {
				AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowAbout);
			};

			ConnStateItem = new ToolStripMenuItem(" Connection: Disconnected") {
				Enabled	= false
			};

			ShowPrefsItem = new ToolStripMenuItem("Preferences") {
				Visible = PrefsEnabled
			};
			ShowPrefsItem.Click += (object _, EventArgs _) => {
				AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowPreferences);
			};

			this.ManualWiFiItem = new ToolStripMenuItem($"WiFi Manual Connect...") {
				Visible = ManualWiFiEnabled
			};
			ManualWiFiItem.Click += (object _, EventArgs _) => {
				AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowManualWiFiConnect);
			};

			this.VitalsItem = new ToolStripMenuItem("Network Vitals...") {
				Visible = StargateEnabled
			};
			VitalsItem.Click += (object _, EventArgs _) => {
				AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowVitals);
			};

			var DiagnosticsItem = CreateDiagnosticsMenu();

			var FeedbackItem = new ToolStripMenuItem($"Provide Feedback...") {
			};
			FeedbackItem.Click += (object _, EventArgs _) => {
				AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowFeedback);
			};

			var HelpPageItem = new ToolStripMenuItem($"Get help...") {
			};
			HelpPageItem.Click += (object sender, EventArgs e) => {
				// Hands the help address to explorer.exe, which opens it with the system's default
				// handler.
				Process.Start("explorer.exe", "https://help.garderix.com");
			};

			// Single entry to exit the app
			var ExitItem       = new ToolStripMenuItem("Exit");
			// The menu is Windows Forms, but exit goes through the WPF Application, so the whole
			// app shuts down, not just this menu.
			ExitItem.Click       += (object _, EventArgs _) => System.Windows.Application.Current.Shutdown();

			// Assemble the icon menu
			var contextMenu	   = new ContextMenuStrip();

			contextMenu.Items.Add(ShowStarGateItem);
			contextMenu.Items.Add(LunaTriggersItem);
			// This separator follows StargateEnabled, as the Selection UI item does.
			StargateGroupSeparator = new ToolStripSeparator {
				Visible = StargateEnabled
			};
			contextMenu.Items.Add(StargateGroupSeparator);

			contextMenu.Items.Add(AboutItem);
			contextMenu.Items.Add(ConnStateItem);
			contextMenu.Items.Add(new ToolStripSeparator {
			});

			contextMenu.Items.Add(ShowPrefsItem);
			// The update item is added only in packaged installs and is not kept in a field, so no
			// setter can hide it later.
			if(AppInstance.IsPackaged) {
				var PackageHelperUpdate = new ToolStripMenuItem($"Check for updates...") {
				};
				PackageHelperUpdate.Click += (object _, EventArgs _) => {
					AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowSoftwareUpdate);
				};
				contextMenu.Items.Add(PackageHelperUpdate);
			}

			// In an unpackaged build this starts hidden and appears only when PrefsEnabled becomes
			// true.
			PrefsGroupSeparator = new ToolStripSeparator {
				Visible = PrefsEnabled || AppInstance.IsPackaged
			};
			contextMenu.Items.Add(PrefsGroupSeparator);

			contextMenu.Items.Add(ManualWiFiItem);
			contextMenu.Items.Add(VitalsItem);
			VitalsGroupSeparator = new ToolStripSeparator {
				Visible = ManualWiFiEnabled || StargateEnabled
			};
			contextMenu.Items.Add(VitalsGroupSeparator);

			contextMenu.Items.Add(DiagnosticsItem);
			contextMenu.Items.Add(FeedbackItem);
			contextMenu.Items.Add(HelpPageItem);

			// Separator before closer
			contextMenu.Items.Add(new ToolStripSeparator {
			});

			// Luna Simulation
			bool manualDebugActionsPresented = false;
			// A null Luna counts as false, so the simulation submenu and its trailing separator
			// are left out.
			if(AppRef.Luna?.AllowDebugActions ?? false) {
				manualDebugActionsPresented = true;
				var LunaSimItem = CreateLunaSimMenu();
				contextMenu.Items.Add(LunaSimItem);
			}

			// Optional separator
			if(manualDebugActionsPresented) {
				contextMenu.Items.Add(new ToolStripSeparator {
				});
			}

			contextMenu.Items.Add(ExitItem);

			//
			// System Tray
			//
			var MyIcon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);

			// Visible = true shows the icon right away, using the icon embedded in the entry
			// assembly's file.
			this.SysTrayIcon = new NotifyIcon {
				ContextMenuStrip = contextMenu,
				Icon			 = MyIcon,
				Visible = true
			};
			// Only left clicks are handled here; NotifyIcon opens the ContextMenuStrip on right
			// click by itself.
			SysTrayIcon.MouseClick += SysTrayIcon_MouseClick;
		}

		/// <summary>
		/// Builds the Diagnostics submenu. Each entry forwards its own DesiredInteraction to
		/// AppRef, and the separator sets "Reveal Log Files" apart from the three checks and
		/// reports.
		/// </summary>
		ToolStripMenuItem CreateDiagnosticsMenu()
		{
			var DiagnosticsItem = new ToolStripMenuItem("Diagnostics") {
			};

			var DiagnosticsRevealLogsItem = new ToolStripMenuItem("Reveal Log Files") {
			};
			DiagnosticsRevealLogsItem.Click += (object _, EventArgs _) => {
				AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowLogFiles);
			};

			var DiagnosticsMissingFWItem = new ToolStripMenuItem("Check for missing dependencies...") {
			};
			DiagnosticsMissingFWItem.Click += (object _, EventArgs _) => {
				AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowMissingFramework);
			};

			var DiagnosticsRetinaTestItem = new ToolStripMenuItem("Retina performance test") {
			};
			DiagnosticsRetinaTestItem.Click += (object _, EventArgs _) => {
				AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowRetinaTest);
			};

			var DiagnosticsReportItem = new ToolStripMenuItem("Generate performance report") {
			};
			DiagnosticsReportItem.Click += (object sender, EventArgs e) => {
				AppRef.User_WantsInteraction(this, AppMenu.DesiredInteraction.ShowSystemReport);
			};

			DiagnosticsItem.DropDownItems.AddRange(new ToolStripItem[] {
				DiagnosticsRevealLogsItem,
				new ToolStripSeparator {
				},
				DiagnosticsMissingFWItem,
				DiagnosticsRetinaTestItem,
				DiagnosticsReportItem,
			});
			return DiagnosticsItem;
		}

		/// <summary>
		/// Builds the debug-only simulation submenu. Each handler reads AppRef.Luna at click time
		/// and calls one of its Mock methods, so these items act on the Luna object present when
		/// clicked.
		/// </summary>
		ToolStripMenuItem CreateLunaSimMenu()
		{
			var LunaSimItem	       = new ToolStripMenuItem("Luna Simulation") {
			};

			var LunaSimPlugInItem  = new ToolStripMenuItem("Plug in Luna") {
			};
			LunaSimPlugInItem.Click += (object _, EventArgs _) => {
				AppRef.Luna.MockPlugged(true);
			};
			var LunaSimUnplugItem  = new ToolStripMenuItem("Unplug Luna") {
			};
			LunaSimUnplugItem.Click += (object _, EventArgs _) => {
				AppRef.Luna.MockPlugged(false);
			};
			var LunaSimReplugItem  = new ToolStripMenuItem("Ask for re-plug") {
			};
			LunaSimReplugItem.Click += (object _, EventArgs _) => {
				AppRef.Luna.MockShouldReplug(true);
			};
			var LunaSimStreamItem  = new ToolStripMenuItem("Stream Luna") {
			};
			LunaSimStreamItem.Click += (object _, EventArgs _) => {
				AppRef.Luna.MockStreamable(true);
			};

			LunaSimItem.DropDownItems.AddRange(new ToolStripItem[] {
				LunaSimPlugInItem,
				LunaSimUnplugItem,
				LunaSimReplugItem,
				LunaSimStreamItem,
			});

			return LunaSimItem;
		}


	#region cons/dest: implementation
		void CrashClient_Click(object sender, EventArgs e) => AppRef.CrashClient();
		void CrashGUI_Click(object sender, EventArgs e) => AppRef.CrashGUI();
		void CrashLiquidBridgeEx_Click(object sender, EventArgs e) => AppRef.CrashLiquidBridgeException();
		void CrashLiquid_Click(object sender, EventArgs e) => AppRef.CrashLiquid();

		void SysTrayIcon_MouseClick(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left) {
				// Left click brings the app forward without opening the menu.
				AppRef.Activate();
			}
		}
		void ShowStarGateItem_Click(object sender, EventArgs e)
		{
			// Reached only through the Selection UI item, which is visible only when
			// StargateEnabled and AllowsStargateUI are both true.
			AppRef.StargateCtrl.Show();
		}

		public void Dispose()
		{
			// The flag makes repeat calls harmless, so SysTrayIcon is disposed only once.
			if(!disposedValue) {
				SysTrayIcon.Dispose();
				disposedValue = true;
			}
		}
	#endregion cons/dest: implementation
	#endregion cons/dest

	#region IDisposable Support
        /// <summary>
        /// Starts false and is set only by Dispose.
        /// </summary>
        private bool disposedValue = false; 
	#endregion IDisposable Support
	}
#endregion SysTrayController
}
