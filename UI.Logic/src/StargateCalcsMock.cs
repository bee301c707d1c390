/*
 * Mock IStargateCalcs that derives rectangles only from the client size given at construction:
 * FullscreenRect fits the client's aspect ratio to the monitor width and centres it vertically,
 * and ZoomedClientRect scales the client by monitor scale and inverse zoom, then centres it.
 */
using System;
using UI.Interfaces;

namespace UI.Logic {
    public class StargateCalcsMock : IStargateCalcs {
        private System.Windows.Size ClientSize { get; }

        public StargateCalcsMock(System.Windows.Size clientSize) {
            this.ClientSize = clientSize;
        }

        public System.Windows.Rect FullscreenRect(System.Windows.Size monitorSize) {
            double scale = this.ClientSize.Height / this.ClientSize.Width;

            // Example: a 1600x1000 client gives ratio 0.625, so on a 1920x1080 monitor the rect is
            // 1920x1200 at Y = round(-(1200 - 1080) / 2) = -60.
            System.Windows.Size size = new System.Windows.Size(monitorSize.Width, (monitorSize.Width * scale));
            return new System.Windows.Rect(
                new System.Windows.Point(0, Math.Round(-(size.Height - monitorSize.Height) / 2)),
                size
            );
        }

        public System.Windows.Rect ZoomedClientRect(System.Windows.Size monitorSize, System.Windows.Point monitorScale, float zoom) {
            // Example: zoom 2 gives multiplier 0.5, so a 1600x1000 client at scale 1 becomes
            // 800x500, placed on a 1920x1080 monitor at (560, 290).
            float multiplier = 1 / zoom;

            System.Windows.Size size = new System.Windows.Size(this.ClientSize.Width * monitorScale.X * multiplier, this.ClientSize.Height * monitorScale.Y * multiplier);
            return new System.Windows.Rect(
                new System.Windows.Point(Math.Ceiling((monitorSize.Width - size.Width) / 2), Math.Ceiling((monitorSize.Height - size.Height) / 2)),
                size
            );
        }
    }
}
