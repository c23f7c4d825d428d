/*
 * Lets a user pick local files and upload them to a domain service in fixed-size chunks,
 * continuing from the offset the server reports for each file. Clicking upload asks the server for
 * every file's current offset, and each reply starts a chain for that file: every chunk reply
 * triggers the next chunk read, so files upload side by side with one chunk in flight per file.
 * The chains share the UploadDataContext list and totals, the canceled flag, and the uploadKey
 * with its uploadKeyFinished entry, which stops late callbacks once the run is done. When the
 * totals meet, UploadFinished passes the file list to page script and resets the control.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Browser;
using FileUploadCenter.Web.Service;
using FileUploadModel;
using System.ServiceModel.DomainServices.Client;
using System.ServiceModel.DomainServices.Client.ApplicationServices;

namespace FileUploadCenter
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Holds the file list bound to the grid plus the TotalUploaded and TotalFileSize figures
        /// that decide when a run is complete.
        /// </summary>
        private UploadDataContext context;
        /// <summary>
        /// Domain service client; every server call below is asynchronous and reports back through
        /// a callback.
        /// </summary>
        private FileUploadContext dataContext;

        /// <summary>
        /// Chunk size of 409,600 bytes: a 1,000,000-byte file goes up as 409,600 + 409,600 +
        /// 180,800.
        /// </summary>
        private int blockSize = 400 * 1024;

        /// <summary>
        /// True while the cancel confirmation is open; it stops new chunk reads, but a chunk
        /// already sent still calls back.
        /// </summary>
        private bool canceled = false;

        //由父血传进来的参数
        private string cip = string.Empty;
        /// <summary>
        /// Holds the dialog filter string built by FilterFormat, not the raw extension list.
        /// </summary>
        private string ext = string.Empty;
        /// <summary>
        /// Compared against FileInfo.Length in bytes; with the parameterless constructor it stays
        /// 0, so CheckFileSize then accepts only zero-length files.
        /// </summary>
        private long maxFileSize = 0;

        //本次上传的标识
        private string uploadKey = string.Empty;

        //上传标识是否已全部完成
        Dictionary<string, bool> uploadKeyFinished = new Dictionary<string, bool>();

        public MainPage()
        {
            InitializeComponent();

            btnCancel.Visibility = Visibility.Collapsed;//隐藏"取消"按钮
        }

        /// <summary>
        /// 从父窗体传过来的参数初始化上传控件
        /// </summary>
        public MainPage(string cip, string ext, string fSize):this()
        {
            this.cip = cip;
            this.ext = FilterFormat(ext);
            // long.Parse throws FormatException if fSize is not a whole number, so the host page
            // must pass a numeric size.
            this.maxFileSize = long.Parse(fSize);
        }

        /// <summary>
        /// 将以|隔开的扩展名，拼成文件对话框使用的过滤字符串.
        /// </summary>
        private string FilterFormat(string ext)
        {
            // Example: "jpg|png" splits to ["jpg","png"], the loop builds "*.jpg;*.png", and the
            // result is "jpg,png|*.jpg;*.png", a description followed by a pattern as
            // OpenFileDialog.Filter expects.
            string[] formatStr = ext.Split('|');
            string formatDesc = string.Empty;
            for (int i = 0; i < formatStr.Length; i++)
            {
                formatDesc += "*." + formatStr[i];
                //添加;
                if (i != formatStr.Length-1)
                    formatDesc += ";";
            }
            return ext.Replace("|", ",") + "|" + formatDesc;
        }

        [ScriptableMember]
        public string OnBeforeUnload()
        {
            // Page script can call this before leaving; a non-empty string is returned only while
            // some bytes have gone up but not all, so nothing is returned before a run starts or
            // after it completes.
            string confimStr = string.Empty;
            if (context.TotalUploaded != 0 &&
                context.TotalUploaded < context.TotalFileSize)
            {
                confimStr = "确认离开页面上传已完成，离开后将停止上传，确认离开吗？";
            }
            return confimStr;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            context = new UploadDataContext();
            this.DataContext = context;
            dataContext = new FileUploadContext();

            // Registers this control under the given name so page script can reach its
            // ScriptableMember methods such as OnBeforeUnload.
            HtmlPage.RegisterScriptableObject("bf268284a5c84ea2a3a6b2ebe68b0747", this);

            string hostUrl = dataContext.Domain;
            // Builds a javascript: URL that calls the page's $.OperateLog with the service domain
            // and the registration name; Eval runs it in the page.
            string url = string.Format("javascript:$.OperateLog('{0}','{1}');", hostUrl, "bf268284a5c84ea2a3a6b2ebe68b0747");
            HtmlPage.Window.Eval(url);
        }

        private void btnAddFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Multiselect = true,
                Filter = this.ext
            };
            
            if (dialog.ShowDialog() == true)
            {
                string addMsg = string.Empty;
                foreach (FileInfo fi in dialog.Files)
                {
                    // The id hashes cip, name, length and the time to the millisecond, so the same
                    // file added twice at different moments gets different ids; the server replies
                    // are matched back by this id.
                    string md5 = MD5.GetMd5String(cip + fi.Name + fi.Length + DateTime.Now.ToString("yyyyMMddHHmmssfff"));

                    // A file whose full path is already listed is skipped silently.
                    if (context.UploadFileList.FirstOrDefault(f => f.LocalPath.FullName == fi.FullName) != null)    //查看文件是否已存在上传列表
                    {
                        continue;
                    }

                    if (!CheckFileSize(fi.Length))
                    {
                        // Oversized files are left out; addMsg only decides whether the message
                        // below is shown.
                        addMsg = addMsg + ";" + fi.Name; //记录太大的文件
                        continue;
                    }

                    UploadFileInfo uFile = new UploadFileInfo();
                    uFile.FileId = md5;
                    uFile.FileName = fi.Name;
                    uFile.FileSize = fi.Length;
                    uFile.Uploaded = 0;
                    uFile.LocalPath = fi;

                    context.UploadFileList.Add(uFile);
                }

                if (addMsg.Length > 0)
                    MessageBox.Show("文件过大,无法上传");

                btnUpload.IsEnabled = context.UploadFileList.Count > 0;
            }
        }

        /// <summary>
        /// 检查文件大小是否在允许范围内
        /// </summary>
        private bool CheckFileSize(long size)
        {
            return size <= maxFileSize;
        }

        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            // Asks the server to cancel records for the listed files and drops the previous run
            // key before a new run begins.
            CancelAllUploads();

            btnAddFile.IsEnabled = false;
            btnClear.IsEnabled = false;
            btnUpload.IsEnabled = false;
            btnClearAll.IsEnabled = true;
            btnCancel.IsEnabled = true;

            // This key marks the current upload run. uploadKeyFinished records whether that run
            // has finished.
            uploadKey = MD5.GetMd5String(DateTime.Now.ToString());
            // CancelAllUploads has just removed the previous key, so Add does not meet a duplicate
            // even when two clicks fall in the same second and hash to the same key.
            uploadKeyFinished.Add(uploadKey, false);

            // One offset query per file; replies arrive independently and each starts that file's
            // own chunk chain.
            foreach (UploadFileInfo fileInfo in context.UploadFileList)
            {
                //向服务器查询已上传的位置，再继续上传
                dataContext.GetFileUploadInfo(
                    new UploadFileInfoContract
                    {
                        FileId = fileInfo.FileId,
                        FileName = fileInfo.FileName,
                        FileSize = fileInfo.FileSize,
                        Uploaded = fileInfo.Uploaded
                    },
                    GetFileUploadInfo_Completed,
                    null);
            }
        }

        private void GetFileUploadInfo_Completed(InvokeOperation<UploadFileInfoContract> operation)
        {
            UploadFileInfoContract result = operation.Value;
            // A null reply, or a file no longer in the list, ends that file's chain without any
            // message.
            if (result == null)
                return;

            var newFileInfo = context.UploadFileList.SingleOrDefault(f => f.FileId == result.FileId);
            if (newFileInfo == null)
                return;

            newFileInfo.Uploaded = result.Uploaded;

            // Bytes left means read the next chunk; exactly complete means keep the server URL and
            // still call in, so the completion branch can check the totals; an offset past the
            // size does nothing.
            if (newFileInfo.FileSize > newFileInfo.Uploaded)
            {
                UploadFileConfigBlock(newFileInfo);
            }
            else if (newFileInfo.FileSize == newFileInfo.Uploaded)
            {
                newFileInfo.ServerUrl = result.ServerUrl;
                UploadFileConfigBlock(newFileInfo);
            }
        }

        //文件上传的主流程：从文件中读出一块写进byteStract并上传
        private void UploadFileConfigBlock(UploadFileInfo fileInfo)
        {
            // Once the run is marked finished, callbacks from other files stop here; an empty key,
            // after a cancel or a finish, skips this check.
            if (uploadKey != string.Empty && uploadKeyFinished.ContainsKey(uploadKey) && uploadKeyFinished[uploadKey])
                return;

            lock (this)
            {
                if (canceled)
                    return;

                if (fileInfo.Uploaded < fileInfo.FileSize)
                {
                    FileStream localFileStream = fileInfo.LocalPath.OpenRead();
                    // Seeks to the server's offset so reading carries on where the server's stored
                    // data ends.
                    localFileStream.Seek(fileInfo.Uploaded, SeekOrigin.Begin);

                    int readSize = blockSize;
                    // Example: FileSize 1,000,000 and Uploaded 819,200 leave 180,800 bytes, less
                    // than blockSize, so readSize becomes 180,800; the int cast holds because the
                    // remainder is below blockSize here.
                    if (readSize > fileInfo.FileSize - fileInfo.Uploaded)
                    {
                        readSize = (int)(fileInfo.FileSize - fileInfo.Uploaded);
                    }

                    byte[] byteStract = new byte[readSize];
                    try
                    {
                        localFileStream.Read(byteStract, 0, readSize);

                        // The contract carries the offset before this chunk; the server's reply
                        // gives the new offset in Uploading_Completed.
                        this.dataContext.Uploading(
                            new UploadFileInfoContract
                            {
                                FileId = fileInfo.FileId,
                                FileName = fileInfo.FileName,
                                FileSize = fileInfo.FileSize,
                                Uploaded = fileInfo.Uploaded
                            },
                            byteStract,
                            Uploading_Completed,
                            null);
                    }
                    finally
                    {
                        // The stream is closed whether or not the call throws; the chunk is
                        // already copied into byteStract, so closing does not affect the send.
                        localFileStream.Close();
                        localFileStream.Dispose();
                        localFileStream = null;
                    }
                }
                else if (context.TotalUploaded >= context.TotalFileSize)
                {
                    //所有文件上传完毕
                    uploadKeyFinished[uploadKey] = true;
                    // Marking the key first means any other chain reaching this point returns at
                    // the top check, so UploadFinished is scheduled once per run.
                    UIHelper.SetTimeout(1000, UploadFinished);
                }
            }
        }

        private void Uploading_Completed(InvokeOperation<UploadFileInfoContract> operation)
        {
            UploadFileInfoContract result = operation.Value;
            if (result == null)
                return;

            var newFileInfo = context.UploadFileList.SingleOrDefault(f => f.FileId == result.FileId);
            if (newFileInfo == null)
                return;

            // Storing the server's offset and then reading the next chunk keeps exactly one chunk
            // per file in flight.
            newFileInfo.Uploaded = result.Uploaded;
            newFileInfo.ServerUrl = result.ServerUrl;
            UploadFileConfigBlock(newFileInfo);
        }

        //上传取消按钮都将取消所有进程
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            lock (this)
            {
                // Set before the dialog opens so chains stop at their next callback while the user
                // decides.
                canceled = true;
                btnCancel.IsEnabled = false;

                ConfirmWin win = new ConfirmWin()
                   {
                       Message = "你确定要取消所有上传任务吗？文件将不能继续上传"
                   };
                win.Closed += win_Closed;
                win.Show();
            }
        }

        //取消对话框关闭事件:是则取消所有上传任务,否则可重新上传
        private void win_Closed(object sender, EventArgs eArg)
        {
            ConfirmWin win = sender as ConfirmWin;

            //如果按下取消，不中断
            if (win.DialogResult != true)
            {
                // Choosing no clears the flag and re-enables upload; chains already stopped are
                // not resumed, and a new click re-queries the offsets.
                canceled = false;
                btnUpload.IsEnabled = true;
                return;
            }

            // Snapshot of the current offsets sent to the server with the cancel request.
            List<UploadFileInfoContract> cancelList = new List<UploadFileInfoContract>();
            foreach (UploadFileInfo fileInfo in this.context.UploadFileList)
            {
                cancelList.Add(new UploadFileInfoContract
                {
                    FileId = fileInfo.FileId,
                    FileName = fileInfo.FileName,
                    FileSize = fileInfo.FileSize,
                    Uploaded = fileInfo.Uploaded
                });
            }

            // The callback syncs local offsets with the server's reply and then resets the
            // buttons; it runs after the key below has been cleared.
            dataContext.CancelUpload(cancelList, operation =>
            {
                if (operation.Value != null)
                {
                    foreach (var cancelFileInfo in operation.Value)
                    {
                        var newFileInfo = context.UploadFileList.SingleOrDefault(f => f.FileId == cancelFileInfo.FileId);
                        if (newFileInfo != null)
                        {
                            newFileInfo.Uploaded = cancelFileInfo.Uploaded;
                        }
                    }
                }

                canceled = false;
                btnAddFile.IsEnabled = true;
                btnClear.IsEnabled = true;
                btnUpload.IsEnabled = true;
                btnCancel.IsEnabled = false;
                btnCancel.Content = "取消";
                btnClearAll.IsEnabled = false;
            },
            null);

            // The run key is dropped at once, before the server replies.
            uploadKeyFinished.Remove(uploadKey);
            uploadKey = string.Empty;
        }

        //清除选中的文件
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (dgFileList.SelectedItems == null)
                return;

            List<UploadFileInfo> FileList = new List<UploadFileInfo>(); // 选中的文件 
            // Grid rows that are not UploadFileInfo are ignored.
            foreach (object obj in dgFileList.SelectedItems)
            {
                UploadFileInfo fileInfo = obj as UploadFileInfo;
                if (fileInfo == null)
                    continue;
                FileList.Add(fileInfo);
            }

            int fileToClear = 0;
            foreach (UploadFileInfo item in FileList)
            {
                fileToClear++;
                this.context.UploadFileList.Remove(item);
            }

            // Counts only rows actually removed, so a selection of other items still shows the
            // alert.
            if(fileToClear == 0)
            {
                ConfirmWin.ShowAlert("未选中文件");
            }

            if (this.context.UploadFileList.Count == 0)
            {
                btnUpload.IsEnabled = false;
            }
        }

        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            ConfirmWin.ShowAlert("确定要清除所有已选择文件吗？");
        }

        /// <summary>
        /// 取消服务器上所有文件的上传记录，并重置上传标识
        /// </summary>
        private void CancelAllUploads()
        {
            List<UploadFileInfoContract> upInfo = new List<UploadFileInfoContract>();

            foreach (UploadFileInfo fileInfo in context.UploadFileList)
            {
                upInfo.Add(new UploadFileInfoContract
                {
                    FileId = fileInfo.FileId,
                    FileName = fileInfo.FileName,
                    FileSize = fileInfo.FileSize,
                    Uploaded = fileInfo.Uploaded
                });
            }
            // No callback, so the server's reply and any failure are ignored.
            dataContext.CancelUpload(upInfo, null, null);
            // Dictionary.Remove returns false rather than throwing for a missing or empty key, so
            // this runs even when no run was started.
            uploadKeyFinished.Remove(uploadKey);
            uploadKey = string.Empty;
        }

        /// <summary>
        /// 全部上传完成后，向JS发送已上传的文件列表，并重置上传控件
        /// </summary>
        private void UploadFinished()
        {
            // Builds a JSON array by hand, with names and URLs inserted as they are. Two files
            // give [{"fileName":"a.txt","fileSize":10,"serverUrl":"..."},{...}]; the counter i
            // adds a comma after every entry but the last.
            string fileListStr = "[";
            int i = 0;
            foreach (UploadFileInfo fileInfo in this.context.UploadFileList)
            {
                i++;
                fileListStr = fileListStr +
                    "{\"fileName\":\"" + fileInfo.FileName +
                    "\",\"fileSize\":" + fileInfo.FileSize +
                    ",\"serverUrl\":\"" + fileInfo.ServerUrl +
                    "\"}";
                if (i != this.context.UploadFileList.Count)
                    fileListStr = fileListStr + ",";
            }
            fileListStr = fileListStr + "]";

            // CancelAllUploads reads the list, so it must run before Clear empties it.
            CancelAllUploads();
            this.context.UploadFileList.Clear();

            btnAddFile.IsEnabled = true;
            btnClear.IsEnabled = true;
            btnUpload.IsEnabled = false;
            btnClearAll.IsEnabled = false;
            canceled = false;
            btnCancel.Content = "取消";
            btnCancel.IsEnabled = false;

            // Calls the page's global uploadCompleted function with the JSON text.
            HtmlPage.Window.Invoke("uploadCompleted", fileListStr);
        }
    }
}
