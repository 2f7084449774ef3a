/*
 * Shows one of three numbered help messages in a dialog. The number given to the constructor is
 * kept and read at three points: on load it picks which resource text goes into a shared help
 * sentence, the don't-show-again box hands it on, and the help button uses it to choose a help
 * page.
 */
using System;
using System.Windows;

namespace SollaTra
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Set once in the constructor; messages 1 to 3 have text and any other number closes the
        /// window on load.
        /// </summary>
        private int _messageNumber;

        public MessageWindow(int messageNumber)
        {
            InitializeComponent();

            _messageNumber= messageNumber;
        }

        private void BTsaveandcloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Only the resource text differs between the cases; for example, 2 puts g2 in front of
            // the shared help sentence.
            switch (_messageNumber)
            {
                case 1:
                    TBMessageToUser.Text = String.Format("{0} For more help click on the help button (?) or email: {1} - we'll be happy to help!",
                        Properties.Resources.g1,

                        "support@example.com"
                        );
                    break;
                case 2:
                    TBMessageToUser.Text = String.Format("{0} For more help click on the help button (?) or email: {1} - we'll be happy to help!",
                        Properties.Resources.g2,

                        "support@example.com"
                              );
                    break;
                case 3:
                    TBMessageToUser.Text = String.Format("{0} For more help click on the help button (?) or email: {1} - we'll be happy to help!",
                        Properties.Resources.g3,

                        "support@example.com"
                              );
                    break;

                default:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Hands the current message number to dontShowHelpMessage, then closes the dialog.
        /// </summary>
        private void CBdontshowagain_Click(object sender, RoutedEventArgs e)
        {
            Common.Util.dontShowHelpMessage(_messageNumber);
            Close();
        }

        private void BTremoveMetadataHelp(object sender, RoutedEventArgs e)
        {
            try
            {
                // Messages 1 and 2 each open their own help page, while message 3 and all others
                // do nothing. Any exception from showhelp is swallowed, so the dialog stays open.
                switch (_messageNumber)
                {
                    case 1:
                       Common.Util.showhelp("Remove Metadata.htm");
                        break;
                    case 2:
                        Common.Util.showhelp("PDF Conversion.htm");
                        break;

                }

            }
            catch (Exception)
            {
            }
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
        }
    }
}
