using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace SollaTra.SeltevanRegistration
{
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class SeltevanRegistrationClient : ClientBase<ISeltevanRegistration>, ISeltevanRegistration
    {
        #region Constructors

        public SeltevanRegistrationClient()
        {
        }

        public SeltevanRegistrationClient(string endpointConfigurationName) : base(SeltevanRegistrationEndpoints.Binding(endpointConfigurationName), SeltevanRegistrationEndpoints.Address(endpointConfigurationName))
        {
        }

        public SeltevanRegistrationClient(string endpointConfigurationName, string remoteAddress) : base(SeltevanRegistrationEndpoints.Binding(endpointConfigurationName), new EndpointAddress(remoteAddress))
        {
        }

        public SeltevanRegistrationClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(SeltevanRegistrationEndpoints.Binding(endpointConfigurationName), remoteAddress)
        {
        }

        public SeltevanRegistrationClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_supportDelegate;
        private EndOperationDelegate onEndSeltevanWS_supportDelegate;
        private SendOrPostCallback onSeltevanWS_supportCompletedDelegate;

        public event EventHandler<SeltevanWS_supportCompletedEventArgs> SeltevanWS_supportCompleted;

        public string SeltevanWS_support(string message, string email)
        {
            return base.Channel.SeltevanWS_support(message, email);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BeginSeltevanWS_support(string message, string email, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_support(message, email, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string EndSeltevanWS_support(IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_support(result);
        }

        private IAsyncResult OnBeginSeltevanWS_support(object[] inValues, AsyncCallback callback, object asyncState)
        {
            string message = (string)inValues[0];
            string email = (string)inValues[1];
            return this.BeginSeltevanWS_support(message, email, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_support(IAsyncResult result)
        {
            string retVal = this.EndSeltevanWS_support(result);
            return new object[] { retVal };
        }

        private void OnSeltevanWS_supportCompleted(object state)
        {
            if (SeltevanWS_supportCompleted != null)
            {
                InvokeAsyncCompletedEventArgs e = (InvokeAsyncCompletedEventArgs)state;
                SeltevanWS_supportCompleted(this, new SeltevanWS_supportCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_supportAsync(string message, string email)
        {
            this.SeltevanWS_supportAsync(message, email, null);
        }

        public void SeltevanWS_supportAsync(string message, string email, object userState)
        {
            if (this.onBeginSeltevanWS_supportDelegate == null)
            {
                this.onBeginSeltevanWS_supportDelegate = new BeginOperationDelegate(OnBeginSeltevanWS_support);
            }

            if (this.onEndSeltevanWS_supportDelegate == null)
            {
                this.onEndSeltevanWS_supportDelegate = new EndOperationDelegate(OnEndSeltevanWS_support);
            }

            if (this.onSeltevanWS_supportCompletedDelegate == null)
            {
                this.onSeltevanWS_supportCompletedDelegate = new SendOrPostCallback(OnSeltevanWS_supportCompleted);
            }

            base.InvokeAsync(this.onBeginSeltevanWS_supportDelegate, new object[] { message, email }, this.onEndSeltevanWS_supportDelegate, this.onSeltevanWS_supportCompletedDelegate, userState);
        }

        #endregion
        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_support2Delegate;
        private EndOperationDelegate onEndSeltevanWS_support2Delegate;
        private SendOrPostCallback onSeltevanWS_support2CompletedDelegate;

        public event EventHandler<SeltevanWS_support2CompletedEventArgs> SeltevanWS_support2Completed;

        public string SeltevanWS_support2(string message)
        {
            return base.Channel.SeltevanWS_support2(message);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BeginSeltevanWS_support2(string message, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_support2(message, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string EndSeltevanWS_support2(IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_support2(result);
        }

        private IAsyncResult OnBeginSeltevanWS_support2(object[] inValues, AsyncCallback callback, object asyncState)
        {
            string message = (string)inValues[0];
            return this.BeginSeltevanWS_support2(message, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_support2(IAsyncResult result)
        {
            string retVal = this.EndSeltevanWS_support2(result);
            return new object[] { retVal };
        }

        private void OnSeltevanWS_support2Completed(object state)
        {
            if (SeltevanWS_support2Completed != null)
            {
                InvokeAsyncCompletedEventArgs e = (InvokeAsyncCompletedEventArgs)state;
                SeltevanWS_support2Completed(this, new SeltevanWS_support2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_support2Async(string message)
        {
            this.SeltevanWS_support2Async(message, null);
        }

        public void SeltevanWS_support2Async(string message, object userState)
        {
            if (this.onBeginSeltevanWS_support2Delegate == null)
            {
                this.onBeginSeltevanWS_support2Delegate = new BeginOperationDelegate(OnBeginSeltevanWS_support2);
            }

            if (this.onEndSeltevanWS_support2Delegate == null)
            {
                this.onEndSeltevanWS_support2Delegate = new EndOperationDelegate(OnEndSeltevanWS_support2);
            }

            if (this.onSeltevanWS_support2CompletedDelegate == null)
            {
                this.onSeltevanWS_support2CompletedDelegate = new SendOrPostCallback(OnSeltevanWS_support2Completed);
            }

            base.InvokeAsync(this.onBeginSeltevanWS_support2Delegate, new object[] { message }, this.onEndSeltevanWS_support2Delegate, this.onSeltevanWS_support2CompletedDelegate, userState);

        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBegintest_wcf_serviceDelegate;
        private EndOperationDelegate onEndtest_wcf_serviceDelegate;
        private SendOrPostCallback ontest_wcf_serviceCompletedDelegate;

        public event EventHandler<test_wcf_serviceCompletedEventArgs> test_wcf_serviceCompleted;

        public string test_wcf_service(string value)
        {
            return base.Channel.test_wcf_service(value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult Begintest_wcf_service(string value, AsyncCallback callback, object asyncState)
        {
            return base.Channel.Begintest_wcf_service(value, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Endtest_wcf_service(IAsyncResult result)
        {
            return base.Channel.Endtest_wcf_service(result);
        }

        private IAsyncResult OnBegintest_wcf_service(object[] inValues, AsyncCallback callback, object asyncState)
        {
            string value = (string)inValues[0];
            return this.Begintest_wcf_service(value, callback, asyncState);
        }

        private object[] OnEndtest_wcf_service(IAsyncResult result)
        {
            string retVal = this.Endtest_wcf_service(result);
            return new object[] { retVal };
        }

        private void Ontest_wcf_serviceCompleted(object state)
        {
            if (test_wcf_serviceCompleted != null)
            {
                InvokeAsyncCompletedEventArgs e = (InvokeAsyncCompletedEventArgs)state;
                test_wcf_serviceCompleted(this, new test_wcf_serviceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void test_wcf_serviceAsync(string value)
        {
            this.test_wcf_serviceAsync(value, null);
        }

        public void test_wcf_serviceAsync(string value, object userState)
        {
            if (this.onBegintest_wcf_serviceDelegate == null)
            {
                this.onBegintest_wcf_serviceDelegate = new BeginOperationDelegate(OnBegintest_wcf_service);
            }

            if (this.onEndtest_wcf_serviceDelegate == null)
            {
                this.onEndtest_wcf_serviceDelegate = new EndOperationDelegate(OnEndtest_wcf_service);
            }

            if (this.ontest_wcf_serviceCompletedDelegate == null)
            {
                this.ontest_wcf_serviceCompletedDelegate = new SendOrPostCallback(Ontest_wcf_serviceCompleted);
            }

            base.InvokeAsync(this.onBegintest_wcf_serviceDelegate, new object[] { value }, this.onEndtest_wcf_serviceDelegate, this.ontest_wcf_serviceCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBegingetLatestVersionDelegate;
        private EndOperationDelegate onEndgetLatestVersionDelegate;
        private SendOrPostCallback ongetLatestVersionCompletedDelegate;

        public event EventHandler<getLatestVersionCompletedEventArgs> getLatestVersionCompleted;

        public string getLatestVersion(string value)
        {
            return base.Channel.getLatestVersion(value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BegingetLatestVersion(string value, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BegingetLatestVersion(value, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string EndgetLatestVersion(IAsyncResult result)
        {
            return base.Channel.EndgetLatestVersion(result);
        }

        private IAsyncResult OnBegingetLatestVersion(object[] inValues, AsyncCallback callback, object asyncState)
        {
            string value = (string)inValues[0];
            return this.BegingetLatestVersion(value, callback, asyncState);
        }

        private object[] OnEndgetLatestVersion(IAsyncResult result)
        {
            string retVal = this.EndgetLatestVersion(result);
            return new object[] { retVal };
        }

        private void OngetLatestVersionCompleted(object state)
        {
            if (getLatestVersionCompleted != null)
            {
                InvokeAsyncCompletedEventArgs e = (InvokeAsyncCompletedEventArgs)state;
                getLatestVersionCompleted(this, new getLatestVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void getLatestVersionAsync(string value)
        {
            this.getLatestVersionAsync(value, null);
        }

        public void getLatestVersionAsync(string value, object userState)
        {
            if (this.onBegingetLatestVersionDelegate == null)
            {
                this.onBegingetLatestVersionDelegate = new BeginOperationDelegate(OnBegingetLatestVersion);
            }

            if (this.onEndgetLatestVersionDelegate == null)
            {
                this.onEndgetLatestVersionDelegate = new EndOperationDelegate(OnEndgetLatestVersion);
            }

            if (this.ongetLatestVersionCompletedDelegate == null)
            {
                this.ongetLatestVersionCompletedDelegate = new SendOrPostCallback(OngetLatestVersionCompleted);
            }

            base.InvokeAsync(this.onBegingetLatestVersionDelegate, new object[] { value }, this.onEndgetLatestVersionDelegate, this.ongetLatestVersionCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBegingetMachineExpirationDateAndVersionDelegate;
        private EndOperationDelegate onEndgetMachineExpirationDateAndVersionDelegate;
        private SendOrPostCallback ongetMachineExpirationDateAndVersionCompletedDelegate;

        public event EventHandler<getMachineExpirationDateAndVersionCompletedEventArgs> getMachineExpirationDateAndVersionCompleted;

        public string getMachineExpirationDateAndVersion(string value)
        {
            return base.Channel.getMachineExpirationDateAndVersion(value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BegingetMachineExpirationDateAndVersion(string value, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BegingetMachineExpirationDateAndVersion(value, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string EndgetMachineExpirationDateAndVersion(IAsyncResult result)
        {
            return base.Channel.EndgetMachineExpirationDateAndVersion(result);
        }

        private IAsyncResult OnBegingetMachineExpirationDateAndVersion(object[] inValues, AsyncCallback callback, object asyncState)
        {
            string value = (string)inValues[0];
            return this.BegingetMachineExpirationDateAndVersion(value, callback, asyncState);
        }

        private object[] OnEndgetMachineExpirationDateAndVersion(IAsyncResult result)
        {
            string retVal = this.EndgetMachineExpirationDateAndVersion(result);
            return new object[] { retVal };
        }

        private void OngetMachineExpirationDateAndVersionCompleted(object state)
        {
            if (getMachineExpirationDateAndVersionCompleted != null)
            {
                InvokeAsyncCompletedEventArgs e = (InvokeAsyncCompletedEventArgs)state;
                getMachineExpirationDateAndVersionCompleted(this, new getMachineExpirationDateAndVersionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void getMachineExpirationDateAndVersionAsync(string value)
        {
            this.getMachineExpirationDateAndVersionAsync(value, null);
        }

        public void getMachineExpirationDateAndVersionAsync(string value, object userState)
        {
            if (this.onBegingetMachineExpirationDateAndVersionDelegate == null)
            {
                this.onBegingetMachineExpirationDateAndVersionDelegate = new BeginOperationDelegate(OnBegingetMachineExpirationDateAndVersion);
            }

            if (this.onEndgetMachineExpirationDateAndVersionDelegate == null)
            {
                this.onEndgetMachineExpirationDateAndVersionDelegate = new EndOperationDelegate(OnEndgetMachineExpirationDateAndVersion);
            }

            if (this.ongetMachineExpirationDateAndVersionCompletedDelegate == null)
            {
                this.ongetMachineExpirationDateAndVersionCompletedDelegate = new SendOrPostCallback(OngetMachineExpirationDateAndVersionCompleted);
            }

            base.InvokeAsync(this.onBegingetMachineExpirationDateAndVersionDelegate, new object[] { value }, this.onEndgetMachineExpirationDateAndVersionDelegate, this.ongetMachineExpirationDateAndVersionCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBegingetMachineExpirationDateAndVersion2Delegate;
        private EndOperationDelegate onEndgetMachineExpirationDateAndVersion2Delegate;
        private SendOrPostCallback ongetMachineExpirationDateAndVersion2CompletedDelegate;

        public event EventHandler<getMachineExpirationDateAndVersion2CompletedEventArgs> getMachineExpirationDateAndVersion2Completed;

        public string getMachineExpirationDateAndVersion2(string value)
        {
            return base.Channel.getMachineExpirationDateAndVersion2(value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BegingetMachineExpirationDateAndVersion2(string value, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BegingetMachineExpirationDateAndVersion2(value, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string EndgetMachineExpirationDateAndVersion2(IAsyncResult result)
        {
            return base.Channel.EndgetMachineExpirationDateAndVersion2(result);
        }

        private IAsyncResult OnBegingetMachineExpirationDateAndVersion2(object[] inValues, AsyncCallback callback, object asyncState)
        {
            string value = (string)inValues[0];
            return this.BegingetMachineExpirationDateAndVersion2(value, callback, asyncState);
        }

        private object[] OnEndgetMachineExpirationDateAndVersion2(IAsyncResult result)
        {
            string retVal = this.EndgetMachineExpirationDateAndVersion2(result);
            return new object[] { retVal };
        }

        private void OngetMachineExpirationDateAndVersion2Completed(object state)
        {
            if (getMachineExpirationDateAndVersion2Completed != null)
            {
                InvokeAsyncCompletedEventArgs e = (InvokeAsyncCompletedEventArgs)state;
                getMachineExpirationDateAndVersion2Completed(this, new getMachineExpirationDateAndVersion2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void getMachineExpirationDateAndVersion2Async(string value)
        {
            this.getMachineExpirationDateAndVersion2Async(value, null);
        }

        public void getMachineExpirationDateAndVersion2Async(string value, object userState)
        {
            if (this.onBegingetMachineExpirationDateAndVersion2Delegate == null)
            {
                this.onBegingetMachineExpirationDateAndVersion2Delegate = new BeginOperationDelegate(OnBegingetMachineExpirationDateAndVersion2);
            }

            if (this.onEndgetMachineExpirationDateAndVersion2Delegate == null)
            {
                this.onEndgetMachineExpirationDateAndVersion2Delegate = new EndOperationDelegate(OnEndgetMachineExpirationDateAndVersion2);
            }

            if (this.ongetMachineExpirationDateAndVersion2CompletedDelegate == null)
            {
                this.ongetMachineExpirationDateAndVersion2CompletedDelegate = new SendOrPostCallback(OngetMachineExpirationDateAndVersion2Completed);
            }

            base.InvokeAsync(this.onBegingetMachineExpirationDateAndVersion2Delegate, new object[] { value }, this.onEndgetMachineExpirationDateAndVersion2Delegate, this.ongetMachineExpirationDateAndVersion2CompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBegingetMachineExpirationDateAndVersion3Delegate;
        private EndOperationDelegate onEndgetMachineExpirationDateAndVersion3Delegate;
        private SendOrPostCallback ongetMachineExpirationDateAndVersion3CompletedDelegate;

        public event EventHandler<getMachineExpirationDateAndVersion3CompletedEventArgs> getMachineExpirationDateAndVersion3Completed;

        public string getMachineExpirationDateAndVersion3(string value)
        {
            return base.Channel.getMachineExpirationDateAndVersion3(value);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BegingetMachineExpirationDateAndVersion3(string value, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BegingetMachineExpirationDateAndVersion3(value, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string EndgetMachineExpirationDateAndVersion3(IAsyncResult result)
        {
            return base.Channel.EndgetMachineExpirationDateAndVersion3(result);
        }

        private IAsyncResult OnBegingetMachineExpirationDateAndVersion3(object[] inValues, AsyncCallback callback, object asyncState)
        {
            string value = (string)inValues[0];
            return this.BegingetMachineExpirationDateAndVersion3(value, callback, asyncState);
        }

        private object[] OnEndgetMachineExpirationDateAndVersion3(IAsyncResult result)
        {
            string retVal = this.EndgetMachineExpirationDateAndVersion3(result);
            return new object[] { retVal };
        }

        private void OngetMachineExpirationDateAndVersion3Completed(object state)
        {
            if (getMachineExpirationDateAndVersion3Completed != null)
            {
                InvokeAsyncCompletedEventArgs e = (InvokeAsyncCompletedEventArgs)state;
                getMachineExpirationDateAndVersion3Completed(this, new getMachineExpirationDateAndVersion3CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void getMachineExpirationDateAndVersion3Async(string value)
        {
            this.getMachineExpirationDateAndVersion3Async(value, null);
        }

        public void getMachineExpirationDateAndVersion3Async(string value, object userState)
        {
            if (this.onBegingetMachineExpirationDateAndVersion3Delegate == null)
            {
                this.onBegingetMachineExpirationDateAndVersion3Delegate = new BeginOperationDelegate(OnBegingetMachineExpirationDateAndVersion3);
            }

            if (this.onEndgetMachineExpirationDateAndVersion3Delegate == null)
            {
                this.onEndgetMachineExpirationDateAndVersion3Delegate = new EndOperationDelegate(OnEndgetMachineExpirationDateAndVersion3);
            }

            if (this.ongetMachineExpirationDateAndVersion3CompletedDelegate == null)
            {
                this.ongetMachineExpirationDateAndVersion3CompletedDelegate = new SendOrPostCallback(OngetMachineExpirationDateAndVersion3Completed);
            }

            base.InvokeAsync(this.onBegingetMachineExpirationDateAndVersion3Delegate, new object[] { value }, this.onEndgetMachineExpirationDateAndVersion3Delegate, this.ongetMachineExpirationDateAndVersion3CompletedDelegate, userState);
        }

        #endregion

        #region Methods

        private BeginOperationDelegate onBeginGetDataUsingDataContractDelegate;

        private EndOperationDelegate onEndGetDataUsingDataContractDelegate;

        private System.Threading.SendOrPostCallback onGetDataUsingDataContractCompletedDelegate;

        public CompositeType GetDataUsingDataContract(CompositeType composite)
        {
            return base.Channel.GetDataUsingDataContract(composite);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BeginGetDataUsingDataContract(CompositeType composite, AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginGetDataUsingDataContract(composite, callback, asyncState);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public CompositeType EndGetDataUsingDataContract(IAsyncResult result)
        {
            return base.Channel.EndGetDataUsingDataContract(result);
        }

        private IAsyncResult OnBeginGetDataUsingDataContract(object[] inValues, AsyncCallback callback, object asyncState)
        {
            CompositeType composite = ((CompositeType)(inValues[0]));
            return this.BeginGetDataUsingDataContract(composite, callback, asyncState);
        }

        private object[] OnEndGetDataUsingDataContract(IAsyncResult result)
        {
            CompositeType retVal = this.EndGetDataUsingDataContract(result);
            return new object[] {
                retVal};
        }

        private void OnGetDataUsingDataContractCompleted(object state)
        {
            if ((this.GetDataUsingDataContractCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetDataUsingDataContractCompleted(this, new GetDataUsingDataContractCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public event System.EventHandler<GetDataUsingDataContractCompletedEventArgs> GetDataUsingDataContractCompleted;

        public void GetDataUsingDataContractAsync(CompositeType composite)
        {
            this.GetDataUsingDataContractAsync(composite, null);
        }

        public void GetDataUsingDataContractAsync(CompositeType composite, object userState)
        {
            if ((this.onBeginGetDataUsingDataContractDelegate == null))
            {
                this.onBeginGetDataUsingDataContractDelegate = new BeginOperationDelegate(this.OnBeginGetDataUsingDataContract);
            }
            if ((this.onEndGetDataUsingDataContractDelegate == null))
            {
                this.onEndGetDataUsingDataContractDelegate = new EndOperationDelegate(this.OnEndGetDataUsingDataContract);
            }
            if ((this.onGetDataUsingDataContractCompletedDelegate == null))
            {
                this.onGetDataUsingDataContractCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetDataUsingDataContractCompleted);
            }
            base.InvokeAsync(this.onBeginGetDataUsingDataContractDelegate, new object[] {
                        composite}, this.onEndGetDataUsingDataContractDelegate, this.onGetDataUsingDataContractCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_Get_us_statesDelegate;

        private EndOperationDelegate onEndSeltevanWS_Get_us_statesDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_Get_us_statesCompletedDelegate;

        public event System.EventHandler<SeltevanWS_Get_us_statesCompletedEventArgs> SeltevanWS_Get_us_statesCompleted;

        public us_state[] SeltevanWS_Get_us_states()
        {
            return base.Channel.SeltevanWS_Get_us_states();
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_Get_us_states(System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_Get_us_states(callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public us_state[] EndSeltevanWS_Get_us_states(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_Get_us_states(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_Get_us_states(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginSeltevanWS_Get_us_states(callback, asyncState);
        }

        private object[] OnEndSeltevanWS_Get_us_states(System.IAsyncResult result)
        {
            us_state[] retVal = this.EndSeltevanWS_Get_us_states(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_Get_us_statesCompleted(object state)
        {
            if ((this.SeltevanWS_Get_us_statesCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_Get_us_statesCompleted(this, new SeltevanWS_Get_us_statesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_Get_us_statesAsync()
        {
            this.SeltevanWS_Get_us_statesAsync(null);
        }

        public void SeltevanWS_Get_us_statesAsync(object userState)
        {
            if ((this.onBeginSeltevanWS_Get_us_statesDelegate == null))
            {
                this.onBeginSeltevanWS_Get_us_statesDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_Get_us_states);
            }
            if ((this.onEndSeltevanWS_Get_us_statesDelegate == null))
            {
                this.onEndSeltevanWS_Get_us_statesDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_Get_us_states);
            }
            if ((this.onSeltevanWS_Get_us_statesCompletedDelegate == null))
            {
                this.onSeltevanWS_Get_us_statesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_Get_us_statesCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_Get_us_statesDelegate, null, this.onEndSeltevanWS_Get_us_statesDelegate, this.onSeltevanWS_Get_us_statesCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_Get_world_countriesDelegate;

        private EndOperationDelegate onEndSeltevanWS_Get_world_countriesDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_Get_world_countriesCompletedDelegate;

        public event System.EventHandler<SeltevanWS_Get_world_countriesCompletedEventArgs> SeltevanWS_Get_world_countriesCompleted;

        public world_country[] SeltevanWS_Get_world_countries()
        {
            return base.Channel.SeltevanWS_Get_world_countries();
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_Get_world_countries(System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_Get_world_countries(callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public world_country[] EndSeltevanWS_Get_world_countries(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_Get_world_countries(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_Get_world_countries(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginSeltevanWS_Get_world_countries(callback, asyncState);
        }

        private object[] OnEndSeltevanWS_Get_world_countries(System.IAsyncResult result)
        {
            world_country[] retVal = this.EndSeltevanWS_Get_world_countries(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_Get_world_countriesCompleted(object state)
        {
            if ((this.SeltevanWS_Get_world_countriesCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_Get_world_countriesCompleted(this, new SeltevanWS_Get_world_countriesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_Get_world_countriesAsync()
        {
            this.SeltevanWS_Get_world_countriesAsync(null);
        }

        public void SeltevanWS_Get_world_countriesAsync(object userState)
        {
            if ((this.onBeginSeltevanWS_Get_world_countriesDelegate == null))
            {
                this.onBeginSeltevanWS_Get_world_countriesDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_Get_world_countries);
            }
            if ((this.onEndSeltevanWS_Get_world_countriesDelegate == null))
            {
                this.onEndSeltevanWS_Get_world_countriesDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_Get_world_countries);
            }
            if ((this.onSeltevanWS_Get_world_countriesCompletedDelegate == null))
            {
                this.onSeltevanWS_Get_world_countriesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_Get_world_countriesCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_Get_world_countriesDelegate, null, this.onEndSeltevanWS_Get_world_countriesDelegate, this.onSeltevanWS_Get_world_countriesCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_get_product_registrationDelegate;

        private EndOperationDelegate onEndSeltevanWS_get_product_registrationDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_get_product_registrationCompletedDelegate;

        public event System.EventHandler<SeltevanWS_get_product_registrationCompletedEventArgs> SeltevanWS_get_product_registrationCompleted;

        public string SeltevanWS_get_product_registration(string seltevan_key, int registration_id)
        {
            return base.Channel.SeltevanWS_get_product_registration(seltevan_key, registration_id);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_get_product_registration(string seltevan_key, int registration_id, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_get_product_registration(seltevan_key, registration_id, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndSeltevanWS_get_product_registration(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_get_product_registration(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_get_product_registration(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string seltevan_key = ((string)(inValues[0]));
            int registration_id = ((int)(inValues[1]));
            return this.BeginSeltevanWS_get_product_registration(seltevan_key, registration_id, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_get_product_registration(System.IAsyncResult result)
        {
            string retVal = this.EndSeltevanWS_get_product_registration(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_get_product_registrationCompleted(object state)
        {
            if ((this.SeltevanWS_get_product_registrationCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_get_product_registrationCompleted(this, new SeltevanWS_get_product_registrationCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_get_product_registrationAsync(string seltevan_key, int registration_id)
        {
            this.SeltevanWS_get_product_registrationAsync(seltevan_key, registration_id, null);
        }

        public void SeltevanWS_get_product_registrationAsync(string seltevan_key, int registration_id, object userState)
        {
            if ((this.onBeginSeltevanWS_get_product_registrationDelegate == null))
            {
                this.onBeginSeltevanWS_get_product_registrationDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_get_product_registration);
            }
            if ((this.onEndSeltevanWS_get_product_registrationDelegate == null))
            {
                this.onEndSeltevanWS_get_product_registrationDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_get_product_registration);
            }
            if ((this.onSeltevanWS_get_product_registrationCompletedDelegate == null))
            {
                this.onSeltevanWS_get_product_registrationCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_get_product_registrationCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_get_product_registrationDelegate, new object[] {
                        seltevan_key,
                        registration_id}, this.onEndSeltevanWS_get_product_registrationDelegate, this.onSeltevanWS_get_product_registrationCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_placeholderDelegate;

        private EndOperationDelegate onEndSeltevanWS_placeholderDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_placeholderCompletedDelegate;

        public event System.EventHandler<SeltevanWS_placeholderCompletedEventArgs> SeltevanWS_placeholderCompleted;

        public seltevan_product_registration SeltevanWS_placeholder(string seltevan_key)
        {
            return base.Channel.SeltevanWS_placeholder(seltevan_key);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_placeholder(string seltevan_key, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_placeholder(seltevan_key, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public seltevan_product_registration EndSeltevanWS_placeholder(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_placeholder(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_placeholder(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string seltevan_key = ((string)(inValues[0]));
            return this.BeginSeltevanWS_placeholder(seltevan_key, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_placeholder(System.IAsyncResult result)
        {
            seltevan_product_registration retVal = this.EndSeltevanWS_placeholder(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_placeholderCompleted(object state)
        {
            if ((this.SeltevanWS_placeholderCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_placeholderCompleted(this, new SeltevanWS_placeholderCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_placeholderAsync(string seltevan_key)
        {
            this.SeltevanWS_placeholderAsync(seltevan_key, null);
        }

        public void SeltevanWS_placeholderAsync(string seltevan_key, object userState)
        {
            if ((this.onBeginSeltevanWS_placeholderDelegate == null))
            {
                this.onBeginSeltevanWS_placeholderDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_placeholder);
            }
            if ((this.onEndSeltevanWS_placeholderDelegate == null))
            {
                this.onEndSeltevanWS_placeholderDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_placeholder);
            }
            if ((this.onSeltevanWS_placeholderCompletedDelegate == null))
            {
                this.onSeltevanWS_placeholderCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_placeholderCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_placeholderDelegate, new object[] {
                        seltevan_key}, this.onEndSeltevanWS_placeholderDelegate, this.onSeltevanWS_placeholderCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_placeholderForMachineDelegate;

        private EndOperationDelegate onEndSeltevanWS_placeholderForMachineDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_placeholderForMachineCompletedDelegate;

        public event System.EventHandler<SeltevanWS_placeholderForMachineCompletedEventArgs> SeltevanWS_placeholderForMachineCompleted;

        public MachineProductUsage SeltevanWS_placeholderForMachine(string seltevan_key)
        {
            return base.Channel.SeltevanWS_placeholderForMachine(seltevan_key);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_placeholderForMachine(string seltevan_key, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_placeholderForMachine(seltevan_key, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public MachineProductUsage EndSeltevanWS_placeholderForMachine(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_placeholderForMachine(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_placeholderForMachine(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string seltevan_key = ((string)(inValues[0]));
            return this.BeginSeltevanWS_placeholderForMachine(seltevan_key, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_placeholderForMachine(System.IAsyncResult result)
        {
            MachineProductUsage retVal = this.EndSeltevanWS_placeholderForMachine(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_placeholderForMachineCompleted(object state)
        {
            if ((this.SeltevanWS_placeholderForMachineCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_placeholderForMachineCompleted(this, new SeltevanWS_placeholderForMachineCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_placeholderForMachineAsync(string seltevan_key)
        {
            this.SeltevanWS_placeholderForMachineAsync(seltevan_key, null);
        }

        public void SeltevanWS_placeholderForMachineAsync(string seltevan_key, object userState)
        {
            if ((this.onBeginSeltevanWS_placeholderForMachineDelegate == null))
            {
                this.onBeginSeltevanWS_placeholderForMachineDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_placeholderForMachine);
            }
            if ((this.onEndSeltevanWS_placeholderForMachineDelegate == null))
            {
                this.onEndSeltevanWS_placeholderForMachineDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_placeholderForMachine);
            }
            if ((this.onSeltevanWS_placeholderForMachineCompletedDelegate == null))
            {
                this.onSeltevanWS_placeholderForMachineCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_placeholderForMachineCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_placeholderForMachineDelegate, new object[] {
                        seltevan_key}, this.onEndSeltevanWS_placeholderForMachineDelegate, this.onSeltevanWS_placeholderForMachineCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_placeholderForErrorDelegate;

        private EndOperationDelegate onEndSeltevanWS_placeholderForErrorDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_placeholderForErrorCompletedDelegate;

        public event System.EventHandler<SeltevanWS_placeholderForErrorCompletedEventArgs> SeltevanWS_placeholderForErrorCompleted;

        public errorTbl SeltevanWS_placeholderForError(string seltevan_key)
        {
            return base.Channel.SeltevanWS_placeholderForError(seltevan_key);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_placeholderForError(string seltevan_key, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_placeholderForError(seltevan_key, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public errorTbl EndSeltevanWS_placeholderForError(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_placeholderForError(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_placeholderForError(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string seltevan_key = ((string)(inValues[0]));
            return this.BeginSeltevanWS_placeholderForError(seltevan_key, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_placeholderForError(System.IAsyncResult result)
        {
            errorTbl retVal = this.EndSeltevanWS_placeholderForError(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_placeholderForErrorCompleted(object state)
        {
            if ((this.SeltevanWS_placeholderForErrorCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_placeholderForErrorCompleted(this, new SeltevanWS_placeholderForErrorCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_placeholderForErrorAsync(string seltevan_key)
        {
            this.SeltevanWS_placeholderForErrorAsync(seltevan_key, null);
        }

        public void SeltevanWS_placeholderForErrorAsync(string seltevan_key, object userState)
        {
            if ((this.onBeginSeltevanWS_placeholderForErrorDelegate == null))
            {
                this.onBeginSeltevanWS_placeholderForErrorDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_placeholderForError);
            }
            if ((this.onEndSeltevanWS_placeholderForErrorDelegate == null))
            {
                this.onEndSeltevanWS_placeholderForErrorDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_placeholderForError);
            }
            if ((this.onSeltevanWS_placeholderForErrorCompletedDelegate == null))
            {
                this.onSeltevanWS_placeholderForErrorCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_placeholderForErrorCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_placeholderForErrorDelegate, new object[] {
                        seltevan_key}, this.onEndSeltevanWS_placeholderForErrorDelegate, this.onSeltevanWS_placeholderForErrorCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_register_productDelegate;

        private EndOperationDelegate onEndSeltevanWS_register_productDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_register_productCompletedDelegate;

        public event System.EventHandler<SeltevanWS_register_productCompletedEventArgs> SeltevanWS_register_productCompleted;

        public string SeltevanWS_register_product(string inreg, string product_code)
        {
            return base.Channel.SeltevanWS_register_product(inreg, product_code);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_register_product(string inreg, string product_code, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_register_product(inreg, product_code, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndSeltevanWS_register_product(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_register_product(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_register_product(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string inreg = ((string)(inValues[0]));
            string product_code = ((string)(inValues[1]));
            return this.BeginSeltevanWS_register_product(inreg, product_code, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_register_product(System.IAsyncResult result)
        {
            string retVal = this.EndSeltevanWS_register_product(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_register_productCompleted(object state)
        {
            if ((this.SeltevanWS_register_productCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_register_productCompleted(this, new SeltevanWS_register_productCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_register_productAsync(string inreg, string product_code)
        {
            this.SeltevanWS_register_productAsync(inreg, product_code, null);
        }

        public void SeltevanWS_register_productAsync(string inreg, string product_code, object userState)
        {
            if ((this.onBeginSeltevanWS_register_productDelegate == null))
            {
                this.onBeginSeltevanWS_register_productDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_register_product);
            }
            if ((this.onEndSeltevanWS_register_productDelegate == null))
            {
                this.onEndSeltevanWS_register_productDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_register_product);
            }
            if ((this.onSeltevanWS_register_productCompletedDelegate == null))
            {
                this.onSeltevanWS_register_productCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_register_productCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_register_productDelegate, new object[] {
                        inreg,
                        product_code}, this.onEndSeltevanWS_register_productDelegate, this.onSeltevanWS_register_productCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_register_product_with_siteDelegate;

        private EndOperationDelegate onEndSeltevanWS_register_product_with_siteDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_register_product_with_siteCompletedDelegate;

        public event System.EventHandler<SeltevanWS_register_product_with_siteCompletedEventArgs> SeltevanWS_register_product_with_siteCompleted;

        public string SeltevanWS_register_product_with_site(string inreg, string product_code)
        {
            return base.Channel.SeltevanWS_register_product_with_site(inreg, product_code);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_register_product_with_site(string inreg, string product_code, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_register_product_with_site(inreg, product_code, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndSeltevanWS_register_product_with_site(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_register_product_with_site(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_register_product_with_site(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string inreg = ((string)(inValues[0]));
            string product_code = ((string)(inValues[1]));
            return this.BeginSeltevanWS_register_product_with_site(inreg, product_code, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_register_product_with_site(System.IAsyncResult result)
        {
            string retVal = this.EndSeltevanWS_register_product_with_site(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_register_product_with_siteCompleted(object state)
        {
            if ((this.SeltevanWS_register_product_with_siteCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_register_product_with_siteCompleted(this, new SeltevanWS_register_product_with_siteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_register_product_with_siteAsync(string inreg, string product_code)
        {
            this.SeltevanWS_register_product_with_siteAsync(inreg, product_code, null);
        }

        public void SeltevanWS_register_product_with_siteAsync(string inreg, string product_code, object userState)
        {
            if ((this.onBeginSeltevanWS_register_product_with_siteDelegate == null))
            {
                this.onBeginSeltevanWS_register_product_with_siteDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_register_product_with_site);
            }
            if ((this.onEndSeltevanWS_register_product_with_siteDelegate == null))
            {
                this.onEndSeltevanWS_register_product_with_siteDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_register_product_with_site);
            }
            if ((this.onSeltevanWS_register_product_with_siteCompletedDelegate == null))
            {
                this.onSeltevanWS_register_product_with_siteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_register_product_with_siteCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_register_product_with_siteDelegate, new object[] {
                        inreg,
                        product_code}, this.onEndSeltevanWS_register_product_with_siteDelegate, this.onSeltevanWS_register_product_with_siteCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_deauthorize_productDelegate;

        private EndOperationDelegate onEndSeltevanWS_deauthorize_productDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_deauthorize_productCompletedDelegate;

        public event System.EventHandler<SeltevanWS_deauthorize_productCompletedEventArgs> SeltevanWS_deauthorize_productCompleted;

        public string SeltevanWS_deauthorize_product(string inreg, string product_code)
        {
            return base.Channel.SeltevanWS_deauthorize_product(inreg, product_code);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_deauthorize_product(string inreg, string product_code, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_deauthorize_product(inreg, product_code, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndSeltevanWS_deauthorize_product(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_deauthorize_product(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_deauthorize_product(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string inreg = ((string)(inValues[0]));
            string product_code = ((string)(inValues[1]));
            return this.BeginSeltevanWS_deauthorize_product(inreg, product_code, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_deauthorize_product(System.IAsyncResult result)
        {
            string retVal = this.EndSeltevanWS_deauthorize_product(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_deauthorize_productCompleted(object state)
        {
            if ((this.SeltevanWS_deauthorize_productCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_deauthorize_productCompleted(this, new SeltevanWS_deauthorize_productCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_deauthorize_productAsync(string inreg, string product_code)
        {
            this.SeltevanWS_deauthorize_productAsync(inreg, product_code, null);
        }

        public void SeltevanWS_deauthorize_productAsync(string inreg, string product_code, object userState)
        {
            if ((this.onBeginSeltevanWS_deauthorize_productDelegate == null))
            {
                this.onBeginSeltevanWS_deauthorize_productDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_deauthorize_product);
            }
            if ((this.onEndSeltevanWS_deauthorize_productDelegate == null))
            {
                this.onEndSeltevanWS_deauthorize_productDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_deauthorize_product);
            }
            if ((this.onSeltevanWS_deauthorize_productCompletedDelegate == null))
            {
                this.onSeltevanWS_deauthorize_productCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_deauthorize_productCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_deauthorize_productDelegate, new object[] {
                        inreg,
                        product_code}, this.onEndSeltevanWS_deauthorize_productDelegate, this.onSeltevanWS_deauthorize_productCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBeginSeltevanWS_report_errorDelegate;

        private EndOperationDelegate onEndSeltevanWS_report_errorDelegate;

        private System.Threading.SendOrPostCallback onSeltevanWS_report_errorCompletedDelegate;

        public event System.EventHandler<SeltevanWS_report_errorCompletedEventArgs> SeltevanWS_report_errorCompleted;

        public string SeltevanWS_report_error(string inError)
        {
            return base.Channel.SeltevanWS_report_error(inError);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginSeltevanWS_report_error(string inError, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginSeltevanWS_report_error(inError, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndSeltevanWS_report_error(System.IAsyncResult result)
        {
            return base.Channel.EndSeltevanWS_report_error(result);
        }

        private System.IAsyncResult OnBeginSeltevanWS_report_error(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string inError = ((string)(inValues[0]));
            return this.BeginSeltevanWS_report_error(inError, callback, asyncState);
        }

        private object[] OnEndSeltevanWS_report_error(System.IAsyncResult result)
        {
            string retVal = this.EndSeltevanWS_report_error(result);
            return new object[] {
                retVal};
        }

        private void OnSeltevanWS_report_errorCompleted(object state)
        {
            if ((this.SeltevanWS_report_errorCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.SeltevanWS_report_errorCompleted(this, new SeltevanWS_report_errorCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void SeltevanWS_report_errorAsync(string inError)
        {
            this.SeltevanWS_report_errorAsync(inError, null);
        }

        public void SeltevanWS_report_errorAsync(string inError, object userState)
        {
            if ((this.onBeginSeltevanWS_report_errorDelegate == null))
            {
                this.onBeginSeltevanWS_report_errorDelegate = new BeginOperationDelegate(this.OnBeginSeltevanWS_report_error);
            }
            if ((this.onEndSeltevanWS_report_errorDelegate == null))
            {
                this.onEndSeltevanWS_report_errorDelegate = new EndOperationDelegate(this.OnEndSeltevanWS_report_error);
            }
            if ((this.onSeltevanWS_report_errorCompletedDelegate == null))
            {
                this.onSeltevanWS_report_errorCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSeltevanWS_report_errorCompleted);
            }
            base.InvokeAsync(this.onBeginSeltevanWS_report_errorDelegate, new object[] {
                        inError}, this.onEndSeltevanWS_report_errorDelegate, this.onSeltevanWS_report_errorCompletedDelegate, userState);
        }

        #endregion

        #region Async Methods

        private BeginOperationDelegate onBegingetDomainRegistrationByEmailDelegate;

        private EndOperationDelegate onEndgetDomainRegistrationByEmailDelegate;

        private System.Threading.SendOrPostCallback ongetDomainRegistrationByEmailCompletedDelegate;

        public event System.EventHandler<getDomainRegistrationByEmailCompletedEventArgs> getDomainRegistrationByEmailCompleted;

        public string getDomainRegistrationByEmail(string inEmail)
        {
            return base.Channel.getDomainRegistrationByEmail(inEmail);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BegingetDomainRegistrationByEmail(string inEmail, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BegingetDomainRegistrationByEmail(inEmail, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public string EndgetDomainRegistrationByEmail(System.IAsyncResult result)
        {
            return base.Channel.EndgetDomainRegistrationByEmail(result);
        }

        private System.IAsyncResult OnBegingetDomainRegistrationByEmail(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string inEmail = ((string)(inValues[0]));
            return this.BegingetDomainRegistrationByEmail(inEmail, callback, asyncState);
        }

        private object[] OnEndgetDomainRegistrationByEmail(System.IAsyncResult result)
        {
            string retVal = this.EndgetDomainRegistrationByEmail(result);
            return new object[] {
                retVal};
        }

        private void OngetDomainRegistrationByEmailCompleted(object state)
        {
            if ((this.getDomainRegistrationByEmailCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getDomainRegistrationByEmailCompleted(this, new getDomainRegistrationByEmailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void getDomainRegistrationByEmailAsync(string inEmail)
        {
            this.getDomainRegistrationByEmailAsync(inEmail, null);
        }

        public void getDomainRegistrationByEmailAsync(string inEmail, object userState)
        {
            if ((this.onBegingetDomainRegistrationByEmailDelegate == null))
            {
                this.onBegingetDomainRegistrationByEmailDelegate = new BeginOperationDelegate(this.OnBegingetDomainRegistrationByEmail);
            }
            if ((this.onEndgetDomainRegistrationByEmailDelegate == null))
            {
                this.onEndgetDomainRegistrationByEmailDelegate = new EndOperationDelegate(this.OnEndgetDomainRegistrationByEmail);
            }
            if ((this.ongetDomainRegistrationByEmailCompletedDelegate == null))
            {
                this.ongetDomainRegistrationByEmailCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetDomainRegistrationByEmailCompleted);
            }
            base.InvokeAsync(this.onBegingetDomainRegistrationByEmailDelegate, new object[] {
                        inEmail}, this.onEndgetDomainRegistrationByEmailDelegate, this.ongetDomainRegistrationByEmailCompletedDelegate, userState);
        }

        #endregion
    }
}
