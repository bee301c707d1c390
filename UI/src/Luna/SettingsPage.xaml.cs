/*
 * A page with two groups of option buttons: Left, Right and Custom arrangement, and retina
 * disabled or enabled. UpdateUI paints the current choice in each group with the active fill, the
 * active content brush and the active icon colorizer, and paints the other buttons with the
 * regular ones. The icon Images live inside each button's template, so they are looked up on
 * Loaded. ILuna events and the retina clicks repaint by calling UpdateUI. Arrangement clicks only
 * ask LunaRef to move and leave the repaint to the ArrangementChanged event.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UI.Effects;
using UI.Interfaces;

namespace UI.Luna
{
    /// <summary>
    /// Logique d'interaction pour SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : Page
    {
        #region UI Colors support
        /// <summary>
        /// These are resolved from the application resources when the type is first used, so the
        /// keys must exist by then. A missing key gives null, and the colorizer initializers below
        /// then throw.
        /// </summary>
        private static readonly SolidColorBrush RegularContentBrush = (SolidColorBrush)Application.Current.Resources["UI.Luna.SettingsRegularContentBrush"];
        private static readonly SolidColorBrush RegularFillBrush = (SolidColorBrush)Application.Current.Resources["UI.Luna.SettingsRegularFillBrush"];
        private static readonly SolidColorBrush ActiveContentBrush = (SolidColorBrush)Application.Current.Resources["UI.Luna.SettingsActiveContentBrush"];
        private static readonly SolidColorBrush ActiveFillBrush = (SolidColorBrush)Application.Current.Resources["UI.Luna.SettingsActiveFillBrush"];
        #endregion

        #region IconTemplateName support
        /// <summary>
        /// The name of the Image element that each button's template must contain.
        /// </summary>
        private string IconTemplateName { get; } = "Icon";
        #endregion

        #region LeftArrangementIcon support
        private Image LeftArrangementIcon { get; set; }
        #endregion

        #region RightArrangementIcon support
        private Image RightArrangementIcon { get; set; }
        #endregion
        #region CustomArrangementIcon support
        private Image CustomArrangementIcon { get; set; }
        #endregion
        #region RetinaDisabledIcon support
        private Image RetinaDisabledIcon { get; set; }
        #endregion

        #region RetinaEnabledIcon support
        private Image RetinaEnabledIcon { get; set; }
        #endregion

        #region RegularContentColorizer support
        /// <summary>
        /// Two effect instances per page, each assigned to several icons at once. Their colours
        /// come from the content brushes, so each icon is tinted like its button's text.
        /// </summary>
        private readonly ColorizeEffect RegularContentColorizer = new ColorizeEffect {
            NewColor = RegularContentBrush.Color
        };
        #endregion

        #region ActiveContentColorizer support
        private readonly ColorizeEffect ActiveContentColorizer = new ColorizeEffect {
            NewColor = ActiveContentBrush.Color
        };
        #endregion

        #region LunaRef support
        private ILuna LunaRef { get; }
        #endregion

        #region Constructor
        public SettingsPage(ILuna luna)
        {
            this.LunaRef = luna;
            this.Loaded += this.SettingsPage_Loaded;
            this.InitializeComponent();
        }
        #endregion

        #region Methods
        private void SettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            // grab refs to the icon images by fetching the parent control's visual template for named elements
            this.LeftArrangementIcon = this.LeftArrangementButton.Template.FindName(this.IconTemplateName,
                this.LeftArrangementButton) as Image;
            this.RightArrangementIcon = this.RightArrangementButton.Template.FindName(this.IconTemplateName,
                this.RightArrangementButton) as Image;
            this.CustomArrangementIcon = this.CustomArrangementButton.Template.FindName(this.IconTemplateName,
                this.CustomArrangementButton) as Image;
            this.RetinaDisabledIcon = this.RetinaDisabledButton.Template.FindName(this.IconTemplateName,
                this.RetinaDisabledButton) as Image;
            this.RetinaEnabledIcon = this.RetinaEnabledButton.Template.FindName(this.IconTemplateName,
                this.RetinaEnabledButton) as Image;

            // The subscriptions are made after the icons are found, because the UpdateUI calls
            // these events trigger depend on those fields.
            if (!(this.LunaRef is null))
            {
                this.LunaRef.RetinaEnabled += this.LunaRef_RetinaEnabled;
                this.LunaRef.ArrangementChanged += this.LunaRef_ArrangementChanged;
            }
            this.UpdateUI();
        }

        private void LunaRef_ArrangementChanged(object sender, LunaArrangement e)
        {
            // Invoke moves the repaint onto the page's thread and blocks the raising thread until
            // it finishes.
            Dispatcher.Invoke(new Action(() => {
                this.UpdateUI();
            }));
        }

        private void LunaRef_RetinaEnabled(object sender, bool e)
        {
            Dispatcher.Invoke(new Action(() => {
                this.UpdateUI();
            }));
        }

        private void CustomClick(object sender, RoutedEventArgs e)
        {
            // Opens the Windows display settings through the ms-settings URI scheme. The
            // arrangement is not changed here.
            Process.Start("explorer.exe", "ms-settings:display");
        }

        private void RetinaEnabled_Click(object sender, RoutedEventArgs e)
        {
            // The repaint runs straight after the property is set, without waiting for the
            // RetinaEnabled event, which repaints again if it is raised.
            this.LunaRef.IsRetinaEnabled = true;
            this.UpdateUI();
        }

        private void RetinaDisabled_Click(object sender, RoutedEventArgs e)
        {
            this.LunaRef.IsRetinaEnabled = false;
            this.UpdateUI();
        }

        private void LeftArrangementButton_Click(object sender, RoutedEventArgs e)
        {
            // This handler does not repaint. The highlight changes only when UpdateUI runs, for
            // example on ArrangementChanged.
            this.LunaRef.MoveLunaLeft();
        }

        private void RightArrangementButton_Click(object sender, RoutedEventArgs e)
        {
            this.LunaRef.MoveLunaRight();
        }

        /// <summary>
        /// Each group highlights the current choice and resets every other button in the group.
        /// Every branch sets all three arrangement buttons, so no highlight from an earlier state
        /// is left behind.
        /// </summary>
        private void UpdateUI()
        {
            switch (this.LunaRef.Arrangement)
            {
                case LunaArrangement.Left:
                    this.LeftArrangementButton.Background = ActiveFillBrush;
                    this.LeftArrangementButton.Foreground = ActiveContentBrush;
                    this.LeftArrangementIcon.Effect = ActiveContentColorizer;
                    this.RightArrangementButton.Background = this.CustomArrangementButton.Background = RegularFillBrush;
                    this.RightArrangementButton.Foreground = this.CustomArrangementButton.Foreground = RegularContentBrush;
                    this.RightArrangementIcon.Effect = this.CustomArrangementIcon.Effect = RegularContentColorizer;
                    break;
                case LunaArrangement.Right:
                    this.RightArrangementButton.Background = ActiveFillBrush;
                    this.RightArrangementButton.Foreground = ActiveContentBrush;
                    this.RightArrangementIcon.Effect = ActiveContentColorizer;
                    this.LeftArrangementButton.Background = this.CustomArrangementButton.Background = RegularFillBrush;
                    this.LeftArrangementButton.Foreground = this.CustomArrangementButton.Foreground = RegularContentBrush;
                    this.LeftArrangementIcon.Effect = this.CustomArrangementIcon.Effect = RegularContentColorizer;
                    break;
                // Custom highlights no button, not even the Custom button itself. A value outside
                // these three cases leaves the arrangement buttons as they were.
                case LunaArrangement.Custom:
                    this.CustomArrangementButton.Background = this.LeftArrangementButton.Background = this.RightArrangementButton.Background = RegularFillBrush;
                    this.CustomArrangementButton.Foreground = this.LeftArrangementButton.Foreground = this.RightArrangementButton.Foreground = RegularContentBrush;
                    this.CustomArrangementIcon.Effect = this.LeftArrangementIcon.Effect = this.RightArrangementIcon.Effect = RegularContentColorizer;
                    break;
            }
            // Returning here skips the disabled-state painting below, so only one retina branch
            // paints.
            if (this.LunaRef.IsRetinaEnabled)
            {
                this.RetinaDisabledButton.Background = RegularFillBrush;
                this.RetinaDisabledButton.Foreground = RegularContentBrush;
                this.RetinaDisabledIcon.Effect = RegularContentColorizer;
                this.RetinaEnabledButton.Background = ActiveFillBrush;
                this.RetinaEnabledButton.Foreground = ActiveContentBrush;
                this.RetinaEnabledIcon.Effect = ActiveContentColorizer;
                return;
            }
            this.RetinaDisabledButton.Background = ActiveFillBrush;
            this.RetinaDisabledButton.Foreground = ActiveContentBrush;
            this.RetinaDisabledIcon.Effect = ActiveContentColorizer;
            this.RetinaEnabledButton.Background = RegularFillBrush;
            this.RetinaEnabledButton.Foreground = RegularContentBrush;
            this.RetinaEnabledIcon.Effect = RegularContentColorizer;
        }
        #endregion
    }
}
