using System.Windows;

namespace UI.Interfaces
{
    /// <summary>
    /// This interface represents whole-project-group (Luna, Astra, Nebra, Vega) units separated from
    /// the specific theme
    /// </summary>
    public interface IStargateCalcs
    {
        /// <summary>
        /// Calcs screenspace rect of the monitor or of any area relative to the monitor
        /// </summary>
        /// <param name="monitorSize">Monitor size in Windows logical coordinates</param>
        Rect FullscreenRect(Size monitorSize);

        /// <summary>
        /// Calcs screenspace rect of the titlebar-less top window
        /// </summary>
        /// <param name="monitorSize">Monitor size in Windows logical coordinates</param>
        /// <param name="monitorScale">Monitor scale</param>
        Rect ZoomedClientRect(Size monitorSize, Point monitorScale, float zoom);
    }
}
