/*
 * Base for onboarding pages, which request resizing and navigation by calling the protected On
 * methods; these raise WantsResize, WantsToGoBack, WantsToGoForward or WantsManualWiFi for any
 * subscriber. Code that steps through pages can read IsDiscoveryPage, which only subclasses may
 * set, and ShouldBeSkipped, false unless overridden, when choosing the next page. ResetUI and the
 * On methods are virtual, so each page decides its own reset and may intercept or extend a request
 * before it is raised.
 */
using System;
using System.Windows.Controls;

namespace UI.Interfaces
{
    /// <summary>
    /// Provides common interface of boarding pages.
    /// </summary>
    public abstract class BoardingPage : Page
    {
        /// <summary>
        /// Provides information about page resizing.
        /// </summary>
        public class WantsResizeArgs
        {
            /// <summary>
            /// New width.
            /// </summary>
            public double NewWidth { get; }

            /// <summary>
            /// New height.
            /// </summary>
            public double NewHeight { get; }

            /// <summary>
            /// Initializer.
            /// </summary>
            /// <param name="w">Width.</param>
            /// <param name="h">Height.</param>
            public WantsResizeArgs(double w, double h)
            {
                NewWidth = w;
                NewHeight = h;
            }
        }

        /// <summary>
        /// Sent when page wants resize.
        /// </summary>
        public event EventHandler<WantsResizeArgs> WantsResize;

        /// <summary>
        /// Sent when page wants to go back.
        /// </summary>
        public event EventHandler WantsToGoBack;

        /// <summary>
        /// Sent when page wants to go forward.
        /// </summary>
        public event EventHandler WantsToGoForward;

        /// <summary>
        /// Sent when page wants to navigate to the manual WiFi setup page.
        /// </summary>
        public event EventHandler WantsManualWiFi;


        /// <summary>
        /// Marks the discovery page.
        /// </summary>
        public bool IsDiscoveryPage { get; protected set; }

        /// <summary>
        /// Determines if the page should be skipped during page transition.
        /// </summary>
        public virtual bool ShouldBeSkipped => false;


        /// <summary>
        /// Does nothing by default; a page that keeps state between visits overrides it.
        /// </summary>
        public virtual void ResetUI() { }


        /// <summary>
        /// The null-conditional invoke means a request made with no subscriber is silently dropped
        /// rather than throwing.
        /// </summary>
        protected virtual void OnWantsResize(WantsResizeArgs args) =>
            WantsResize?.Invoke(this, args);

        protected virtual void OnWantsToGoBack() =>
            WantsToGoBack?.Invoke(this, EventArgs.Empty);

        protected virtual void OnWantsToGoForward() =>
            WantsToGoForward?.Invoke(this, EventArgs.Empty);

        protected virtual void OnWantsManualWiFi() =>
            WantsManualWiFi?.Invoke(this, EventArgs.Empty);
    }
}
