/*
 * Aggregates size and upload progress over a collection of upload file entries so that bound views
 * can show totals. The context listens to the collection's change events and to each entry's
 * property changes. On any of these events it raises change notifications for the three totals, so
 * that views re-read them. The totals are computed on demand by summing the current list, so no
 * values are cached.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace FileUploadModel
{
    public class UploadDataContext : INotifyPropertyChanged
    {
        #region Notify inplementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name, and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void PropertyChangedHandler(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Starts non-null, so the totals work before any list is assigned, but the setter can
        /// later make it null.
        /// </summary>
        private UploadFileCollection _list = new UploadFileCollection();

        public UploadDataContext()
        {
            _list.CollectionChanged += _list_CollectionChanged;
        }

        private void _list_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Replace carry new items that need hooking, while every action,
            // including Remove and Reset, still refreshes the totals.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                // Added and replacing items get a handler, and none is ever unhooked; removed files
                // stay subscribed.
                foreach (UploadFileInfo info in e.NewItems)
                {
                    info.PropertyChanged += info_PropertyChanged;
                }
            }
            PropertyChangedHandler("TotalFileSize");
            PropertyChangedHandler("TotalUploaded");
            PropertyChangedHandler("TotalUploadedPercent");
        }

        /// <summary>
        /// A change to any property of any entry, whatever its name, refreshes all three totals.
        /// </summary>
        private void info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedHandler("TotalFileSize");
            PropertyChangedHandler("TotalUploaded");
            PropertyChangedHandler("TotalUploadedPercent");
        }

        public UploadFileCollection UploadFileList
        {
            get
            {
                return _list;
            }
            set
            {
                // The new list and its files get the handlers, so later changes refresh the totals.
                _list = value;
                if (_list != null)
                {
                    _list.CollectionChanged += _list_CollectionChanged;
                    foreach (UploadFileInfo info in _list)
                        info.PropertyChanged += info_PropertyChanged;
                }
                PropertyChangedHandler("UploadFileList");
            }
        }

        public long TotalFileSize
        {
            get
            {
                // A null list yields 0 instead of throwing.
                if (_list != null)
                {
                    return _list.Sum(a => a.FileSize);
                }
                else
                    return 0;
            }
        }

        public long TotalUploaded
        {
            get
            {
                if (_list != null)
                {
                    return _list.Sum(a => a.Uploaded);
                }
                else
                    return 0;
            }
        }

        public double TotalUploadedPercent
        {
            get
            {
                // Avoids dividing by zero when the list is empty or every file has size zero.
                if (TotalFileSize == 0)
                    return 0;
                // Rounds to two decimals: 512 of 2048 bytes gives 25, and 1 of 3 gives 33.33.
                return Math.Round((double)this.TotalUploaded / this.TotalFileSize * 100, 2);
            }
        }
    }
}
