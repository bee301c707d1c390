using System.Windows.Media;

namespace UI.Interfaces
{
    /// <summary>
    /// Stargate UI.
    /// </summary>
    public interface IStargateTheme : IProjectTheme, IAboutTheme
    {
        /// <summary>
        /// Menu title.
        /// </summary>
        string MenuTitle { get; }
        /// <summary>
        /// Background drawing color of the upper-level window.
        /// </summary>
        Brush StargateBackgroundBrush { get; }
        /// <summary>
        /// Borders drawing color around the upper-level window.
        /// </summary>
        Brush StargateBorderBrush { get; }
    }
}
