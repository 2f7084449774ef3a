// The service contract, data contracts and event arguments of the SeltevanRegistration service
// reference, which SeltevanRegistrationClient.cs implements.
using System;
using System.ComponentModel;
using System.Configuration;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SollaTra.SeltevanRegistration
{
    /// <summary>
    /// The interface is the contract that a WCF channel or client proxy is built from.
    /// ConfigurationName is the name a configuration endpoint's contract attribute must give to
    /// match it, and that name is independent of the interface's namespace.
    /// </summary>
    [ServiceContract(ConfigurationName = "SeltevanRegistration.ISeltevanRegistration")]
    public interface ISeltevanRegistration
    {
        /// <summary>
        /// The Action string is sent as the SOAP action of the request, and ReplyAction is the
        /// action expected on the response. Both must equal the service's values, because the
        /// service dispatches on the action; a mismatch makes the call fail instead of reaching
        /// this operation.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_support", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_supportResponse")]
        string SeltevanWS_support(string message, string email);

        /// <summary>
        /// AsyncPattern = true makes this Begin method and the End method below the asynchronous
        /// form of the same operation, not a second one. WCF pairs them by the Begin/End prefix and
        /// the shared Action, so both forms put the same message on the wire. The callback runs
        /// when the reply arrives, and asyncState comes back on the IAsyncResult.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_support", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_supportResponse")]
        IAsyncResult BeginSeltevanWS_support(string message, string email, AsyncCallback callback, object asyncState);

        /// <summary>
        /// End methods carry no OperationContract of their own; WCF finds them from the Begin
        /// method's name. Each must be given the IAsyncResult returned by its matching Begin call.
        /// It returns the reply value, or throws the fault or communication error raised while the
        /// call was in flight.
        /// </summary>
        string EndSeltevanWS_support(IAsyncResult result);

        /// <summary>
        /// Unlike SeltevanWS_support, this operation takes only the message, with no email, and it
        /// has its own action pair, so the service handles the two separately.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_support2", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_support2Response")]
        string SeltevanWS_support2(string message);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_support2", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_support2Response")]
        IAsyncResult BeginSeltevanWS_support2(string message, AsyncCallback callback, object asyncState);

        string EndSeltevanWS_support2(IAsyncResult result);

        /// <summary>
        /// Like every operation here, it has a synchronous method and a Begin/End pair that share
        /// one Action and ReplyAction.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/test_wcf_service", ReplyAction = "http://tempuri.org/ISeltevanRegistration/test_wcf_serviceResponse")]
        string test_wcf_service(string value);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/test_wcf_service", ReplyAction = "http://tempuri.org/ISeltevanRegistration/test_wcf_serviceResponse")]
        IAsyncResult Begintest_wcf_service(string value, AsyncCallback callback, object asyncState);

        string Endtest_wcf_service(IAsyncResult result);

        /// <summary>
        /// The single string argument and the string reply are sent as they are; any structure
        /// inside them is left to caller and service to agree on.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/getLatestVersion", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getLatestVersionResponse")]
        string getLatestVersion(string value);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/getLatestVersion", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getLatestVersionResponse")]
        IAsyncResult BegingetLatestVersion(string value, AsyncCallback callback, object asyncState);

        string EndgetLatestVersion(IAsyncResult result);

        /// <summary>
        /// This and the two numbered variants below share the same string-to-string signature but
        /// have distinct actions, so each is a separate operation on the service, and calling one
        /// cannot stand in for another.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersionResponse")]
        string getMachineExpirationDateAndVersion(string value);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersionResponse")]
        IAsyncResult BegingetMachineExpirationDateAndVersion(string value, AsyncCallback callback, object asyncState);

        string EndgetMachineExpirationDateAndVersion(IAsyncResult result);

        /// <summary>
        /// Second of the three variants; the only difference on the wire is its Action and
        /// ReplyAction.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion2", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion2Response")]
        string getMachineExpirationDateAndVersion2(string value);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion2", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion2Response")]
        IAsyncResult BegingetMachineExpirationDateAndVersion2(string value, AsyncCallback callback, object asyncState);

        string EndgetMachineExpirationDateAndVersion2(IAsyncResult result);

        /// <summary>
        /// Third variant; changing its action strings here without the service changing them too
        /// would make its calls fail.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion3", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion3Response")]
        string getMachineExpirationDateAndVersion3(string value);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion3", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getMachineExpirationDateAndVersion3Response")]
        IAsyncResult BegingetMachineExpirationDateAndVersion3(string value, AsyncCallback callback, object asyncState);

        string EndgetMachineExpirationDateAndVersion3(IAsyncResult result);

        /// <summary>
        /// The CompositeType argument and reply go through DataContractSerializer, so only members
        /// marked DataMember travel in either direction.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/GetDataUsingDataContract", ReplyAction = "http://tempuri.org/ISeltevanRegistration/GetDataUsingDataContractResponse")]
        CompositeType GetDataUsingDataContract(CompositeType composite);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/GetDataUsingDataContract", ReplyAction = "http://tempuri.org/ISeltevanRegistration/GetDataUsingDataContractResponse")]
        IAsyncResult BeginGetDataUsingDataContract(CompositeType composite, AsyncCallback callback, object asyncState);

        CompositeType EndGetDataUsingDataContract(IAsyncResult result);

        /// <summary>
        /// The operation has no parameters, so its Begin method takes only the callback and state;
        /// the reply is deserialized into an array of us_state.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_Get_us_states", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_Get_us_statesResponse")]
        us_state[] SeltevanWS_Get_us_states();

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_Get_us_states", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_Get_us_statesResponse")]
        IAsyncResult BeginSeltevanWS_Get_us_states(AsyncCallback callback, object asyncState);

        us_state[] EndSeltevanWS_Get_us_states(IAsyncResult result);

        /// <summary>
        /// Same shape as the state list, with an array of world_country as its reply.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_Get_world_countries", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_Get_world_countriesResponse")]
        world_country[] SeltevanWS_Get_world_countries();

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_Get_world_countries", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_Get_world_countriesResponse")]
        IAsyncResult BeginSeltevanWS_Get_world_countries(AsyncCallback callback, object asyncState);

        world_country[] EndSeltevanWS_Get_world_countries(IAsyncResult result);

        /// <summary>
        /// registration_id is sent as an xs:int, so the value must fit in a 32-bit signed integer;
        /// seltevan_key travels as a plain string.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_get_product_registration", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_get_product_registrationResponse")]
        string SeltevanWS_get_product_registration(string seltevan_key, int registration_id);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_get_product_registration", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_get_product_registrationResponse")]
        IAsyncResult BeginSeltevanWS_get_product_registration(string seltevan_key, int registration_id, AsyncCallback callback, object asyncState);

        string EndSeltevanWS_get_product_registration(IAsyncResult result);

        /// <summary>
        /// The reply is deserialized into seltevan_product_registration, whose four data members
        /// are assigned through their property setters.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholder", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderResponse")]
        seltevan_product_registration SeltevanWS_placeholder(string seltevan_key);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholder", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderResponse")]
        IAsyncResult BeginSeltevanWS_placeholder(string seltevan_key, AsyncCallback callback, object asyncState);

        seltevan_product_registration EndSeltevanWS_placeholder(IAsyncResult result);

        /// <summary>
        /// Takes the same seltevan_key argument as SeltevanWS_placeholder, but the reply is
        /// deserialized as MachineProductUsage.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderForMachine", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderForMachineResponse")]
        MachineProductUsage SeltevanWS_placeholderForMachine(string seltevan_key);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderForMachine", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderForMachineResponse")]
        IAsyncResult BeginSeltevanWS_placeholderForMachine(string seltevan_key, AsyncCallback callback, object asyncState);

        MachineProductUsage EndSeltevanWS_placeholderForMachine(IAsyncResult result);

        /// <summary>
        /// Again takes seltevan_key, with the reply deserialized as errorTbl.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderForError", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderForErrorResponse")]
        errorTbl SeltevanWS_placeholderForError(string seltevan_key);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderForError", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_placeholderForErrorResponse")]
        IAsyncResult BeginSeltevanWS_placeholderForError(string seltevan_key, AsyncCallback callback, object asyncState);

        errorTbl EndSeltevanWS_placeholderForError(IAsyncResult result);

        /// <summary>
        /// This and the next two operations share the (inreg, product_code) parameter list, so only
        /// the method called, and with it the Action sent, tells the service which one is meant.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_register_product", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_register_productResponse")]
        string SeltevanWS_register_product(string inreg, string product_code);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_register_product", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_register_productResponse")]
        IAsyncResult BeginSeltevanWS_register_product(string inreg, string product_code, AsyncCallback callback, object asyncState);

        string EndSeltevanWS_register_product(IAsyncResult result);

        /// <summary>
        /// Same arguments as SeltevanWS_register_product under a different action.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_register_product_with_site", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_register_product_with_siteResponse")]
        string SeltevanWS_register_product_with_site(string inreg, string product_code);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_register_product_with_site", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_register_product_with_siteResponse")]
        IAsyncResult BeginSeltevanWS_register_product_with_site(string inreg, string product_code, AsyncCallback callback, object asyncState);

        string EndSeltevanWS_register_product_with_site(IAsyncResult result);

        /// <summary>
        /// Same arguments as the two register operations under its own action.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_deauthorize_product", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_deauthorize_productResponse")]
        string SeltevanWS_deauthorize_product(string inreg, string product_code);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_deauthorize_product", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_deauthorize_productResponse")]
        IAsyncResult BeginSeltevanWS_deauthorize_product(string inreg, string product_code, AsyncCallback callback, object asyncState);

        string EndSeltevanWS_deauthorize_product(IAsyncResult result);

        /// <summary>
        /// Sends one string and returns the service's string reply.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_report_error", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_report_errorResponse")]
        string SeltevanWS_report_error(string inError);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_report_error", ReplyAction = "http://tempuri.org/ISeltevanRegistration/SeltevanWS_report_errorResponse")]
        IAsyncResult BeginSeltevanWS_report_error(string inError, AsyncCallback callback, object asyncState);

        string EndSeltevanWS_report_error(IAsyncResult result);

        /// <summary>
        /// The last operation of the contract; like the others, it has matching synchronous and
        /// Begin/End forms.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/ISeltevanRegistration/getDomainRegistrationByEmail", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getDomainRegistrationByEmailResponse")]
        string getDomainRegistrationByEmail(string inEmail);

        [OperationContract(AsyncPattern = true, Action = "http://tempuri.org/ISeltevanRegistration/getDomainRegistrationByEmail", ReplyAction = "http://tempuri.org/ISeltevanRegistration/getDomainRegistrationByEmailResponse")]
        IAsyncResult BegingetDomainRegistrationByEmail(string inEmail, AsyncCallback callback, object asyncState);

        string EndgetDomainRegistrationByEmail(IAsyncResult result);
    }

    /// <summary>
    /// .NET's WCF client reads no app.config, so the constructors that take an endpoint
    /// configuration name get a binding built here and the address from the appSettings entry of
    /// that name.
    /// </summary>
    public static class SeltevanRegistrationEndpoints
    {
        /// <summary>
        /// Returns a new BasicHttpBinding with default settings on each call, whatever name is
        /// passed. That binding sends SOAP 1.1 over HTTP, and in its default security mode it
        /// accepts only http addresses, not https.
        /// </summary>
        public static Binding Binding(string endpointConfigurationName)
        {
            return new BasicHttpBinding();
        }

        /// <summary>
        /// Looks up the appSettings key equal to the endpoint name. For example, a name "X" with an
        /// entry whose key is "X" uses that entry's value as the address. If the key is absent,
        /// AppSettings yields null and the EndpointAddress constructor throws
        /// ArgumentNullException; a value that is not a valid absolute URI throws
        /// UriFormatException.
        /// </summary>
        public static EndpointAddress Address(string endpointConfigurationName)
        {
            return new EndpointAddress(ConfigurationManager.AppSettings[endpointConfigurationName]);
        }
    }

    /// <summary>
    /// With DataContract, DataContractSerializer writes only members marked DataMember, so a type
    /// that declares none travels as an empty element.
    /// </summary>
    [DataContract]
    public class CompositeType
    {
    }

    /// <summary>
    /// Element type of the array returned by SeltevanWS_Get_us_states.
    /// </summary>
    [DataContract]
    public class us_state
    {
    }

    /// <summary>
    /// Element type of the array returned by SeltevanWS_Get_world_countries.
    /// </summary>
    [DataContract]
    public class world_country
    {
    }

    /// <summary>
    /// Reply type of SeltevanWS_placeholderForMachine.
    /// </summary>
    [DataContract]
    public class MachineProductUsage
    {
    }

    /// <summary>
    /// Reply type of SeltevanWS_placeholderForError.
    /// </summary>
    [DataContract]
    public class errorTbl
    {
    }

    /// <summary>
    /// Reply type of SeltevanWS_placeholder. Its data members are properties, so deserialization
    /// fills them through the setters, before any caller has had a chance to attach a
    /// PropertyChanged handler.
    /// </summary>
    [DataContract]
    public class seltevan_product_registration : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields hold the values; the properties below add change notification around
        /// them.
        /// </summary>
        private string seltevan_keyField;
        private string first_nameField;
        private string last_nameField;
        private string email_addressField;

        /// <summary>
        /// Subscribers get the name of the property that was just set.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public string seltevan_key { get { return seltevan_keyField; } set { seltevan_keyField = value; RaisePropertyChanged("seltevan_key"); } }

        [DataMember]
        public string first_name { get { return first_nameField; } set { first_nameField = value; RaisePropertyChanged("first_name"); } }

        [DataMember]
        public string last_name { get { return last_nameField; } set { last_nameField = value; RaisePropertyChanged("last_name"); } }

        [DataMember]
        public string email_address { get { return email_addressField; } set { email_addressField = value; RaisePropertyChanged("email_address"); } }

        /// <summary>
        /// The null-conditional Invoke reads the delegate once, so a handler removed on another
        /// thread just before the call cannot cause a NullReferenceException. With no subscribers
        /// it does nothing.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// AsyncCompletedEventArgs keeps the exception, the cancelled flag and the caller's userState.
    /// Its RaiseExceptionIfNecessary throws InvalidOperationException when Cancelled is true, and
    /// otherwise a TargetInvocationException wrapping Error when one is set.
    /// </summary>
    public class SeltevanWS_supportCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_supportCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for SeltevanWS_support2; they keep the same three base values as the
    /// other event argument types here.
    /// </summary>
    public class SeltevanWS_support2CompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_support2CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for test_wcf_service.
    /// </summary>
    public class test_wcf_serviceCompletedEventArgs : AsyncCompletedEventArgs
    {
        public test_wcf_serviceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for getLatestVersion.
    /// </summary>
    public class getLatestVersionCompletedEventArgs : AsyncCompletedEventArgs
    {
        public getLatestVersionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for the first machine expiration variant; each numbered variant has its
    /// own type.
    /// </summary>
    public class getMachineExpirationDateAndVersionCompletedEventArgs : AsyncCompletedEventArgs
    {
        public getMachineExpirationDateAndVersionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for the second variant.
    /// </summary>
    public class getMachineExpirationDateAndVersion2CompletedEventArgs : AsyncCompletedEventArgs
    {
        public getMachineExpirationDateAndVersion2CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for the third variant.
    /// </summary>
    public class getMachineExpirationDateAndVersion3CompletedEventArgs : AsyncCompletedEventArgs
    {
        public getMachineExpirationDateAndVersion3CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for GetDataUsingDataContract.
    /// </summary>
    public class GetDataUsingDataContractCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetDataUsingDataContractCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for the state list operation.
    /// </summary>
    public class SeltevanWS_Get_us_statesCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_Get_us_statesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for the country list operation.
    /// </summary>
    public class SeltevanWS_Get_world_countriesCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_Get_world_countriesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for SeltevanWS_get_product_registration.
    /// </summary>
    public class SeltevanWS_get_product_registrationCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_get_product_registrationCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for SeltevanWS_placeholder.
    /// </summary>
    public class SeltevanWS_placeholderCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_placeholderCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for SeltevanWS_placeholderForMachine.
    /// </summary>
    public class SeltevanWS_placeholderForMachineCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_placeholderForMachineCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for SeltevanWS_placeholderForError.
    /// </summary>
    public class SeltevanWS_placeholderForErrorCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_placeholderForErrorCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for SeltevanWS_register_product.
    /// </summary>
    public class SeltevanWS_register_productCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_register_productCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for SeltevanWS_register_product_with_site.
    /// </summary>
    public class SeltevanWS_register_product_with_siteCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_register_product_with_siteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for SeltevanWS_deauthorize_product.
    /// </summary>
    public class SeltevanWS_deauthorize_productCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_deauthorize_productCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for SeltevanWS_report_error.
    /// </summary>
    public class SeltevanWS_report_errorCompletedEventArgs : AsyncCompletedEventArgs
    {
        public SeltevanWS_report_errorCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }

    /// <summary>
    /// Completion arguments for getDomainRegistrationByEmail, the last operation of the contract.
    /// </summary>
    public class getDomainRegistrationByEmailCompletedEventArgs : AsyncCompletedEventArgs
    {
        public getDomainRegistrationByEmailCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
        }
    }
}
