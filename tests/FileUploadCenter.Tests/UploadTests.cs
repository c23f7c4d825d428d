/*
 * Runs the upload service as a separate dotnet process on a free loopback port for each test,
 * storing files in an uploads folder inside the test's temporary folder. The tests then drive the
 * page through upload, cancel and resume, and compare what the service stored with the local
 * source files. The constructor waits until the port accepts TCP connections, and Dispose kills
 * the process. Completed parses the last uploadCompleted call the page printed, and Held reads how
 * many bytes the service holds for a row's file id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel.DomainServices.Client;
using System.Text.Json;
using FileUploadCenter.Web.Service;
using Silverlight;
using SilverlightHost;
using Xunit;

namespace FileUploadCenter.Tests
{
    /// <summary>Upload and cancel against the service stand-in, started on a free loopback port.</summary>
    public class UploadTests : HostedPage, IDisposable
    {
        /// <summary>
        /// Chosen once per instance, and used both for the service's --urls and for the page's
        /// address.
        /// </summary>
        private readonly int port = FreePort();
        private readonly string uploads;
        private readonly Process service;

        public UploadTests()
        {
            uploads = Path.Combine(folder, "uploads");
            service = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "FileUploadService.dll"), "--urls", "http://127.0.0.1:" + port, "--uploads", uploads }) { RedirectStandardOutput = true });
            // Polls every 100 ms; after 200 failed tries the exception filter no longer matches,
            // so the SocketException escapes and the test fails.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Dispose();
                    break;
                }
                catch (SocketException) when (tries < 200)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // Waiting for exit makes sure the process is gone before the next test starts its own
            // service.
            service.Kill();
            service.WaitForExit();
        }

        private long Held(FileUploadModel.UploadFileInfo file)
        {
            // The service stores each file under its FileId in the uploads folder; a missing file
            // counts as 0 bytes held.
            var stored = new FileInfo(Path.Combine(uploads, file.FileId));
            return stored.Exists ? stored.Length : 0;
        }

        private JsonElement[] Completed()
        {
            string call;
            lock (printed)
                call = printed.LastOrDefault(line => line.StartsWith("page: uploadCompleted("));
            // "page: uploadCompleted(" is 22 characters, and the extra character dropped is the
            // closing ')', leaving a JSON array of file objects; returns null until such a call
            // has been printed.
            return call == null ? null : JsonDocument.Parse(call.Substring(22, call.Length - 23)).RootElement.EnumerateArray().ToArray();
        }

        // Starts the upload and raises the hidden Cancel button's Click once the first block is back.
        private void CancelAfterFirstBlock()
        {
            // The clicked flag makes Cancel fire only once, at the first progress change of row 0
            // with Uploaded above 0.
            bool clicked = false;
            Plugin.Invoke(() =>
            {
                Rows[0].PropertyChanged += (sender, e) =>
                {
                    if (!clicked && Rows[0].Uploaded > 0)
                        Plugin.Click(Button("btnCancel"));
                    clicked |= Rows[0].Uploaded > 0;
                };
                // The handler is attached and Upload is clicked inside one Invoke, so no progress
                // change of row 0 can happen before the handler is in place.
                Plugin.Click(Button("btnUpload"));
            });
            // Cancel opens one confirm window; the page waits on the user's answer.
            WaitFor(() => Plugin.Windows.Count == 1);
            System.Threading.Thread.Sleep(500);   // the blocks in flight come back, and no new one starts
        }

        [Fact]
        public void UploadSendsEveryFileAndHandsTheListToThePage()
        {
            Start(port);
            string first = NewFile("a.jpg", 1000000), second = NewFile("b.png", 500000);
            AddFiles(first, second);
            Host.Run("click btnUpload");
            // Completion shows only as a printed call, so the test polls for it.
            WaitFor(() => Completed() != null);

            JsonElement[] list = Completed();
            Assert.Equal(new[] { "a.jpg:1000000", "b.png:500000" }, list.Select(f => f.GetProperty("fileName").GetString() + ":" + f.GetProperty("fileSize").GetInt64()));
            // serverUrl is read here as a local file path, and its bytes must match the source
            // file exactly.
            Assert.Equal(File.ReadAllBytes(first), File.ReadAllBytes(list[0].GetProperty("serverUrl").GetString()));
            Assert.Equal(File.ReadAllBytes(second), File.ReadAllBytes(list[1].GetProperty("serverUrl").GetString()));
            Assert.Empty(Rows);
            // After completion the grid is empty and only Add stays enabled.
            Assert.True(Button("btnAddFile").IsEnabled && !Button("btnUpload").IsEnabled && !Button("btnClearAll").IsEnabled);

            // Files the server holds whole, shown as sent as a confirmed cancel leaves them, finish once.
            AddFiles(first, second);
            // Whole copies stored under each FileId, with Uploaded set to FileSize, recreate the
            // state a confirmed cancel leaves behind.
            Plugin.Invoke(() => Rows.ForEach(file =>
            {
                File.Copy(file.LocalPath.FullName, Path.Combine(uploads, file.FileId));
                file.Uploaded = file.FileSize;
            }));
            Host.Run("click btnUpload");
            WaitFor(() => Rows.Count == 0);
            // The sleep gives a second, duplicate completion call time to appear before the count
            // is checked.
            System.Threading.Thread.Sleep(500);
            lock (printed)
                Assert.Equal(2, printed.Count(line => line.StartsWith("page: uploadCompleted(")));
        }

        [Fact]
        public void ConfirmedCancelTakesTheServersOffsetsAndResetsTheButtons()
        {
            Start(port);
            AddFiles(NewFile("a.jpg", 1000000), NewFile("b.png", 500000));
            CancelAfterFirstBlock();
            // While the cancel question is open, leaving the page asks for confirmation.
            Host.Run("unload");
            Assert.True(Printed("unload: \"确认离开页面上传已完成，离开后将停止上传，确认离开吗？\""));

            Plugin.Invoke(() => Rows.ForEach(file => file.Uploaded = 0));   // only the server's answer restores them
            Host.Run("click OKButton");
            WaitFor(() => Button("btnUpload").IsEnabled);
            // After confirming, each row's Uploaded equals the byte count the service holds, and
            // at least one file is only partly sent.
            Assert.All(Rows, file => Assert.Equal(Held(file), file.Uploaded));
            Assert.Contains(Rows, file => file.Uploaded > 0 && file.Uploaded < file.FileSize);
            Assert.True(Button("btnAddFile").IsEnabled && Button("btnClear").IsEnabled && !Button("btnCancel").IsEnabled && !Button("btnClearAll").IsEnabled);
        }

        [Fact]
        public void DeclinedCancelLetsANewUploadResumeFromTheServersOffsets()
        {
            Start(port);
            string first = NewFile("a.jpg", 1000000);
            AddFiles(first, NewFile("b.png", 500000));
            CancelAfterFirstBlock();
            // Declining closes the window and enables Upload again.
            Host.Run("click CancelButton");
            Assert.True(Button("btnUpload").IsEnabled);

            long held = Held(Rows[0]), resumedAt = -1;
            Plugin.Invoke(() =>
            {
                // The handler records Uploaded at the first change it sees; setting Uploaded to 0
                // fires it too, so resumedAt is set back to -1 afterwards.
                Rows[0].PropertyChanged += (sender, e) => resumedAt = resumedAt < 0 ? Rows[0].Uploaded : resumedAt;
                Rows[0].Uploaded = 0;
                resumedAt = -1;
            });
            Host.Run("click btnUpload");
            WaitFor(() => Completed() != null);
            // The service held 409600 bytes of a.jpg, and the new upload first reported exactly
            // that offset instead of starting again from 0.
            Assert.Equal(409600, held);
            Assert.Equal(held, resumedAt);
            Assert.Equal(File.ReadAllBytes(first), File.ReadAllBytes(Completed()[0].GetProperty("serverUrl").GetString()));
        }

        [Fact]
        public void ServiceCallsCompleteWithoutACallbackAndFailWithoutAService()
        {
            Start(port);
            InvokeOperation<UploadFileInfoContract> answer = null;
            InvokeOperation<List<UploadFileInfoContract>> failed = null;
            int completed = 0;
            Plugin.Invoke(() =>
            {
                // Unknown id "new" is answered with Uploaded 0; the Completed handler is attached
                // after the call starts and still fires.
                answer = new FileUploadContext().GetFileUploadInfo(new UploadFileInfoContract { FileId = "new", FileSize = 5 });
                answer.Completed += (sender, e) => completed++;
                // This context points at a fresh free port where nothing listens, so the call ends
                // with an error and no value.
                failed = new FileUploadContext(new Uri("http://127.0.0.1:" + FreePort() + "/FileUploadService.svc")).CancelUpload(new List<UploadFileInfoContract>());
                failed.Completed += (sender, e) => completed++;
            });
            // Both handlers must run before either result is checked.
            WaitFor(() => completed == 2);
            Assert.False(answer.HasError);
            Assert.Equal("new", answer.Value.FileId);
            Assert.Equal(0, answer.Value.Uploaded);
            Assert.True(failed.HasError);
            Assert.Null(failed.Value);
        }
    }
}
