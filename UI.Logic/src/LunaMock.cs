/*
 * Test double for ILuna that keeps device state in properties and lets callers drive it through
 * the Mock methods, each of which stores the new value and then raises the matching event.
 * MockPlugged chains the others: it clears the replug flag first, then reports the plug change,
 * and follows a plug with partial setup progress, or an unplug with loss of streamability and
 * progress reset to zero. The move methods switch the arrangement between left and right.
 */
using System;
using UI.Interfaces;

namespace UI.Logic {
    public class LunaMock : ILuna {
        public event EventHandler<bool> Plugged;
        public event EventHandler<bool> Streamable;
        public event EventHandler<bool> RetinaEnabled;
        public event EventHandler<LunaArrangement> ArrangementChanged;
        public event EventHandler<float> SetupProgressChanged;
        public event EventHandler<bool> ShouldReplugChanged;

        public bool IsPlugged { get; private set; }

        public bool IsStreamable { get; private set; }

        public bool IsRetinaEnabled { get; set; }

        public bool AllowDebugActions { get; private set; }

        public LunaArrangement Arrangement { get; private set; }

        public float SetupProgress { get; private set; }

        public bool ShouldReplug { get; private set; }

        public void MockPlugged(bool plugged) {
            // The replug flag is cleared before Plugged fires, so Plugged handlers already see
            // ShouldReplug as false.
            MockShouldReplug(false);
            this.IsPlugged = plugged;
            this.Plugged?.Invoke(this, plugged);

            if(plugged) {
                // A plug sets progress to 0.2 but leaves IsStreamable as it was; only
                // MockStreamable sets it true.
                MockSetupProgress(0.2f);
            } else {
                MockStreamable(false);
                MockSetupProgress(0);
            }
        }

        public void MockShouldReplug(bool shouldReplug) {
            this.ShouldReplug = shouldReplug;
            this.ShouldReplugChanged?.Invoke(this, shouldReplug);
        }

        public void MockSetupProgress(float progress) {
            this.SetupProgress = progress;
            this.SetupProgressChanged?.Invoke(this, this.SetupProgress);
        }

        public void MockStreamable(bool streamable) {
            this.IsStreamable = streamable;
            this.Streamable?.Invoke(this, streamable);
        }

        public void MoveLunaLeft() {
            this.Arrangement = LunaArrangement.Left;
            this.ArrangementChanged?.Invoke(this, this.Arrangement);
        }

        public void MoveLunaRight() {
            this.Arrangement = LunaArrangement.Right;
            this.ArrangementChanged?.Invoke(this, this.Arrangement);
        }
    }
}
