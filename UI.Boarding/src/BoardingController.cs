/*
 * Steps a window through an ordered list of pages, showing one page at a time. Only the page on
 * screen has its resize, back, forward and manual WiFi events wired to this controller. Each move
 * unhooks them from the old page, changes CurrentPage and its index, hooks them on the new page,
 * and then resets and navigates to it. The manual WiFi page sits outside the list, so while it is
 * shown CurrentPageIdx still points at the page it was opened from. Start or Reset has to run
 * before MoveToManualWiFi, because unhooking reads CurrentPage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using UI.Interfaces;
using UI.Luna;

namespace UI.Boarding
{
    public class BoardingController
    {
        #region Events

        /// <summary>
        /// Raised each time a page flagged as the discovery page is navigated to, not only the
        /// first time.
        /// </summary>
        public event EventHandler HasReachedDiscovery;
        public event EventHandler PageChanged;
        #endregion

        #region Props

        public BoardingWindow UI { get; set; }
        public BoardingPage CurrentPage { get; private set; }

        /// <summary>
        /// Pages are walked by index, and any page whose ShouldBeSkipped is true is passed over in
        /// both directions.
        /// </summary>
        private List<BoardingPage> Pages { get; set; }
        private BoardingPage ManualWiFiPage { get; set; }
        /// <summary>
        /// Holds the index into Pages of the page shown, or of the page the manual WiFi page was
        /// opened from while that page is shown.
        /// </summary>
        private int CurrentPageIdx { get; set; }
        #endregion

        public BoardingController(IBoardingTheme themeRef, List<BoardingPage> pages, BoardingPage manualWiFiPage) {
            UI = new BoardingWindow(themeRef);
            Pages = pages;
            ManualWiFiPage = manualWiFiPage;
        }

        #region Pages Navigation

        /// <summary>
        /// Moves the window by half the change in size so its centre stays put, e.g. going from a
        /// width of 920 to 600 adds 160 to Left. The window is taller than the page by the title
        /// bar above it.
        /// </summary>
        private void ResizeUI(object sender, BoardingPage.WantsResizeArgs e) {
            double newHeight = e.NewHeight + TalvirioWindow.TitleBarHeight;
            if (UI.Width != e.NewWidth) {
                UI.Left += (UI.Width - e.NewWidth) / 2;
                UI.Width = e.NewWidth;
            }
            if (UI.Height != newHeight) {
                UI.Top += (UI.Height - newHeight) / 2;
                UI.Height = newHeight;
            }
        }

        private void MoveBack(object sender, EventArgs e) {
            UnhookNavEvents();

            // Leaving the manual WiFi page keeps the index, so going back returns to the list page
            // it was opened from rather than to the one before it.
            if (CurrentPage != ManualWiFiPage) {
                do {
                    CurrentPageIdx -= 1;
                } while (CurrentPageIdx > 0 && Pages[CurrentPageIdx].ShouldBeSkipped);
            }
            // Skipped pages are passed over going back as going forward, but the first page is
            // kept; an index below zero throws.
            CurrentPage = Pages[CurrentPageIdx];

            HookNavEvents();
            NavigateToCurrentPage();
        }

        private void MoveForward(object sender, EventArgs e) {
            GoToNextPage();
        }

        public void MoveToManualWiFi(object sender, EventArgs e) {
            // A repeated request while already on the manual WiFi page does nothing, so that page
            // is not reset and navigated to again.
            if (CurrentPage == ManualWiFiPage) return;

            UnhookNavEvents();

            CurrentPage = ManualWiFiPage;

            HookNavEvents();
            NavigateToCurrentPage();
        }

        private void GoToNextPage() {
            // On the first call from Reset no page is hooked yet, so unhooking is skipped.
            if (CurrentPage != null) UnhookNavEvents();

            // Advances at least one step and then past every skipped page; for example, from index
            // 0 with page 1 skipped it lands on 2. From the manual WiFi page it counts on from the
            // page that page was opened from. Indexing past the end of Pages throws.
            do {
                CurrentPageIdx += 1;
                CurrentPage = Pages[CurrentPageIdx];
            } while (CurrentPage.ShouldBeSkipped);

            HookNavEvents();
            NavigateToCurrentPage();
        }

        /// <summary>
        /// This must run while CurrentPage still refers to the old page, so its handlers are
        /// removed before the reference changes and the old page stops driving navigation.
        /// </summary>
        private void UnhookNavEvents() {
            CurrentPage.WantsResize -= ResizeUI;
            CurrentPage.WantsToGoBack -= MoveBack;
            CurrentPage.WantsToGoForward -= MoveForward;
            CurrentPage.WantsManualWiFi -= MoveToManualWiFi;
        }

        private void HookNavEvents() {
            CurrentPage.WantsResize += ResizeUI;
            CurrentPage.WantsToGoBack += MoveBack;
            CurrentPage.WantsToGoForward += MoveForward;
            CurrentPage.WantsManualWiFi += MoveToManualWiFi;
        }

        /// <summary>
        /// The page is reset before it is shown so it starts from its initial state, and listeners
        /// are told afterwards. The manual WiFi menu entry is disabled while the plug page is
        /// shown.
        /// </summary>
        private void NavigateToCurrentPage() {
            CurrentPage.ResetUI();
            UI.View.Navigate(CurrentPage);

            if (CurrentPage.IsDiscoveryPage) HasReachedDiscovery?.Invoke(this, EventArgs.Empty);
            PageChanged?.Invoke(this, EventArgs.Empty);

            if (UI.AppMenu != null) {
                UI.AppMenu.ManualWiFiEnabled = !(CurrentPage is PlugPage);
            }
        }
        #endregion

        #region Start / Close

        /// <summary>
        /// Shows the first page that is not skipped and makes this window the application's main
        /// window. The menu's manual WiFi state is then applied again once the window is shown.
        /// </summary>
        public void Start() {
            Reset(0);
            Application.Current.MainWindow = UI;
            UI.Show();
            UI.AppMenu.ManualWiFiEnabled = !(CurrentPage is PlugPage);
        }

        /// <summary>
        /// The index is set one short because GoToNextPage adds one before reading; for example,
        /// Reset(3) shows page 3, or the first page after it that is not skipped.
        /// </summary>
        public void Reset(int pageIdx) {
            CurrentPageIdx = pageIdx - 1;
            GoToNextPage();
        }

        public void Stop() {
            UI.Close();
        }

        #endregion
    }
}
