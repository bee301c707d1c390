using UI.Interfaces;

namespace LiquidBridge
{
    /// <summary>
    /// Progress events from the dependency installer, from start through per-package results to the
    /// final outcome.
    /// </summary>
    public enum DepInstallerEventType
    {
        Started,             // All deps need to be installed
        StartedPkgInstall,   // For a dependency being installed
        FinishedPkgInstall,  // For a dependency being installed
        FailedPkgInstall,    // For a dependency that failed to install
        Finished,            // All deps are installed
        FinishedNeedsReboot, // The app needs to be restarted
        UserCancelled,       // The user cancelled the install
        /// <summary>
        /// The installer's helper could not be reached, so no install ran.
        /// </summary>
        FailedToConnectToHelper
    }
}
