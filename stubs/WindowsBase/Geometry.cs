// Stand-in for the two value types of WPF's WindowsBase that Liquid.Server names through
// UI.Logic.InitialState and UI.Logic.ClientInfo, so that Server's members load in the test host.
// Only their data is here: no test path calls a member of theirs.
namespace System.Windows
{
    public struct Size
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
