/*
 * Device-state contract for the UI: each state pairs a getter with an event carrying the new
 * value, so the UI can read the current state once and then follow changes. The Mock methods take
 * values for the same states as plugged, streamable, replug and setup progress, next to the
 * AllowDebugActions flag.
 */
using System;

namespace UI.Interfaces
{
    /// <summary>
    /// Represents state controllable by the UI.
    /// </summary>
    public interface ILuna
    {
        bool AllowDebugActions { get; }

        void MockStreamable(bool streamable);

        void MockPlugged(bool plugged);

        void MockShouldReplug(bool shouldReplug);

        void MockSetupProgress(float progress);


        bool IsPlugged { get; }
        event EventHandler<bool> Plugged;

        bool IsStreamable { get; }
        event EventHandler<bool> Streamable;

        /// <summary>
        /// The only state with a setter; RetinaEnabled carries its new value.
        /// </summary>
        bool IsRetinaEnabled { get; set; }
        event EventHandler<bool> RetinaEnabled;

        LunaArrangement Arrangement { get; }
        event EventHandler<LunaArrangement> ArrangementChanged;

        void MoveLunaLeft();
        void MoveLunaRight();


        /// <summary>
        /// Between 0.0 and 1.0.
        /// </summary>
        float SetupProgress { get; }
        bool ShouldReplug { get; }
        event EventHandler<float> SetupProgressChanged;
        event EventHandler<bool> ShouldReplugChanged;
    }
}
