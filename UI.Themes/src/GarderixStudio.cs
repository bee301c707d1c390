/*
 * Supplies one product variant's branding to the setup, connect and about screens by implementing
 * the theme interfaces with fixed values. Text, links and brushes come from property initializers,
 * which run once per instance before the constructor body. Every animation delay and duration
 * instead forwards to Defaults on each read, so this variant's onboarding timing always matches
 * whatever Defaults holds. The constructor only formats the version label and loads four bitmaps
 * from resources in the UI.Themes assembly, so an instance is complete once construction returns,
 * and no property has a setter to change it afterwards.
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
    /// One object serves all seven theme interfaces, so every screen that asks for any of them
    /// reads values from the same instance.
    /// </summary>
    public class GarderixStudio : IUITheme, IStargateTheme, IProjectTheme, ILogoTheme, ISupportTheme, IAboutTheme, IBoardingTheme
    {
        public string Version { get; }

        public BitmapSource Icon { get; }
        public BitmapSource Logo { get; }
        /// <summary>
        /// Get-only, so the bitmaps can be assigned only in the constructor.
        /// </summary>
        public BitmapSource Background { get; }
        public BitmapSource Hero { get; }
        public Duration RadioSignalDuration => Defaults.RadioSignalDuration;
        public BitmapSource DiscoveryBanner { get; }
        public BitmapSource QuoteBanner { get; }

        /// <summary>
        /// These pairs forward to Defaults rather than holding copies, so one change there moves
        /// every variant's timeline at once. Delays are TimeSpan and durations are Duration, the
        /// types WPF animations take for BeginTime and Duration.
        /// </summary>
        public TimeSpan QuoteFadeInDelay => Defaults.QuoteFadeInDelay;
        public Duration QuoteFadeInDuration => Defaults.QuoteFadeInDuration;
        public TimeSpan QuoteFadeOutDelay => Defaults.QuoteFadeOutDelay;
        public Duration QuoteFadeOutDuration => Defaults.QuoteFadeOutDuration;
        public TimeSpan QuoteSlideDelay => Defaults.QuoteSlideDelay;
        public Duration QuoteSlideDuration => Defaults.QuoteSlideDuration;
        /// <summary>
        /// Empty rather than null, so a caller can bind or measure it without a null check; this
        /// variant has no subtitle text.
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

        public string ProjectName { get; } = "Garderix Studio";
        public string AppSlogan { get; } = "Beyond a graphics tablet";
        /// <summary>
        /// Opaque, because FromRgb fixes alpha at 255. The same three components recur in
        /// LogoColorizer and RadioSignalBrush as separate objects, so a color change must be made
        /// in all three places.
        /// </summary>
        public Brush AccentBrush { get; } = new SolidColorBrush(Color.FromRgb(0xEB, 0x00, 0x50));
        /// <summary>
        /// Alpha 0 makes this fill fully transparent; the zero RGB parts have no visible effect.
        /// </summary>
        public Brush BtnsBackgroundBrush { get; } = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        /// <summary>
        /// The effect gets the accent color as its NewColor; each theme instance creates its own
        /// effect object.
        /// </summary>
        public ShaderEffect LogoColorizer { get; } = new ColorizeEffect
        {
            NewColor = Color.FromRgb(0xEB, 0x00, 0x50)
        };
        public string AboutTitle { get; } = "GARDERIX STUDIO";

        public Brush RadioSignalBrush { get; } = new SolidColorBrush(Color.FromRgb(0xEB, 0x00, 0x50));
        public string DiscoveryTitle { get; } = "Open Garderix Studio on your iPad";

        /// <summary>
        /// Each \n forces a line break, so the quote always shows as three fixed lines.
        /// </summary>
        public string Quote { get; } = "Learn the rules like a pro,\nso you can break them\nlike an artist";

        public string SetupTitle { get; } = "GARDERIX\nSTUDIO";

        public string GetAppText { get; } = "Get Garderix Studio for iPad";
        public string GetAppLink { get; } = "vendor.example/get";

        public string ConnectSubtitle { get; } = "Make sure Garderix Studio is\nopen on your iPad";

        /// <summary>
        /// Stored independently of ProjectName here, whereas the other variants compute MenuTitle
        /// from ProjectName.
        /// </summary>
        public string MenuTitle { get; } = "Garderix";

        /// <summary>
        /// Background and border use the same color, but as two separate brush objects.
        /// </summary>
        public Brush StargateBackgroundBrush { get; } = new SolidColorBrush(Colors.WhiteSmoke);
        public Brush StargateBorderBrush { get; } = new SolidColorBrush(Colors.WhiteSmoke);
        public string SupportEmail { get; } = "studio@vendor.example";
        public string SupportEmailSubject { get; } = "Garderix Studio [Windows] connect help";

        public GarderixStudio(Version version)
        {
            Version = $"Version {version}";

            // The pack syntax names a resource compiled into the UI.Themes assembly, so the folder
            // and file name must match that resource exactly.
            var iconUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/GarderixStudio/Icon256.png");
            // UriSource may only be set between BeginInit and EndInit, and EndInit starts the load
            // with it. The logo, background and hero below repeat the same four steps.
            var icon = new BitmapImage();
            icon.BeginInit();
            icon.UriSource = iconUri;
            icon.EndInit();
            Icon = icon;

            var logoUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/GarderixStudio/AstrodogLogo_2x.png");
            var logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = logoUri;
            logo.EndInit();
            Logo = logo;

            var bgUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/GarderixStudio/GraphiteBackground_2x.jpg");
            var background = new BitmapImage();
            background.BeginInit();
            background.UriSource = bgUri;
            background.EndInit();
            Background = background;

            var heroUri = new Uri("pack://application:,,,/UI.Themes;component/Resources/GarderixStudio/Hero-Sorvina_2x.jpg");
            var hero = new BitmapImage();
            hero.BeginInit();
            hero.UriSource = heroUri;
            hero.EndInit();
            Hero = hero;
        }
    }
}
