/*
 * Shows a profiling result: the frame rate as text, green if supported and red if not, under a
 * sentence saying whether Retina display is supported.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace UI.RetinaProfiler
{
    public partial class ResultsPage : Page
    {
        public ResultsPage(int fps, bool supported)
        {
            InitializeComponent();
            Veredict.Text = "Your system is " + (supported ? "" : "not ") + "fast enough to support Retina display";
            Result.Text = fps.ToString();
            Result.Foreground = new SolidColorBrush(supported ? Colors.Green : Colors.Red);
        }
    }
}
