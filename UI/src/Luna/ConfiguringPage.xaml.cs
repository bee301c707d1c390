/*
 * A setup page that keeps the theme it was given and moves its SetupProgress bar when
 * UpdateProgress is called.
 */
using System.Windows.Controls;
using UI.Interfaces;

namespace UI.Luna
{
    /// <summary>
    /// Logique d'interaction pour ConfiguringPage.xaml
    /// </summary>
    public partial class ConfiguringPage : Page
    {
        #region ThemeRef support
        public IBoardingTheme ThemeRef { get; }
        #endregion

        #region Constructor
        public ConfiguringPage(IBoardingTheme theme)
        {
            this.ThemeRef = theme;
            this.InitializeComponent();
        }
        #endregion

        #region Methods
        public void UpdateProgress(float progress)
        {
            // The fraction is scaled by 98, so 0.5 shows 49 and 1.0 shows 98.
            this.SetupProgress.Value = progress * 98d;
        }
        #endregion
    }
}
