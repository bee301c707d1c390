/*
 * Page that stores a fixed message, set before InitializeComponent runs.
 */
using System.Windows.Controls;

namespace UI
{
    public partial class SimpleSuccessPage : Page
    {
        public string Message { get; }

        public SimpleSuccessPage(string message)
        {
            Message = message;
            InitializeComponent();
        }
    }
}
