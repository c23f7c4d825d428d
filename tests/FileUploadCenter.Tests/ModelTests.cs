/*
 * xUnit tests of the model's byte-size text converter and its upload totals. The converter cases
 * fix the unit thresholds at powers of 1024, rounding to two decimals, and a dash for anything but
 * a long. The totals test follows two adds, one file's progress, a removal and a replaced list
 * through the change events the context raises. The last test checks one file's percent and the
 * order of its events.
 */
using System;
using System.Collections.Generic;
using FileUploadModel;
using Xunit;

namespace FileUploadCenter.Tests
{
    public class ModelTests
    {
        [Theory]
        [InlineData(1610612736L, "1.5")]      // GB: 1024³ and up
        [InlineData(1293942L, "1.23")]        // MB: 1.2340 to two decimals
        [InlineData(1024L, "1")]              // KB: 1024 and up
        [InlineData(1023L, "1023")]           // bytes as they are
        public void FileSizeTextUsesPowersOf1024AndTwoDecimals(long size, string text)
        {
            // For example, 1293942 / 1048576 is about 1.234 and shows as 1.23, while 1610612736 /
            // 1073741824 is exactly 1.5.
            Assert.Equal(text, new FileSizeConverter().Convert(size, typeof(string), null, null));
        }

        [Fact]
        public void FileSizeTextIsADashForAnythingButALongAndCannotConvertBack()
        {
            var converter = new FileSizeConverter();
            // This 1024 is an int, not a long, so it gets the dash just as null does.
            Assert.Equal("-", converter.Convert(1024, typeof(string), null, null));
            Assert.Equal("-", converter.Convert(null, typeof(string), null, null));
            Assert.Throws<NotSupportedException>(() => converter.ConvertBack("1", typeof(long), null, null));
        }

        [Fact]
        public void TotalsFollowTheFilesAndAnnounceTheirChanges()
        {
            var context = new UploadDataContext();
            var changed = new List<string>();
            context.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            Assert.Equal(0, context.TotalUploadedPercent);

            var first = new UploadFileInfo { FileSize = 1024 };
            context.UploadFileList.Add(first);
            context.UploadFileList.Add(new UploadFileInfo { FileSize = 3072 });
            Assert.Equal(new[] { "TotalFileSize", "TotalUploaded", "TotalUploadedPercent" }, changed.GetRange(0, 3));

            changed.Clear();
            first.Uploaded = 512;
            Assert.Equal(6, changed.Count);   // Uploaded and UploadedPercent each re-announce all three totals
            Assert.Equal(4096, context.TotalFileSize);
            Assert.Equal(512, context.TotalUploaded);
            // 512 of 1024 + 3072 = 4096 bytes gives 12.5 percent overall, while the file alone is
            // 512 / 1024 = 50.
            Assert.Equal(12.5, context.TotalUploadedPercent);
            Assert.Equal(50, first.UploadedPercent);

            context.UploadFileList.Remove(first);
            Assert.Equal(0, context.TotalUploaded);
            Assert.Equal(0, context.TotalUploadedPercent);

            var list = new UploadFileCollection { new UploadFileInfo { FileSize = 100 } };
            context.UploadFileList = list;
            changed.Clear();
            list[0].Uploaded = 50;
            list.Add(new UploadFileInfo { FileSize = 100 });
            // The replacement list is watched as well: 6 events come from list[0].Uploaded and 3
            // from the Add, and 50 of 200 bytes gives 25 percent.
            Assert.Equal(9, changed.Count);
            Assert.Equal(25, context.TotalUploadedPercent);
        }

        [Fact]
        public void FilePercentAnnouncesItselfAndIsZeroForAnEmptyFile()
        {
            var file = new UploadFileInfo();
            var changed = new List<string>();
            file.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            file.Uploaded = 10;
            // While FileSize is still 0 the percent is 0; once FileSize is 30, 10 / 30 shows as
            // 33.33.
            Assert.Equal(0, file.UploadedPercent);
            file.FileSize = 30;
            Assert.Equal(33.33, file.UploadedPercent);
            Assert.Equal(new[] { "Uploaded", "UploadedPercent", "FileSize", "UploadedPercent" }, changed);
        }
    }
}
