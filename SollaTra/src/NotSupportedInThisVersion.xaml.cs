/*
 * Shows a dialog that either blocks a capability the installed version lacks or warns about it.
 * The constructor sets the title from the registration id and product code, and stores the
 * capability text and warning flag. Window_Loaded later reads those fields to fill in the message,
 * so they must be set before the window loads.
 */
using System;
using System.Windows;

namespace SollaTra
{
    public partial class NotSupportedInThisVersion : Window
    {
        // parameter _capability is the feature we are trying to use.
        private string _capability = "";
        private bool _warning = false;
        public NotSupportedInThisVersion(string capability, bool warning)
        {
            InitializeComponent();
            _capability = capability;
            _warning = warning;
            // The checks run in order. A registration id below 1 is tested first, so an
            // unregistered user whose product code also matches still gets the trial title.
            if (!warning)
            {
                if (Common.Registration._PGregistrationid < 1)
                {
                    pageTitle.Text = "Not supported in Trial version";
                }
                else if (Common.Registration._PGexisProduct == "GOFRL")
                {
                    pageTitle.Text = "Not supported in GOFR light";
                }
                else
                {
                    pageTitle.Text = "Not supported in this version";
                }
            }
            else
            {
                if (Common.Registration._PGregistrationid < 1)
                {
                    pageTitle.Text = "Warning for Trial version";
                }
                else if (Common.Registration._PGexisProduct == "GOFRL")
                {
                    pageTitle.Text = "Warning for GOFR light";
                }
                else
                {
                    pageTitle.Text = "Warning";
                }
            }
        }

        public void Hyperlink_RequestNavigate(object sender,
            System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // UseShellExecute set to true lets the shell open the URI with the system's
                // default handler. Any failure to start it is caught and ignored.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            }
            catch (Exception) { }
            // Marking the event handled stops it from routing any further, whether or not the
            // launch succeeded.
            e.Handled = true;
        }

        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_warning)
            {
                // The program display name and the capability text are placed into the purchase
                // message.
                TBMessageToUser.Text = string.Format("{0} does not support {1}. To use this functionality please purchase the appropriate version of the product or the available upgrade.", Common.Registration._displayProgramName, _capability);
            }
            else
            {
                // In warning mode the capability text is the whole message, followed by ". ".
                TBMessageToUser.Text = string.Format("{0}. ", _capability);
            }
        }

        public void BTsaveandcloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
