using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace UI.Interfaces
{
    /// <summary>
    /// Common tray icon and logo UI.
    /// </summary>
    public interface ILogoTheme
    {
        /// <summary>
        /// Tray icon. Set to <see langword="null"/> for no tray icon.
        /// </summary>
        BitmapSource? Icon { get; }
        /// <summary>
        /// Logo to display in app windows. Set to <see langword="null"/> for no logo.
        /// </summary>
        BitmapSource? Logo { get; }
        /// <summary>
        /// Recommendation to colorize application logo in a different color.
        /// </summary>
        ShaderEffect? LogoColorizer { get; }
    }
}
