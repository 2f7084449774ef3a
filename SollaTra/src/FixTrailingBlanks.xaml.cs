/*
 * Shows a dialog listing the given entries that have trailing blanks and reports the user's button
 * choice to subscribers of returnValue as a code string, then closes the window. The cancel button
 * sends "0", and the two other buttons send "1" and "2". The constructor only stores the list, and
 * the text is built from it when the window loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SollaTra
{
    /// <summary>
    /// Interaction logic for FixTrailingBlanks.xaml
    /// </summary>
    public partial class FixTrailingBlanks : Window
    {
        public event Action<string> returnValue;
        List<string> _listOfTrailingTexts;

        public FixTrailingBlanks(List<string> listOfTrailingTexts)
        {
            this.InitializeComponent();
            _listOfTrailingTexts = listOfTrailingTexts;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Entries are joined with a comma and no space, so ["a ", "b "] becomes "a ,b "
                // and the blanks stay visible in the message.
                LBwarningmessagecontent.Text = "These entries have trailing blanks: " + String.Join(",", _listOfTrailingTexts);
            }
            catch (Exception exception) { }
        }

        private void BTcancelButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The code is raised before Close, so subscribers handle the choice while this
                // window is still open.
                returnValue.Invoke("0");
                this.Close();
            }
            catch (Exception) { }
        }

        private void BTsaveandcloseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                returnValue.Invoke("1");

                this.Close();

            }
            catch (Exception exception) { }
        }


        private void  BTsaveandcontinuewithoutfixing (object sender, RoutedEventArgs e)
        {
            try
            {
                returnValue.Invoke("2");

                this.Close();

            }
            catch (Exception exception) { }
        }

    }
}
