/*
 * Supplies a third product variant's branding through the same theme interfaces. Strings and
 * brushes come from initializers, animation timings forward to Defaults on each read, and
 * MenuTitle mirrors ProjectName. The constructor loads six images, including both banners, all
 * from the ProjectBlue folder of the UI.Themes assembly resources. Each image is assigned once to
 * a get-only property, so the set of assets is fixed when construction returns.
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
    /// <summary>
    /// Implements the same seven interfaces as the other variants, so this class can replace either
    /// of them wherever a theme is expected.
    /// </summary>
    public class ProjectBlue : IUITheme, IStargateTheme, IProjectTheme, ILogoTheme, ISupportTheme, IAboutTheme, IBoardingTheme
    {
        public string Version { get; }

        public BitmapSource Icon { get; }
        public BitmapSource Logo { get; }
        public ShaderEffect LogoColorizer { get; }
        public BitmapSource Background { get; }
        public BitmapSource Hero { get; }
        /// <summary>
        /// Forwards to Defaults on each read, as all the timing properties below do.
        /// </summary>
        public Duration RadioSignalDuration => Defaults.RadioSignalDuration;
        public BitmapSource DiscoveryBanner { get; }
        public BitmapSource QuoteBanner { get; }

        /// <summary>
        /// None of these timings is specific to this variant; editing Defaults changes them here
        /// and in both other themes.
        /// </summary>
        public TimeSpan QuoteFadeInDelay => Defaults.QuoteFadeInDelay;
        public Duration QuoteFadeInDuration => Defaults.QuoteFadeInDuration;
        public TimeSpan QuoteFadeOutDelay => Defaults.QuoteFadeOutDelay;
        public Duration QuoteFadeOutDuration => Defaults.QuoteFadeOutDuration;
        public TimeSpan QuoteSlideDelay => Defaults.QuoteSlideDelay;
        public Duration QuoteSlideDuration => Defaults.QuoteSlideDuration;
        /// <summary>
        /// An empty string rather than null, so callers need no null check.
        /// </summary>
        public string SmallSetupSubtitle => string.Empty;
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

        /// <summary>
        /// Computed on each read, so renaming ProjectName also renames the menu.
        /// </summary>
        public string MenuTitle => ProjectName;


        public string ProjectName { get; } = "Project Blue";
        /// <summary>
        /// Shown as the slogan under the project name.
        /// </summary>
        public string AppSlogan { get; } = "Garderix for Windows Beta";

        /// <summary>
        /// Opaque button fill, because FromRgb fixes alpha at 255.
        /// </summary>
        public Brush BtnsBackgroundBrush { get; } = new SolidColorBrush(Color.FromRgb(0x4D, 0x4E, 0xF8));
        public string AboutTitle { get; } = "PROJECT BLUE";

        /// <summary>
        /// Solid white, fully opaque.
        /// </summary>
        public Brush RadioSignalBrush { get; } = new SolidColorBrush(Colors.White);
        public string DiscoveryTitle { get; } = "Open Project Blue on your iPad";

        /// <summary>
        /// The same text as LunaDisplay's quote but a separate literal, so editing one leaves the
        /// other unchanged.
        /// </summary>
        public string Quote { get; } = "A journey of a\nthousand miles begins\nwith a single step";

        /// <summary>
        /// The \n splits the title onto two lines.
        /// </summary>
        public string SetupTitle { get; } = "PROJECT\nBLUE";


        public string GetAppText { get; } = "Get Project Blue for iPad";
        public string GetAppLink { get; } = "vendor.example/blue";

        public string ConnectSubtitle { get; } = "Make sure Project Blue is\nopen on your iPad";

        /// <summary>
        /// The same colors as LunaDisplay's pair, kept as separate brush objects.
        /// </summary>
        public Brush StargateBackgroundBrush { get; } = new SolidColorBrush(Color.FromRgb(0x08, 0x77, 0xE5));
        public Brush StargateBorderBrush { get; } = new SolidColorBrush(Color.FromRgb(0x00, 0xC0, 0xFF));

        public string SupportEmail { get; } = "blue@vendor.example";
        public string SupportEmailSubject { get; } = "Project Blue [Windows] connect help";

        public ProjectBlue(Version version)
        {
            Version = $"Version {version}";

            // The pack URI points to a resource compiled into the UI.Themes assembly, so the path
            // must match that resource name exactly.
            var iconUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/ProjectBlue/Icon256.png");
            // UriSource can only be set between BeginInit and EndInit, and EndInit starts the
            // load. Every later image repeats these steps in the same order.
            var icon = new BitmapImage();
            icon.BeginInit();
            icon.UriSource = iconUri;
            icon.EndInit();
            Icon = icon;

            var logoUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/ProjectBlue/BlueBoardingAstrodog_2x.png");
            var logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = logoUri;
            logo.EndInit();
            Logo = logo;

            // Unlike the JPEG background of the other file-based variant, this background is a
            // PNG; only the resource path has to match.
            var bgUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/ProjectBlue/BlueGraphiteBackground_2x.png");
            var background = new BitmapImage();
            background.BeginInit();
            background.UriSource = bgUri;
            background.EndInit();
            Background = background;

            var heroUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/ProjectBlue/splash.jpg");
            var hero = new BitmapImage();
            hero.BeginInit();
            hero.UriSource = heroUri;
            hero.EndInit();
            Hero = hero;

            // This variant loads both banners, one for the discovery screen and one for the quote
            // screen.
            var discoveryBannerUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/ProjectBlue/BlueBetaBanner-discovery_2x.png");
            var discoveryBanner = new BitmapImage();
            discoveryBanner.BeginInit();
            discoveryBanner.UriSource = discoveryBannerUri;
            discoveryBanner.EndInit();
            DiscoveryBanner = discoveryBanner;

            // The last assignment; after it, every image property of this instance has been
            // assigned.
            var quoteBannerUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/ProjectBlue/BlueBetaBanner-quote_2x.png");
            var quoteBanner = new BitmapImage();
            quoteBanner.BeginInit();
            quoteBanner.UriSource = quoteBannerUri;
            quoteBanner.EndInit();
            QuoteBanner = quoteBanner;
        }
    }
}
