using System;
using System.Windows;

namespace UI.Boarding.Animations
{
    /// <summary>
    /// Central animation timings for the setup wizard. Most values are multiples of a per-step base
    /// speed in BaseSpeeds, so changing one speed rescales that step's delays and durations
    /// together while keeping their ratios. These are mutable static fields initialized once at
    /// type load; BaseSpeeds values are read only at that moment, and later changes to them do not
    /// propagate here.
    /// </summary>
    public static class Defaults
    {
        /// <summary>
        /// The only get-only value here, and the only one not scaled by a base speed, so it keeps
        /// its fixed four seconds whatever the speeds are set to.
        /// </summary>
        public static Duration RadioSignalDuration { get; } = TimeSpan.FromSeconds(4);

        /// Delay to fade in quote area during setup
        public static TimeSpan QuoteFadeInDelay = TimeSpan.FromSeconds(BaseSpeeds.QuoteSpeed * 0.3);
        /// Duration of animation of quote area fade during setup
        public static Duration QuoteFadeInDuration = TimeSpan.FromSeconds(BaseSpeeds.QuoteSpeed * 4);
        /// Delay until quote area has faded during setup
        public static TimeSpan QuoteFadeOutDelay = TimeSpan.FromSeconds(BaseSpeeds.QuoteSpeed * 1);
        /// Duration of animation of quote area faded during setup
        public static Duration QuoteFadeOutDuration = TimeSpan.FromSeconds(BaseSpeeds.QuoteSpeed * 0.4);

        /// Delay to slide in quote area during setup
        public static TimeSpan QuoteSlideDelay = TimeSpan.FromSeconds(BaseSpeeds.QuoteSpeed * 1);
        /// Duration of animation of quote area slide during setup
        public static Duration QuoteSlideDuration = TimeSpan.FromSeconds(BaseSpeeds.QuoteSpeed * 0.6);

        // … Setup

        /// Delay to slide in logo
        public static TimeSpan SetupLogoSlideDelay = TimeSpan.FromSeconds(BaseSpeeds.SetupSpeed * 0.5);
        /// Duration of animation of logo slide
        public static Duration SetupLogoSlideDuration = TimeSpan.FromSeconds(BaseSpeeds.SetupSpeed * 1);

        /// Delay to fade in main title
        public static TimeSpan SetupMainTitleFadeInDelay = TimeSpan.FromSeconds(BaseSpeeds.SetupSpeed * 0.8);
        /// Delay to fade in subtitle
        public static TimeSpan SetupSubtitleFadeInDelay = TimeSpan.FromSeconds(BaseSpeeds.SetupSpeed * 1);
        /// Delay to fade in setup button
        public static TimeSpan SetupSetupBtnFadeInDelay = TimeSpan.FromSeconds(BaseSpeeds.SetupSpeed * 1.2);

        /// Duration of fade animation
        public static Duration SetupElementsFadeInDuration = TimeSpan.FromSeconds(BaseSpeeds.SetupSpeed * 0.3);

        /// Delay to animate fade out during Setup
        public static TimeSpan SetupElementsFadeOutDelay = TimeSpan.FromSeconds(0);
        /// Duration of animation of elements fade out during Setup
        public static Duration SetupElementsFadeOutDuration = TimeSpan.FromSeconds(BaseSpeeds.SetupSpeed * 0.5);


        // … GetApp

        /// Delay to fade in progress during GetApp
        public static TimeSpan GetAppFadeInDelay = TimeSpan.FromSeconds(BaseSpeeds.GetAppSpeed * 0.5);
        /// Duration of animation of progress fade in during GetApp
        public static Duration GetAppFadeInDuration = TimeSpan.FromSeconds(BaseSpeeds.GetAppSpeed * 0.7);

        /// Delay to fade out progress during GetApp
        public static TimeSpan GetAppFadeOutDelay = TimeSpan.FromSeconds(0);
        /// Duration of animation of progress fade during GetApp
        public static Duration GetAppFadeOutDuration = TimeSpan.FromSeconds(BaseSpeeds.GetAppSpeed * 0.5);

        // … Connect

        /// Delay to fade in connect elements
        public static TimeSpan ConnectFadeInDelay = TimeSpan.FromSeconds(BaseSpeeds.ConnectSpeed * 0.5);
        /// Duration of animation of upper connect elements fade
        public static Duration ConnectFadeInDuration = TimeSpan.FromSeconds(BaseSpeeds.ConnectSpeed * 0.5);

        /// Delay to fade in or element
        public static TimeSpan ConnectOrFadeInDelay = TimeSpan.FromSeconds(BaseSpeeds.ConnectSpeed * 0.7);
        /// Duration of animation of or element fade
        public static Duration ConnectOrFadeInDuration = TimeSpan.FromSeconds(BaseSpeeds.ConnectSpeed * 0.5);

        /// Delay to animate fade out during Connect
        public static TimeSpan ConnectFadeOutDelay = TimeSpan.FromSeconds(0);
        /// Duration of animation of connect elements fade out
        public static Duration ConnectFadeOutDuration = TimeSpan.FromSeconds(BaseSpeeds.ConnectSpeed * 0.5);

        // … ManualWiFi

        /// Delay to fade in elements during ManualWiFi
        public static TimeSpan ManualWiFiFadeInDelay = TimeSpan.FromSeconds(BaseSpeeds.ManualWiFiSpeed * 0);
        /// Duration of animation of main elements to fade in
        public static Duration ManualWiFiFadeInDuration = TimeSpan.FromSeconds(BaseSpeeds.ManualWiFiSpeed * 1);

        /// Delay to fade out elements during ManualWiFi
        public static TimeSpan ManualWiFiFadeOutDelay = TimeSpan.FromSeconds(0);
        /// Duration of animation of main elements to fade out
        public static Duration ManualWiFiFadeOutDuration = TimeSpan.FromSeconds(BaseSpeeds.ManualWiFiSpeed * 0.3);

        // … Deps
        public static TimeSpan DepsInstallationSuccessFadeInDelay = TimeSpan.FromSeconds(BaseSpeeds.DepsInstallationSpeed * 0);
        /// <summary>
        /// Success message fades in immediately and takes one full installation speed unit.
        /// </summary>
        public static Duration DepsInstallationSuccessFadeInDuration = TimeSpan.FromSeconds(BaseSpeeds.DepsInstallationSpeed * 1);

        /// <summary>
        /// Fade-out delay equals the fade-in duration, so with a speed of 1 second the fade-out
        /// starts at 1 s, right as the fade-in ends, and finishes at 2 s. Lowering this below the
        /// fade-in duration would start fading out before the message is fully visible.
        /// </summary>
        public static TimeSpan DepsInstallationSuccessFadeOutDelay = TimeSpan.FromSeconds(BaseSpeeds.DepsInstallationSpeed * 1);
        /// <summary>
        /// Kept equal to the fade-in duration so the message leaves at the same pace it arrived.
        /// </summary>
        public static Duration DepsInstallationSuccessFadeOutDuration = TimeSpan.FromSeconds(BaseSpeeds.DepsInstallationSpeed * 1);
    }
}
