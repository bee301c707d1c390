using System.Windows;
using System.Windows.Media;

namespace UI
{
    public static class RectUtils
    {
        /// <summary>
        /// Centers the target Rect within a reference Rect.
        /// </summary>
        /// <remarks>Based on this solution: https://stackoverflow.com/a/4970821</remarks>
        /// <param name="rect">Target Rect</param>
        /// <param name="reference">Reference Rect</param>
        public static void CenterWithin(this ref Rect rect, Rect reference)
        {
            // A rect wider than the reference gets a negative offset, so it overhangs both sides
            // equally.
            rect.X = reference.X + (reference.Width - rect.Width) / 2;
            rect.Y = reference.Y + (reference.Height - rect.Height) / 2;
        }

        /// <summary>
        /// Converts device pixels to device-independent units using the window's DPI transform; the
        /// window must already have a presentation source or FromVisual returns null.
        /// </summary>
        public static Rect ToWPFUnits(this Rect rect, Window refWindow)
        {
            Matrix transformMatrix = PresentationSource.FromVisual(refWindow).CompositionTarget.TransformFromDevice;
            var startPoint = transformMatrix.Transform(rect.TopLeft);
            // Transforming the size as a Vector applies scale only, so width and height are not
            // shifted by any translation.
            var vector = transformMatrix.Transform((Vector)rect.Size);
            return new Rect(startPoint.X, startPoint.Y, vector.X, vector.Y);
        }
    }
}
