/*
 * Boarding page that stays on screen for about two seconds after it loads and then advances on its
 * own. It uses a one-shot timer whose callback is moved back onto the UI thread.
 */
using System;
using System.Windows;
using System.Timers;
using UI.Interfaces;

namespace UI.Boarding
{
	/// <summary>
	///     Interaction logic for LunaInitialSetupPage.xaml
	/// </summary>
	public partial class LunaInitialSetupPage : BoardingPage
	{
		private IBoardingTheme ThemeRef { get; }

		public LunaInitialSetupPage(IBoardingTheme theme)
		{
			DataContext = ThemeRef = theme;

			InitializeComponent();
			Loaded += LunaInitialSetupPage_Loaded;
		}

		private void LunaInitialSetupPage_Loaded(object sender, RoutedEventArgs e)
		{
			// AutoReset false makes the 2000 ms timer fire once, and each Loaded event starts a
			// new timer.
			var timer = new Timer(2000) { AutoReset = false };
			timer.Elapsed += Timer_Elapsed;
			timer.Start();
		}

		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// System.Timers raises Elapsed on a thread-pool thread, so the call is marshalled
			// through the Dispatcher.
			Dispatcher.Invoke(new Action(() =>
			{
				this.OnWantsToGoForward();
			}));
		}

		public override void ResetUI()
		{
			OnWantsResize(new WantsResizeArgs(600, 600));
		}

		private void FadeOut_Completed(object sender, EventArgs e)
		{
			OnWantsToGoForward();
		}
	}

}
