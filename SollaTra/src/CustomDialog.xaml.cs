using System.Windows;

namespace SollaTra
{
    /// <summary>
    /// Asks for the email address of a site licence.
    /// </summary>
    public partial class CustomDialog : Window
    {
        public CustomDialog()
        {
            InitializeComponent();
        }

        public string ResponseText
        {
            get { return TBresponse.Text; }
        }

        public void BTokClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
