/*
 * Supplies the app's identity, update fallback, onboarding flags, Luna state and theme as
 * LiquidApp overrides; all are fixed values except Luna, which reads shared server state on every
 * access.
 */
namespace LunaDisplay
{
    using UI.Interfaces;
    using UI.Logic;
    using UI.Themes;
    using Liquid;

    public partial class App : LiquidApp
    {
        public override BundleID BundleID
        {
            get;
        } = new BundleID()
        {
            Qualifier = "com",
            Organization = "garderix",
            Application = "LunaDisplay",
        };

        public override bool AllowsStargateUI
        {
            get;
        } = false;


        protected override string FallbackUpdatesURL
        {
            get;
        } = "https://updates.example/builds/rust/updates/luna.appinstaller";


        /// Determines if we should use our custom luna style boarding.
        public override bool UseLunaStyleBoarding
        {
            get;
        } = true;

        /// <summary>
        /// The as cast yields null instead of throwing when GlobalState is not an ILuna.
        /// </summary>
        public override ILuna Luna => Server.GlobalState as ILuna;

        protected override void InitUI()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each call builds a new theme from the app's Version.
        /// </summary>
        protected override IUITheme GetTheme()
        {
            return new LunaDisplay(this.Version);
        }
    }
}
