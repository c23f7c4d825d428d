// Stand-in for the WCF RIA Services client (System.ServiceModel.DomainServices.Client): only the
// members the project calls. Each operation is an HTTP POST of its named parameters as JSON to
// "<service uri>/<operation>", and the reply's JSON is the operation's value; the callback and
// Completed run on the UI thread.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using System.Windows.Browser;
using Silverlight;

namespace System.ServiceModel.DomainServices.Client
{
    public abstract class DomainClient
    {
        internal abstract Task<object> Invoke(string operationName, Type returnType, IDictionary<string, object> parameters);
    }

    public class WebDomainClient<TContract> : DomainClient where TContract : class
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly Uri serviceUri;

        /// <summary>A relative service URI resolves against the hosting page.</summary>
        public WebDomainClient(Uri serviceUri)
        {
            this.serviceUri = serviceUri;
        }

        internal override async Task<object> Invoke(string operationName, Type returnType, IDictionary<string, object> parameters)
        {
            Uri service = serviceUri.IsAbsoluteUri ? serviceUri : new Uri(HtmlPage.Document.DocumentUri, serviceUri);
            using (HttpResponseMessage response = await http.PostAsJsonAsync(service + "/" + operationName, parameters))
                return await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync(returnType);
        }
    }

    public abstract class DomainContext
    {
        private readonly DomainClient domainClient;

        protected DomainContext(DomainClient domainClient)
        {
            this.domainClient = domainClient;
        }

        protected abstract EntityContainer CreateEntityContainer();

        /// <summary>Throws a ValidationException for a parameter that breaks its validation attributes.</summary>
        protected void ValidateMethod(string methodName, IDictionary<string, object> parameters)
        {
            // methodName is ignored. Only each non-null argument's own validation attributes are
            // checked, not the attributes on the operation's parameters that the RIA client
            // checks.
            foreach (object value in parameters.Values)
                if (value != null)
                    Validator.ValidateObject(value, new ValidationContext(value), true);
        }

        protected InvokeOperation<TValue> InvokeOperation<TValue>(string operationName, Type returnType, IDictionary<string, object> parameters, bool hasSideEffects, Action<InvokeOperation<TValue>> callback, object userState)
        {
            return (InvokeOperation<TValue>)InvokeOperation(operationName, returnType, parameters, hasSideEffects, callback == null ? null : operation => callback((InvokeOperation<TValue>)operation), userState);
        }

        protected InvokeOperation InvokeOperation(string operationName, Type returnType, IDictionary<string, object> parameters, bool hasSideEffects, Action<InvokeOperation> callback, object userState)
        {
            // hasSideEffects and userState are ignored. Every call is a POST and there is no
            // UserState, while the RIA client keeps userState and can use GET for an operation
            // without side effects.
            var operation = (InvokeOperation)Activator.CreateInstance(typeof(InvokeOperation<>).MakeGenericType(returnType), true);
            domainClient.Invoke(operationName, returnType, parameters).ContinueWith(call => Plugin.Post(() => operation.Complete(call, callback)));
            return operation;
        }
    }

    public class InvokeOperation
    {
        internal InvokeOperation()
        {
        }

        public object Value { get; private set; }

        public Exception Error { get; private set; }

        public bool HasError
        {
            get { return Error != null; }
        }

        public event EventHandler Completed;

        internal void Complete(Task<object> call, Action<InvokeOperation> callback)
        {
            // The error is only stored. The RIA client throws an error that neither the callback
            // nor a Completed handler marks as handled; here nothing is thrown and there is no
            // MarkErrorAsHandled.
            if (call.IsFaulted)
                Error = call.Exception.InnerException;
            else
                Value = call.Result;
            callback?.Invoke(this);
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class InvokeOperation<TValue> : InvokeOperation
    {
        internal InvokeOperation()
        {
        }

        public new TValue Value
        {
            get { return (TValue)base.Value; }
        }
    }

    public class EntityContainer { }

    public abstract class ComplexObject : INotifyPropertyChanging, INotifyPropertyChanged
    {
        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaiseDataMemberChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        protected void RaiseDataMemberChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Throws a ValidationException when the value breaks the property's validation attributes.</summary>
        protected void ValidateProperty(string propertyName, object value)
        {
            Validator.ValidateProperty(value, new ValidationContext(this) { MemberName = propertyName });
        }
    }

    public sealed class DomainServiceFault { }
}

namespace System.ServiceModel.DomainServices.Client.ApplicationServices
{
    public abstract class WebContextBase
    {
        protected WebContextBase()
        {
            Current = this;
        }

        public static WebContextBase Current { get; private set; }
    }
}
