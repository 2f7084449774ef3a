/*
 * A WPF window that activates or deactivates this machine's product registration against a remote
 * service. On load it tests the connection, fetches any stored registration into
 * _thisRegistration, and only then makes itself the DataContext. setTitles then picks Activate or
 * Deactivate wording from Registration._PGregistrationid, and the main button handler reads that
 * wording back to choose between uploading the validated form and deactivating. A second button
 * requests an activation code by email. Long calls run on pool threads, status reaches the
 * bindings through the messageText, enableDisable and progressBarIndeterminate notifications, and
 * UI objects are touched through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Windows.Threading;
using System.Threading;

using System.Text.RegularExpressions;
using SollaTra.Common;

namespace SollaTra
{
    public partial class Register : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Kept from the constructor so that errors from the activation-code request go to its
        /// _errorHandler, and so that its setActiveStatus is called after activation or
        /// deactivation.
        /// </summary>
        public MainPage _mainPage;

        public Register(MainPage mp)
        {
            this.InitializeComponent();
            _mainPage = mp;
        }

        /// <summary>
        /// Public backing fields like this one and those below can be written directly, but that
        /// bypasses the property setter and raises no change notification.
        /// </summary>
        public Boolean _enableDisable = true;
        /// <summary>
        /// Raises PropertyChanged through UpdateProperty; it is assigned from pool threads in the
        /// handlers below as well as from the UI thread.
        /// </summary>
        public string messageText { get { return _messageText; } set { _messageText = value; UpdateProperty("messageText"); } }
        public Boolean enableDisable
        {
            get { return _enableDisable; }
            set { _enableDisable = value; 
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, new PropertyChangedEventArgs("enableDisable")); 
            }
        }

        public string _messageText = "";
        public Boolean _progressBarIndeterminate = false;
        public Boolean progressBarIndeterminate { get { return _progressBarIndeterminate; } set { _progressBarIndeterminate = value; PropertyChangedEventHandler handler = PropertyChanged; if (handler != null) handler(this, new PropertyChangedEventArgs("progressBarIndeterminate")); } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void UpdateProperty(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #region variables

        /// <summary>
        /// Holds the registration record shown and edited in the form; it is null until
        /// getRegistration assigns either the stored record or a blank one. As a dependency
        /// property it belongs to the UI thread, which is why every write below goes through a
        /// Dispatcher.
        /// </summary>
        public static readonly DependencyProperty seltevan_product_registrationProperty = DependencyProperty.Register("SeltevanRegistration.seltevan_product_registration", typeof(SeltevanRegistration.seltevan_product_registration), typeof(Register), new PropertyMetadata(null));
        public SeltevanRegistration.seltevan_product_registration _thisRegistration
        {
            get { return (SeltevanRegistration.seltevan_product_registration)GetValue(seltevan_product_registrationProperty); }
            set { SetValue(seltevan_product_registrationProperty, value); }
        }
        #endregion

        /// <summary>
        /// The form is disabled first, and DataContext is set only after getRegistration finishes,
        /// so the bindings start from the final registration and status values.
        /// </summary>
        public async void WindowLoaded(object sender, RoutedEventArgs e)
        {
            enableDisable = false;
            await getRegistration();
            DataContext = this;
        }

        /// <summary>
        /// Runs the connection test on a pool thread, then decides what to show in a continuation.
        /// The continuation also runs off the UI thread, because ContinueWith uses the default
        /// scheduler here. Awaiting the continuation's task brings execution back to the UI thread
        /// for hiding the progress bar and calling setTitles.
        /// </summary>
        public async Task getRegistration()
        {
            messageText = "Testing internet connection & registration";
            PBprogress.Visibility = Visibility.Visible;
            progressBarIndeterminate = true;

            await Task.Factory.StartNew(() =>
            {
                // The continuation treats a null result as no internet connection.
                Registration._MachineProductUsage = SeltevanWCFclass.test_and_reset_proxy_and_get_latest_version_with_machine(FingerPrint.Value(), "GOFR", "sampleuser", Registration._assemblyVersion, Registration._PGexiskey);

            }).ContinueWith((ret) =>
            {
                if (Registration._MachineProductUsage == null)
                {
                    messageText = "No internet connection available, please check and try again.";   
                }
                else
                {
                    // Waited on synchronously inside the continuation, so
                    // Registration._registration is read only after this call has completed.
                    Registration.set_version(true).Wait();

                    // With no stored registration, a blank record is bound so the form fields have
                    // something to edit. Otherwise the stored record is bound and its email is
                    // copied into TBemail2, the box that validateInput compares against TBemail1.
                    if (Registration._registration == null)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            _thisRegistration = new SeltevanRegistration.seltevan_product_registration();
                        });
                        messageText = string.Format("Go to {0} to purchase", "www.product-home.example");
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                        {
                            _thisRegistration = Registration._registration;
                            TBemail2.Text = _thisRegistration.email_address;
                        });
                        messageText = "";
                    }

                    // enableDisable stays false, leaving the form disabled, when no connection was
                    // found or when the registration is a site license.
                    if (!Registration._isThisAsiteLicense) enableDisable = true;

                }
            
                progressBarIndeterminate = false;
            });

            PBprogress.Visibility = Visibility.Collapsed;
            setTitles();
        }
        /// <summary>
        /// Chooses the wording from Registration._PGregistrationid: 0 gives Activate, any positive
        /// id gives Deactivate, and a negative id leaves the current texts unchanged.
        /// ActivateClicked relies on the button text set here to pick its action.
        /// </summary>
        public void setTitles()
        {
            if (Registration._PGregistrationid == 0)
            {
                pageTitle.Text = "Activate";
                LBactivateDeactivate.Content = "Instructions: Please enter the information below, click ACTIVATE";
                BTactivateDeactivate.Content = "Activate";
            }
            else if (Registration._PGregistrationid > 0)
            {
                pageTitle.Text = "Deactivate";
                LBactivateDeactivate.Content = "Instructions: click DEACTIVATE button below to deactivate";
                 BTactivateDeactivate.Content = "Deactivate";
            }
            else
            {
            }
        }

        #region Commands

        /// <summary>
        /// Opens the purchase page through the shell, which uses the default browser. If starting
        /// the process throws, the site is named in a message box instead.
        /// </summary>
        public void BuButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo("http://www.product-home.example/Home/Purchase") { UseShellExecute = true });
            }
            catch (Exception)
            {
                MessageBox.Show("Please go to: www.product-home.example to purchase!");
            }
        }

        /// <summary>
        /// Asks for input through CustomDialog and, if the dialog returns true, passes the response
        /// to Registration.getDomainSerialNumber on a pool thread. Only the exact string "ok"
        /// counts as success. An exception leaves result empty, so that case also ends in the
        /// failure message box.
        /// </summary>
        private async void GetMyActivationCodeClicked(object sender, RoutedEventArgs e)
        {
            var dialog = new CustomDialog();
            PBprogress.Visibility = Visibility.Visible;
            var result = "";
            var responseText = "";

                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    
                    responseText = dialog.ResponseText;
                    await Task.Factory.StartNew(() =>
                    {
                        enableDisable = false;
                        progressBarIndeterminate = true;
                        messageText = "Please wait, updating...";

                        try
                        {
                            result = Registration.getDomainSerialNumber(responseText);
                        }
                        catch (Exception ex)
                        {
                            // The error is logged through the main page. The status text set next
                            // is cleared again by the continuation, so the user learns of the
                            // failure from the message box.
                            _mainPage._errorHandler(ex.Message, ex, new StackTrace(true));
                            messageText = "Error retrieving your domain code - please check your email and try again";

                        }
                    }).ContinueWith((ret) =>
                    {
                        enableDisable = true;
                        progressBarIndeterminate = false;
                        messageText = "";

                        if (result == "ok")
                        {
                            MessageBox.Show("Your activation serial number has been sent to your email address.");
                        }
                        else
                        {
                            MessageBox.Show("We were unable to retrieve your domain serial number.  Please check your email and try again or contact your companys system administrator");
                        }

                    });

                    PBprogress.Visibility = Visibility.Collapsed;
                    setTitles();
                }
            }

        /// <summary>
        /// Works in both directions, with the button text deciding whether to activate or
        /// deactivate. It needs a live proxy and validates on the UI thread before leaving it. It
        /// closes the window once deactivation has succeeded or a positive registration id exists.
        /// </summary>
        public async void ActivateClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                enableDisable = false;
                var deactivateSuccess = false;

                //we may have a situation where we ge tto this point but still don't have an internet connection
                // in this case we can still activate, so we test specifically for proxy here
                SeltevanWCFclass.test_and_reset_proxy();
                if (SeltevanWCFclass.proxy != null)
                {
                    PBprogress.Visibility = Visibility.Visible;
                    // This test is case-sensitive: "Activate" matches, while "Deactivate" does
                    // not, because its inner "activate" is lower case.
                    var activate = BTactivateDeactivate.Content.ToString().Contains("Activate");

                     // Called here, before the pool task starts, because it reads and writes text
                     // boxes that only the UI thread may touch.
                     var validatemyInput = validateInput();
                        await Task.Factory.StartNew(() =>
                        {
                            enableDisable = false;
                            progressBarIndeterminate = true;

                            if (activate)
                            {
                                if (validatemyInput)
                                {
                                    messageText = "Uploading registration - please wait";


                                    // update serial number
                                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                                        // Runs on the UI thread while the pool task blocks on Wait
                                        // until it is done. A non-empty field already in the
                                        // record is kept and not replaced by the text box value;
                                        // only empty fields are filled from the boxes. The upload
                                        // is also waited on here, so the id check below sees its
                                        // outcome.
                                        _thisRegistration.seltevan_key = String.IsNullOrEmpty(_thisRegistration.seltevan_key) ? TBserialNumber.Text : _thisRegistration.seltevan_key;
                                        _thisRegistration.email_address = String.IsNullOrEmpty(_thisRegistration.email_address) ? TBemail1.Text : _thisRegistration.email_address;
                                        _thisRegistration.first_name = String.IsNullOrEmpty(_thisRegistration.first_name) ? TBfirstName.Text : _thisRegistration.first_name;
                                        _thisRegistration.last_name = String.IsNullOrEmpty(_thisRegistration.last_name) ? TBlastName.Text : _thisRegistration.last_name;
                                        Registration.upload_registration(_thisRegistration, true, false).Wait();
                                    }
                                    )).Wait();

                                    // A zero or negative id after the upload is treated as a
                                    // failed activation.
                                    if (Registration._PGregistrationid <= 0)
                                    {
                                        messageText = "There was an error activating your product";
                                    }
                                }


                            }
                            else
                            {
                                messageText = "Deauthorizing - please wait";
                                // deactivateSuccess is captured by the lambda and read after the
                                // await to decide whether to close the window.
                                deactivateSuccess = Registration.deactivate(true);
                                if (!deactivateSuccess)
                                {
                                    messageText = "There was an error deactivating your product";
                                }

                            }

                        }).ContinueWith((ret) =>
                        {
                            enableDisable = true;
                            progressBarIndeterminate = false;
                          
                        });

                    // Refreshes the wording from the id left behind by the upload or deactivation,
                    // then lets the main page update its own status.
                    setTitles();
                     _mainPage.setActiveStatus();

                     PBprogress.Visibility = Visibility.Collapsed;

                     // This is also true after an activation that left a positive registration id.
                     if (deactivateSuccess || Registration._PGregistrationid > 0)
                     {
                         this.Close();
                     }
                }
                else
                    messageText = "No internet connection!";

                enableDisable = true;
            }
            catch (Exception ex) { OFDRerrors.error_handler(ex.Message, ex, new StackTrace(true)); }
        }

        /// <summary>
        /// Trims all five boxes in place, then checks the fields in order and stops at the first
        /// failure. On a failure it sets messageText, queues focus to that box and returns false.
        /// Focus is queued at ApplicationIdle priority so it happens after pending dispatcher work.
        /// It returns true only when every check passes, and then it clears messageText.
        /// </summary>
        public Boolean validateInput()
        {
            Boolean success = true;
            TBserialNumber.Text = TBserialNumber.Text.Trim();
            TBfirstName.Text = TBfirstName.Text.Trim();
            TBlastName.Text = TBlastName.Text.Trim();
            TBemail1.Text = TBemail1.Text.Trim();
            TBemail2.Text = TBemail2.Text.Trim();


            if (String.IsNullOrEmpty(TBserialNumber.Text.Trim()) || TBserialNumber.Text.Contains(" "))
            {
                messageText = "Please enter a valid serial number with no blanks.";
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate { TBserialNumber.Focus(); }));
                return false;
            }
            else if (String.IsNullOrEmpty(TBfirstName.Text.Trim()))
            {
                messageText = "Please enter first name";
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate { TBfirstName.Focus(); }));
                return false;
            }
            else if (String.IsNullOrEmpty(TBlastName.Text.Trim()))
            {
                messageText = "Please enter last name";
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate { TBlastName.Focus(); }));
                return false;
            }
            else
            {
                string pattern = "^[a-zA-Z][\\w\\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]\\.[a-zA-Z][a-zA-Z\\.]*[a-zA-Z]$";
                var m = System.Text.RegularExpressions.Regex.Match(TBemail1.Text.Trim(), pattern);
                if (String.IsNullOrEmpty(TBemail1.Text.Trim()) | !m.Success)
                {
                    messageText = "Please enter a valid email address.";
                    Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate { TBemail1.Focus(); }));
                    return false;
                }
                else if (TBemail1.Text.Trim() != TBemail2.Text.Trim())
                {
                    messageText = "Please verify email: they must be the same!";
                    Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(delegate { TBemail2.Focus(); }));
                    return false;
                }
                else
                {
                    messageText = "";
                    return success;
                }
            }
        }
        #endregion


        /// <summary>
        /// Passes the file name of the activation help topic to Util.showhelp.
        /// </summary>
        public void globalHelp_Click(object sender, RoutedEventArgs e)
        {
            Util.showhelp("Activating and Deactivating.htm"); 
        }
    }
}
