using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace FileUploadModel
{
    public class UploadFileInfo : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler propertyChangedHandler;

        private long fileSize = 0;
        private long uploaded = 0;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChangedHandler = (PropertyChangedEventHandler)Delegate.Combine(this.propertyChangedHandler, value); }
            remove { this.propertyChangedHandler = (PropertyChangedEventHandler)Delegate.Remove(this.propertyChangedHandler, value); }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void PropertyChangedHandler(string propertyName)
        {
            if (this.propertyChangedHandler != null)
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// UPLOADED文件unique id
        /// </summary>
        [Display(AutoGenerateField = false)]
        public string FileId { get; set; }

        /// <summary>
        /// 源文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 源文件大小
        /// </summary>
        public long FileSize
        {
            get { return fileSize; }
            set
            {
                fileSize = value;
                PropertyChangedHandler("FileSize");
                // UploadedPercent has no setter and depends on FileSize, so bound screens must be
                // told to re-read it here.
                PropertyChangedHandler("UploadedPercent");
            }
        }

        public long Uploaded 
        {
            get { return uploaded; }
            set
            {
                uploaded = value;
                PropertyChangedHandler("Uploaded");
                // Each progress update raises two notifications, so the percentage display
                // refreshes along with the byte count.
                PropertyChangedHandler("UploadedPercent");
            }
        }

        public double UploadedPercent
        {
            get
            {
                // Returns 0 while FileSize is 0 so a size not yet set never divides by zero.
                // Otherwise it rounds to two decimals, e.g. 512 of 2048 bytes gives 25. Uploaded
                // is not capped, so it can exceed 100.
                return FileSize == 0 ? 0 : Math.Round(((double)Uploaded / (double)FileSize) * 100, 2);
            }
        }

        public FileInfo LocalPath { get; set; }

        public string ServerUrl { get; set; }

        public UploadFileInfo()
        {
        }
    }
}
