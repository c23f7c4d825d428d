/*
 * Tracks one file's upload as a bindable object. Setting FileSize or Uploaded raises a change
 * notification for that property and for the derived UploadedPercent, so a bound progress display
 * refreshes without the percent ever being set directly.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace FileUploadModel
{
    public class UploadFileInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private long fileSize = 0;
        private long uploaded = 0;

        /// <summary>
        /// Raises PropertyChanged for the given name; when nothing is subscribed, nothing happens.
        /// </summary>
        protected void PropertyChangedHandler(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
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
                // UploadedPercent has no setter, so each input that feeds it must announce its
                // change too.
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
                PropertyChangedHandler("UploadedPercent");
            }
        }

        public double UploadedPercent
        {
            get
            {
                // A zero size yields 0 instead of dividing by zero; e.g. 512 of 2048 bytes gives
                // 25, rounded to two decimals.
                return FileSize == 0 ? 0 : Math.Round((double)Uploaded / FileSize * 100, 2);
            }
        }

        public FileInfo LocalPath { get; set; }

        public string ServerUrl { get; set; }

        public UploadFileInfo()
        {
        }
    }
}
