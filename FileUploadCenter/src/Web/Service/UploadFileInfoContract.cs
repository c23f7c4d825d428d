/*
 * Holds one file's upload description as a serializable RIA Services complex object: its id, name,
 * total size, server path and bytes uploaded so far. Each property is backed by a private field
 * and exposed as a data member. Every setter follows the same pattern: skip if unchanged, raise
 * the changing notification, validate, store, then raise the changed notification.
 */
namespace FileUploadCenter.Web.Service
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.ServiceModel.DomainServices.Client;


    /// <summary>
    /// 文件信息描述。
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/FileUploadCenter.Web.Service")]
    public sealed class UploadFileInfoContract : ComplexObject
    {
        
        /// <summary>
        /// Only the FileId setter writes this field, so each change to it passes through
        /// notification and validation.
        /// </summary>
        private string _fileId;
        
        private string _fileName;

        private long _fileSize;
        
        private string _serverUrl;
        
        private long _uploaded;
        
        /// <summary>
        /// 文件Id。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FileId
        {
            get
            {
                return _fileId;
            }
            set
            {
                // The string != operator compares by value, so assigning an equal string raises no
                // notifications and skips validation.
                if ((_fileId != value))
                {
                    // Changing is raised before validation and assignment, and Changed after, so
                    // listeners see the old value during Changing and the new value during
                    // Changed.
                    this.RaiseDataMemberChanging("FileId");
                    // The proposed value is validated before the field is written, so validation
                    // runs while the field still holds the old value.
                    this.ValidateProperty("FileId", value);
                    _fileId = value;
                    this.RaiseDataMemberChanged("FileId");
                }
            }
        }

        /// <summary>
        /// 文件名。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                if ((_fileName != value))
                {
                    this.RaiseDataMemberChanging("FileName");
                    this.ValidateProperty("FileName", value);
                    _fileName = value;
                    this.RaiseDataMemberChanged("FileName");
                }
            }
        }
        
        /// <summary>
        /// 文件大小。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long FileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                // A new instance starts with FileSize 0, so assigning 0 to it is a no-op with no
                // events.
                if ((_fileSize != value))
                {
                    this.RaiseDataMemberChanging("FileSize");
                    this.ValidateProperty("FileSize", value);
                    _fileSize = value;
                    this.RaiseDataMemberChanged("FileSize");
                }
            }
        }
        
        /// <summary>
        /// 文件暂存路径。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerUrl
        {
            get
            {
                return _serverUrl;
            }
            set
            {
                // A new instance starts with a null ServerUrl, so assigning null changes nothing
                // and raises no events.
                if ((_serverUrl != value))
                {
                    this.RaiseDataMemberChanging("ServerUrl");
                    this.ValidateProperty("ServerUrl", value);
                    _serverUrl = value;
                    this.RaiseDataMemberChanged("ServerUrl");
                }
            }
        }
        
        /// <summary>
        /// 已上传大小。
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long Uploaded
        {
            get
            {
                return _uploaded;
            }
            set
            {
                // Uploaded also starts at 0; for example, assigning 0 does nothing, while
                // assigning 4096 raises Changing, validates, stores 4096 and raises Changed.
                if ((_uploaded != value))
                {
                    this.RaiseDataMemberChanging("Uploaded");
                    this.ValidateProperty("Uploaded", value);
                    _uploaded = value;
                    this.RaiseDataMemberChanged("Uploaded");
                }
            }
        }
    }
}
