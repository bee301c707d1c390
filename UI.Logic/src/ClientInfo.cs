/*
 * Immutable pair of a display size and a scale factor, both fixed by the constructor.
 */
using System.Windows;

namespace UI.Logic {
    public struct ClientInfo {
        public Size DisplaySize { get; }

        public float Scale { get; }

        public ClientInfo(Size size, float scale) {
            this.DisplaySize = size;
            this.Scale = scale;
        }
    }
}
