/*
 * Supplies a second product variant's branding through the same theme interfaces with the same
 * split: fixed strings and brushes come from initializers, animation timing forwards to Defaults
 * on every read, and bitmaps are prepared once in the constructor. Unlike the other variants, its
 * background is a one-pixel bitmap built in memory rather than an image file. It also carries a
 * real SmallSetupSubtitle sentence while its slogan is empty, and MenuTitle follows ProjectName
 * instead of holding its own text.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using UI.Boarding.Animations;
using UI.Effects;
using UI.Interfaces;

namespace UI.Themes
{
    public class LunaDisplay : IUITheme, IStargateTheme, IProjectTheme, ILogoTheme, ISupportTheme, IAboutTheme, IBoardingTheme
    {
        /// <summary>
        /// Assigned once in the constructor as "Version " followed by the version passed in.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// Expression-bodied, so ProjectName is read on every access and the menu always shows the
        /// project name.
        /// </summary>
        public string MenuTitle => ProjectName;

        public BitmapSource Icon { get; }
        public BitmapSource Logo { get; }
        public BitmapSource Background { get; }
        public BitmapSource Hero { get; }
        /// <summary>
        /// Forwards to Defaults on each read, like every timing property below.
        /// </summary>
        public Duration RadioSignalDuration => Defaults.RadioSignalDuration;
        public BitmapSource DiscoveryBanner { get; }
        public BitmapSource QuoteBanner { get; }

        /// <summary>
        /// None of these delays or durations is tuned for this variant; to change one here, replace
        /// the forwarding expression with a value.
        /// </summary>
        public TimeSpan QuoteFadeInDelay => Defaults.QuoteFadeInDelay;
        public Duration QuoteFadeInDuration => Defaults.QuoteFadeInDuration;
        public TimeSpan QuoteFadeOutDelay => Defaults.QuoteFadeOutDelay;
        public Duration QuoteFadeOutDuration => Defaults.QuoteFadeOutDuration;
        public TimeSpan QuoteSlideDelay => Defaults.QuoteSlideDelay;
        public Duration QuoteSlideDuration => Defaults.QuoteSlideDuration;
        public TimeSpan SetupLogoSlideDelay => Defaults.SetupLogoSlideDelay;
        public Duration SetupLogoSlideDuration => Defaults.SetupLogoSlideDuration;
        public TimeSpan SetupMainTitleFadeInDelay => Defaults.SetupMainTitleFadeInDelay;
        public TimeSpan SetupSubtitleFadeInDelay => Defaults.SetupSubtitleFadeInDelay;
        public TimeSpan SetupSetupBtnFadeInDelay => Defaults.SetupSetupBtnFadeInDelay;
        public Duration SetupElementsFadeInDuration => Defaults.SetupElementsFadeInDuration;
        public TimeSpan SetupElementsFadeOutDelay => Defaults.SetupElementsFadeOutDelay;
        public Duration SetupElementsFadeOutDuration => Defaults.SetupElementsFadeOutDuration;

        public TimeSpan GetAppFadeInDelay => Defaults.GetAppFadeInDelay;
        public Duration GetAppFadeInDuration => Defaults.GetAppFadeInDuration;
        public TimeSpan GetAppFadeOutDelay => Defaults.GetAppFadeOutDelay;
        public Duration GetAppFadeOutDuration => Defaults.GetAppFadeOutDuration;
        public TimeSpan ConnectFadeInDelay => Defaults.ConnectFadeInDelay;
        public Duration ConnectFadeInDuration => Defaults.ConnectFadeInDuration;
        public TimeSpan ConnectOrFadeInDelay => Defaults.ConnectOrFadeInDelay;
        public Duration ConnectOrFadeInDuration => Defaults.ConnectOrFadeInDuration;
        public TimeSpan ConnectFadeOutDelay => Defaults.ConnectFadeOutDelay;
        public Duration ConnectFadeOutDuration => Defaults.ConnectFadeOutDuration;
        public TimeSpan ManualWiFiFadeInDelay => Defaults.ManualWiFiFadeInDelay;
        public Duration ManualWiFiFadeInDuration => Defaults.ManualWiFiFadeInDuration;
        public TimeSpan ManualWiFiFadeOutDelay => Defaults.ManualWiFiFadeOutDelay;
        public Duration ManualWiFiFadeOutDuration => Defaults.ManualWiFiFadeOutDuration;
        public TimeSpan DepsInstallationSuccessFadeInDelay => Defaults.DepsInstallationSuccessFadeInDelay;
        public Duration DepsInstallationSuccessFadeInDuration => Defaults.DepsInstallationSuccessFadeInDuration;
        public TimeSpan DepsInstallationSuccessFadeOutDelay => Defaults.DepsInstallationSuccessFadeOutDelay;
        public Duration DepsInstallationSuccessFadeOutDuration => Defaults.DepsInstallationSuccessFadeOutDuration;

        public string ProjectName { get; } = "Luna Display";
        /// <summary>
        /// An empty string rather than null, so bindings show nothing without needing a null check.
        /// </summary>
        public string AppSlogan { get; } = "";

        /// <summary>
        /// Opaque button fill, because FromRgb sets alpha to 255.
        /// </summary>
        public Brush BtnsBackgroundBrush { get; } = new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0x5A));
        /// <summary>
        /// Black at alpha 180 of 255, roughly 71% opacity, is passed as the effect's NewColor.
        /// </summary>
        public ShaderEffect LogoColorizer { get; } = new ColorizeEffect
        {
            NewColor = Color.FromArgb(180, 0, 0, 0)
        };
        public string AboutTitle { get; } = "LUNA DISPLAY";

        /// <summary>
        /// Equal red, green and blue components, fully opaque.
        /// </summary>
        public Brush RadioSignalBrush { get; } = new SolidColorBrush(Color.FromRgb(0x80, 0x80, 0x80));
        public string DiscoveryTitle { get; } = "Open Luna Display on your iPad";

        /// <summary>
        /// Each \n forces a break, giving three fixed lines.
        /// </summary>
        public string Quote { get; } = "A journey of a\nthousand miles begins\nwith a single step";

        public string SetupTitle { get; } = "Welcome to Luna Display";
        /// <summary>
        /// This variant's only non-empty subtitle. It contains no \n, so it carries no forced line
        /// breaks.
        /// </summary>
        public string SmallSetupSubtitle { get; } = "To get started we will need to install the Luna app on both your PC and iPad, we will guide you through the process.";

        public string GetAppText { get; } = "Get Luna Display for iPad";
        public string GetAppLink { get; } = "tablet.example/win";

        public string ConnectSubtitle { get; } = "Make sure Luna Display is\nopen on your iPad";

        /// <summary>
        /// These two colors are the same as ProjectBlue's pair, but editing one file does not
        /// change the other.
        /// </summary>
        public Brush StargateBackgroundBrush { get; } = new SolidColorBrush(Color.FromRgb(0x08, 0x77, 0xE5));
        public Brush StargateBorderBrush { get; } = new SolidColorBrush(Color.FromRgb(0x00, 0xC0, 0xFF));

        public string SupportEmail { get; } = "beta@vendor.example";
        public string SupportEmailSubject { get; } = "Luna Display Beta [Windows] connect help";

        public LunaDisplay(Version version)
        {
            Version = $"Version {version}";

            // The pack URI resolves to a resource in the UI.Themes assembly under the LunaDisplay
            // folder; the same BeginInit, set UriSource, EndInit order is needed for every image.
            var iconUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/LunaDisplay/Icon256.png");
            var icon = new BitmapImage();
            icon.BeginInit();
            icon.UriSource = iconUri;
            icon.EndInit();
            Icon = icon;

            var logoUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/LunaDisplay/LunaCat_2x.png");
            var logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = logoUri;
            logo.EndInit();
            Logo = logo;

            // Builds a 1×1, 96 DPI Rgb24 bitmap in memory with no palette. The three bytes are the
            // red, green and blue values of its single pixel. The stride is 3 because one pixel
            // takes three bytes, and the buffer must hold at least stride × height bytes or Create
            // throws.
            Background = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Rgb24, null, new byte[] { 0xD4, 0xE2, 0xE0 }, 3);

            // The quote banner is the last asset loaded and follows the same load pattern.
            var quoteBannerUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/LunaDisplay/LunaBetaBanner_2x.png");
            var quoteBanner = new BitmapImage();
            quoteBanner.BeginInit();
            quoteBanner.UriSource = quoteBannerUri;
            quoteBanner.EndInit();
            QuoteBanner = quoteBanner;
        }
    }
}
