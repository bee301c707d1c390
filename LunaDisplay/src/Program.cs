/*
 * Entry point that runs App inside a try block, so any exception escaping Run is reported to
 * Sentry and logged before Main returns.
 */
namespace LunaDisplay
{
    using System;
    using Sentry;
    using Liquid;

    class Program
    {
        /// <summary>
        /// WPF requires its UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Initialize the Sentry Client once per application.
            var sentry = new SentryClient(new SentryOptions
            {
                // This DSN is associated with the Luna project in Sentry
                Dsn = "https://examplePublicKey@sentry.example/0",
            });

            try
            {
                var app = new App();
                app.Run();
            }
            catch (Exception exception)
            {
                sentry.CaptureException(exception);
                // Waiting at most five seconds keeps a stalled upload from hanging shutdown.
                sentry.FlushAsync(TimeSpan.FromSeconds(5)).Wait(); // Makes sure the event is sent before we exit.

                Logger.ErrorMessage($"Caught unhandled exception: {exception}");
            }
        }
    }
}
