/*
 * A client-side domain context that sends three named operations to a remote file upload service
 * over the WCF endpoint described by IFileUploadServiceContract. Each public method puts its
 * arguments into a dictionary keyed by service parameter name. It checks them with ValidateMethod,
 * then passes them to the base InvokeOperation, which sends them through the DomainClient supplied
 * at construction. Every operation has two overloads: one takes a completion callback and user
 * state, the other passes null for both and leaves the caller to watch the returned operation. The
 * entity container declares no entity sets, so this context only invokes operations.
 */
namespace FileUploadCenter.Web.Service
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ServiceModel;
    using System.ServiceModel.DomainServices.Client;
    using System.ServiceModel.DomainServices.Client.ApplicationServices;
    using System.Windows.Browser;
    
    public sealed class FileUploadContext : DomainContext
    {
        /// <summary>
        /// The relative address is handed unchanged to WebDomainClient, so where the service is
        /// reached depends on how that client resolves it.
        /// </summary>
        public FileUploadContext() : 
                this(new WebDomainClient<IFileUploadServiceContract>(new System.Uri("FileUploadService.svc", System.UriKind.Relative)))
        {
        }
        
        public FileUploadContext(System.Uri serviceUri) : 
                this(new WebDomainClient<IFileUploadServiceContract>(serviceUri))
        {
        }
        
        /// <summary>
        /// Both other constructors chain here; the base keeps the client and uses it for every call
        /// below.
        /// </summary>
        public FileUploadContext(DomainClient domainClient) : 
                base(domainClient)
        {
        }

        /// <summary>
        /// Scheme, host and port of the hosting page, where FileUploadService.svc sits.
        /// </summary>
        public string Domain
        {
            get { return HtmlPage.Document.DocumentUri.GetLeftPart(UriPartial.Authority); }
        }
        
        public InvokeOperation<System.Collections.Generic.List<UploadFileInfoContract>> CancelUpload(System.Collections.Generic.List<UploadFileInfoContract> files, Action<InvokeOperation<System.Collections.Generic.List<UploadFileInfoContract>>> callback, object userState)
        {
            // Keys must equal the service method's parameter names, since the call is matched by
            // name rather than by position.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("files", files);
            // Throws before any request is sent if the arguments break the validation rules
            // declared for CancelUpload.
            this.ValidateMethod("CancelUpload", parameters);
            // The true argument marks the operation as having side effects; completion or failure
            // is reported through the callback and the returned operation.
            return this.InvokeOperation<System.Collections.Generic.List<UploadFileInfoContract>>("CancelUpload", typeof(System.Collections.Generic.List<UploadFileInfoContract>), parameters, true, callback, userState);
        }
        
        public InvokeOperation<System.Collections.Generic.List<UploadFileInfoContract>> CancelUpload(System.Collections.Generic.List<UploadFileInfoContract> files)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("files", files);
            this.ValidateMethod("CancelUpload", parameters);
            // The base returns the untyped InvokeOperation, so this cast throws
            // InvalidCastException if the object it builds is not the typed form for the given
            // return type.
            return ((InvokeOperation<System.Collections.Generic.List<UploadFileInfoContract>>)(this.InvokeOperation("CancelUpload", typeof(System.Collections.Generic.List<UploadFileInfoContract>), parameters, true, null, null)));
        }
        
        public InvokeOperation<UploadFileInfoContract> GetFileUploadInfo(UploadFileInfoContract fi, Action<InvokeOperation<UploadFileInfoContract>> callback, object userState)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("fi", fi);
            this.ValidateMethod("GetFileUploadInfo", parameters);
            // GetFileUploadInfo sends only the descriptor and returns a descriptor, so the caller
            // must read the result from the completed operation.
            return this.InvokeOperation<UploadFileInfoContract>("GetFileUploadInfo", typeof(UploadFileInfoContract), parameters, true, callback, userState);
        }
        
        public InvokeOperation<UploadFileInfoContract> GetFileUploadInfo(UploadFileInfoContract fi)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("fi", fi);
            this.ValidateMethod("GetFileUploadInfo", parameters);
            return ((InvokeOperation<UploadFileInfoContract>)(this.InvokeOperation("GetFileUploadInfo", typeof(UploadFileInfoContract), parameters, true, null, null)));
        }
        
        public InvokeOperation<UploadFileInfoContract> Uploading(UploadFileInfoContract fi, byte[] bytes, Action<InvokeOperation<UploadFileInfoContract>> callback, object userState)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("fi", fi);
            // Both entries are needed because ValidateMethod and the service expect exactly the
            // parameters "fi" and "bytes".
            parameters.Add("bytes", bytes);
            this.ValidateMethod("Uploading", parameters);
            return this.InvokeOperation<UploadFileInfoContract>("Uploading", typeof(UploadFileInfoContract), parameters, true, callback, userState);
        }
        
        public InvokeOperation<UploadFileInfoContract> Uploading(UploadFileInfoContract fi, byte[] bytes)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("fi", fi);
            parameters.Add("bytes", bytes);
            this.ValidateMethod("Uploading", parameters);
            // The returned operation is not complete yet; its Value holds the updated descriptor
            // only after it finishes without error.
            return ((InvokeOperation<UploadFileInfoContract>)(this.InvokeOperation("Uploading", typeof(UploadFileInfoContract), parameters, true, null, null)));
        }
        
        /// <summary>
        /// The base calls this to build its container, so the empty container defined below is all
        /// this context ever tracks.
        /// </summary>
        protected override EntityContainer CreateEntityContainer()
        {
            return new FileUploadContextEntityContainer();
        }
        
        internal sealed class FileUploadContextEntityContainer : EntityContainer
        {
            public FileUploadContextEntityContainer()
            {
            }
        }
        
        /// <summary>
        /// Gives WebDomainClient the channel shape: each operation is a Begin/End pair in the
        /// asynchronous pattern, and each End returns the Begin call's result.
        /// </summary>
        [ServiceContractAttribute()]
        public interface IFileUploadServiceContract
        {
            /// <summary>
            /// The Action and ReplyAction strings must match those of the service endpoint, and
            /// server errors arrive as DomainServiceFault under the declared fault action.
            /// </summary>
            [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/FileUploadService/CancelUpload", ReplyAction="http://tempuri.org/FileUploadService/CancelUploadResponse")]
            [FaultContractAttribute(typeof(DomainServiceFault), Action="http://tempuri.org/FileUploadService/CancelUploadDomainServiceFault", Name="DomainServiceFault", Namespace="DomainServices")]
            System.IAsyncResult BeginCancelUpload(System.Collections.Generic.List<UploadFileInfoContract> files, System.AsyncCallback callback, object asyncState);
            
            System.Collections.Generic.List<UploadFileInfoContract> EndCancelUpload(System.IAsyncResult result);
            
            [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/FileUploadService/GetFileUploadInfo", ReplyAction="http://tempuri.org/FileUploadService/GetFileUploadInfoResponse")]
            [FaultContractAttribute(typeof(DomainServiceFault), Action="http://tempuri.org/FileUploadService/GetFileUploadInfoDomainServiceFault", Name="DomainServiceFault", Namespace="DomainServices")]
            System.IAsyncResult BeginGetFileUploadInfo(UploadFileInfoContract fi, System.AsyncCallback callback, object asyncState);
            
            UploadFileInfoContract EndGetFileUploadInfo(System.IAsyncResult result);
            
            [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/FileUploadService/Uploading", ReplyAction="http://tempuri.org/FileUploadService/UploadingResponse")]
            [FaultContractAttribute(typeof(DomainServiceFault), Action="http://tempuri.org/FileUploadService/UploadingDomainServiceFault", Name="DomainServiceFault", Namespace="DomainServices")]
            System.IAsyncResult BeginUploading(UploadFileInfoContract fi, byte[] bytes, System.AsyncCallback callback, object asyncState);
            
            UploadFileInfoContract EndUploading(System.IAsyncResult result);
        }
    }
}
