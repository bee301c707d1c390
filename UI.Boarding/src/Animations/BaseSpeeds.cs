namespace UI.Boarding.Animations
{
    /// <summary>
    /// Base speed of each setup step, in seconds; Defaults scales its delays and durations by
    /// these when it loads.
    /// </summary>
    public static class BaseSpeeds
    {
        public static double QuoteSpeed = 1;
        public static double SetupSpeed = 1;
        public static double GetAppSpeed = 1;
        public static double ConnectSpeed = 1;
        public static double ManualWiFiSpeed = 1;
        public static double DepsInstallationSpeed = 1;
    }
}
