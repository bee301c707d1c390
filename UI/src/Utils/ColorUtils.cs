/*
 * Color helpers: a linear blend where fraction 0 returns the brush color and 1 returns ofColor
 * (0.25 mixes 75% base with 25% other), and a new brush copying a color with given opacity.
 */
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace UI.Utils
{
    public class ColorUtils
    {
        public static Color BlendedWithFraction(SolidColorBrush baseBrush, float fraction, Color ofColor) => Color.Add(Color.Multiply(baseBrush.Color, (1 - fraction)), Color.Multiply(ofColor, (fraction)));

        public static SolidColorBrush WithOpacity(SolidColorBrush baseBrush, double opacity) { var brush = new SolidColorBrush(baseBrush.Color); brush.Opacity = opacity; return brush; }
    }
}
