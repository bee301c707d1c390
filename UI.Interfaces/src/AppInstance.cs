/*
 * Decides once, on first use, whether the app runs packaged: true when Storage.MsixAppData returns
 * non-null.
 */
using Windows.Storage;

namespace UI.Interfaces
{
    public static class AppInstance
    {
        // Windows.ApplicationModel.Package.Current never throws AppContainer exception
        // So we have to track the state any other way.
        public static bool IsPackaged { get; } = Storage.MsixAppData() != null;
    }
}
