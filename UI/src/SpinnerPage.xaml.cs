/*
 * Page holding a read-only message, assigned before InitializeComponent is called.
 */
using System.Windows.Controls;

namespace UI
{
    public partial class SpinnerPage : Page
    {
        public string Message { get; }

        public SpinnerPage(string message)
        {
            Message = message;
            InitializeComponent();
        }
    }
}
