using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
namespace FileUploadModel
{
    /// <summary>
    /// Represents a collection of UploadFileInfo objects
    /// </summary>
    public class UploadFileCollection : ObservableCollection<UploadFileInfo>, INotifyPropertyChanged
    {
    }
}
