/*
 * Theme contract for the onboarding flow: slogan, titles, links, brushes and images, plus timing
 * for each animated stage (quote, setup, get-app, connect, manual WiFi, dependency installation
 * success). Every stage pairs a TimeSpan delay before an element starts with a Duration for how
 * long its fade or slide runs, so changing one stage's values shifts only that stage. The
 * BitmapSource? members may be null, meaning that image is absent.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UI.Interfaces
{
    public interface IBoardingTheme : IProjectTheme
    {
        public string AppSlogan { get; }
        public Brush BtnsBackgroundBrush { get; }
        public BitmapSource Background { get; }
        /// <summary>
        /// Nullable, unlike Background, so a page drawing the hero, discovery banner or quote
        /// banner has to handle a missing image.
        /// </summary>
        public BitmapSource? Hero { get; }
        public Brush RadioSignalBrush { get; }
        /// <summary>
        /// Duration is the WPF animation type, which besides a fixed TimeSpan can also be Automatic
        /// or Forever; delays are plain TimeSpan.
        /// </summary>
        public Duration RadioSignalDuration { get; }
        public string DiscoveryTitle { get; }
        public BitmapSource? DiscoveryBanner { get; }
        public string Quote { get; }
        public BitmapSource? QuoteBanner { get; }
        /// <summary>
        /// The quote stage holds separate delays and durations for fading in, fading out and
        /// sliding.
        /// </summary>
        public TimeSpan QuoteFadeInDelay { get; }
        public Duration QuoteFadeInDuration { get; }
        public TimeSpan QuoteFadeOutDelay { get; }
        public Duration QuoteFadeOutDuration { get; }
        public TimeSpan QuoteSlideDelay { get; }
        public Duration QuoteSlideDuration { get; }
        public string SetupTitle { get; }
        public string SmallSetupSubtitle { get; }
        public TimeSpan SetupLogoSlideDelay { get; }
        public Duration SetupLogoSlideDuration { get; }
        /// <summary>
        /// Setup title, subtitle and button each get their own fade-in delay but share
        /// SetupElementsFadeInDuration.
        /// </summary>
        public TimeSpan SetupMainTitleFadeInDelay { get; }
        public TimeSpan SetupSubtitleFadeInDelay { get; }
        public TimeSpan SetupSetupBtnFadeInDelay { get; }
        public Duration SetupElementsFadeInDuration { get; }
        public TimeSpan SetupElementsFadeOutDelay { get; }
        public Duration SetupElementsFadeOutDuration { get; }
        public string GetAppText { get; }
        public TimeSpan GetAppFadeInDelay { get; }
        public Duration GetAppFadeInDuration { get; }
        public TimeSpan GetAppFadeOutDelay { get; }
        public Duration GetAppFadeOutDuration { get; }
        public string GetAppLink { get; }
        public string ConnectSubtitle { get; }
        public TimeSpan ConnectFadeInDelay { get; }
        public Duration ConnectFadeInDuration { get; }
        public TimeSpan ConnectOrFadeInDelay { get; }
        public Duration ConnectOrFadeInDuration { get; }
        public TimeSpan ConnectFadeOutDelay { get; }
        public Duration ConnectFadeOutDuration { get; }
        public TimeSpan ManualWiFiFadeInDelay { get; }
        public Duration ManualWiFiFadeInDuration { get; }
        public TimeSpan ManualWiFiFadeOutDelay { get; }
        public Duration ManualWiFiFadeOutDuration { get; }
        public TimeSpan DepsInstallationSuccessFadeInDelay { get; }
        public Duration DepsInstallationSuccessFadeInDuration { get; }
        public TimeSpan DepsInstallationSuccessFadeOutDelay { get; }
        public Duration DepsInstallationSuccessFadeOutDuration { get; }
    }
}
