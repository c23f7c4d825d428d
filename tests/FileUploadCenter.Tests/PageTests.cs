/*
 * These tests drive the page through the Host and Plugin hooks. HostedPage points Plugin.Print at
 * a shared list and answers file dialogs from a preset string. Each test starts the page with an
 * init-params string, runs text commands such as clicks, selections and unload, and then checks
 * grid rows, button states, printed lines and open windows. Parallel runs are turned off because
 * Plugin's hooks and Application.Current are static and shared by every test in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using FileUploadModel;
using Silverlight;
using SilverlightHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileUploadCenter.Tests
{
    /// <summary>The page as the stand-in plug-in starts it and as its commands drive it.</summary>
    public abstract class HostedPage
    {
        /// <summary>
        /// Lines the page prints, written and read under a lock on the list itself; Printed and the
        /// subclasses' helpers take the same lock.
        /// </summary>
        protected readonly List<string> printed = new List<string>();
        /// <summary>
        /// A fresh temporary directory per test instance, so files with the same name in different
        /// tests never collide.
        /// </summary>
        protected readonly string folder = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// ReadLine returns this, so AddFiles sets it just before the click that opens the file
        /// dialog.
        /// </summary>
        protected string dialogAnswer = "";

        protected HostedPage()
        {
            // Print and ReadLine are static hooks, so each test instance re-points them at its own
            // list and answer, and Scriptable is emptied of objects registered by an earlier page.
            Plugin.Print = line => { lock (printed) printed.Add(line); };
            Plugin.ReadLine = () => dialogAnswer;
            Plugin.Scriptable.Clear();
        }

        protected static int FreePort()
        {
            // Binding port 0 makes the OS pick an unused loopback port; stopping the listener
            // frees it for the page or the service.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // The page's address; nothing listens on it unless a test starts the service there.
        protected string Start(int port, string ext = "jpg|png", string fSize = "51200000")
        {
            // Init params are comma-separated key=value pairs: ext lists the allowed extensions
            // separated by '|', and fSize is the size limit in bytes, which must be a whole
            // number.
            Host.Start("http://127.0.0.1:" + port + "/Default.aspx", "cip=demo,ext=" + ext + ",fSize=" + fSize);
            return "http://127.0.0.1:" + port;
        }

        protected string NewFile(string name, long length)
        {
            string path = Path.Combine(folder, name);
            var bytes = new byte[length];
            // The seed is the name's length, so "a.jpg" (seed 5) always gets the same bytes.
            new Random(name.Length).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        protected void AddFiles(params string[] paths)
        {
            // Paths are joined with ';', as the dialog prompt checked in the tests asks.
            dialogAnswer = string.Join(";", paths);
            Host.Run("click btnAddFile");
        }

        protected static MainPage Page
        {
            // Cast fails unless the root visual is a MainPage; after a failed Start it is null.
            get { return (MainPage)Application.Current.RootVisual; }
        }

        protected static Button Button(string name)
        {
            return (Button)Page.FindName(name);
        }

        protected static List<UploadFileInfo> Rows
        {
            // Returns a snapshot list, so later grid changes do not show in an earlier result.
            get { return ((DataGrid)Page.FindName("dgFileList")).ItemsSource.Cast<UploadFileInfo>().ToList(); }
        }

        protected bool Printed(string line)
        {
            lock (printed)
                return printed.Contains(line);
        }

        /// <summary>Waits, reading on the UI thread, until the condition holds.</summary>
        protected static void WaitFor(Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The condition is first read after one 50 ms sleep, via Plugin.Invoke on the UI
            // thread; past 20 seconds the Assert fails the test.
            for (bool done = false; !done; Plugin.Invoke(() => done = condition()))
            {
                Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out");
                System.Threading.Thread.Sleep(50);
            }
        }
    }

    public class PageTests : HostedPage
    {

        [Fact]
        public void StartLogsTheDomainAndNeedsAWholeFSize()
        {
            // The page logs an OperateLog call with its domain and a fixed key, and registers
            // itself as a scriptable object under that same key.
            string domain = Start(FreePort());
            Assert.True(Printed("page: $.OperateLog('" + domain + "','bf268284a5c84ea2a3a6b2ebe68b0747')"));
            Assert.Same(Page, Plugin.Scriptable["bf268284a5c84ea2a3a6b2ebe68b0747"]);

            // An fSize of "1.5" is not a whole number, so Start throws and no root visual is left.
            Assert.Throws<FormatException>(() => Start(FreePort(), fSize: "1.5"));
            Assert.Null(Application.Current.RootVisual);
        }

        [Fact]
        public void AddFilesListsThemAndSkipsTooLargeOnes()
        {
            Start(FreePort());
            string big = Path.Combine(folder, "big.jpg");
            // SetLength makes the file one byte over the default limit of 51200000 without writing
            // its bytes.
            using (var stream = File.Create(big))
                stream.SetLength(51200001);
            AddFiles(NewFile("a.jpg", 10), big, NewFile("b.png", 20));

            Assert.True(Printed("file dialog (jpg,png|*.jpg;*.png): paths separated by ';'"));
            // Each row shows as name:size:uploaded; the oversized file is left out and causes
            // exactly one message.
            Assert.Equal(new[] { "a.jpg:10:0", "b.png:20:0" }, Rows.Select(f => f.FileName + ":" + f.FileSize + ":" + f.Uploaded));
            Assert.Single(printed, "message: 文件过大,无法上传");
            Assert.True(Button("btnUpload").IsEnabled);

            // Restarting with a 15-byte limit replaces the page, so the 20-byte file is refused
            // and the grid starts empty.
            Start(FreePort(), fSize: "15");
            AddFiles(NewFile("c.jpg", 20));
            Assert.Empty(Rows);
        }

        [Fact]
        public void ClearSelectedRemovesTheRowsOrAlerts()
        {
            Start(FreePort());
            AddFiles(NewFile("a.jpg", 10), NewFile("b.png", 20));
            // "select 1" picks the first row, a.jpg, so only b.png remains.
            Host.Run("select 1");
            Host.Run("click btnClear");
            Assert.Equal("b.png", Rows.Single().FileName);

            // With nothing selected, one confirm window opens instead, and OKButton closes it.
            Host.Run("click btnClear");
            Assert.Equal("未选中文件", ((ConfirmWin)Plugin.Windows.Single()).Message);
            Host.Run("click OKButton");
            Assert.Empty(Plugin.Windows);

            Host.Run("select 1");
            Host.Run("click btnClear");
            Assert.Empty(Rows);
            // Once the grid is empty, Upload is disabled again.
            Assert.False(Button("btnUpload").IsEnabled);
        }

        [Fact]
        public void ClearAllShowsItsAlert()
        {
            Start(FreePort());
            AddFiles(NewFile("a.jpg", 10));
            // Upload is clicked first; ClearAll then opens a single confirm window with its
            // message.
            Host.Run("click btnUpload");
            Host.Run("click btnClearAll");
            Assert.Equal("确定要清除所有已选择文件吗？", ((ConfirmWin)Plugin.Windows.Single()).Message);
        }

        [Fact]
        public void LeavingIsNotQuestionedWhileNothingIsSent()
        {
            Start(FreePort());
            AddFiles(NewFile("a.jpg", 10));
            // No upload is running, so unload prints an empty question.
            Host.Run("unload");
            Assert.True(Printed("unload: \"\""));
        }
    }
}
