// Stand-in for the site's FileUploadService.svc, the domain service the control calls: each operation is
// a POST of its parameters as JSON, as the stand-in RIA client sends them. Each file is stored under its
// FileId in the --uploads folder; the stored bytes stay, so a new upload resumes where the last stopped.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;

var app = WebApplication.Create(args);
string uploads = Directory.CreateDirectory(app.Configuration["uploads"] ?? "uploads").FullName;

// fi with Uploaded = the bytes held for its FileId, and ServerUrl (the stored file's path) once all are held.
UploadFileInfo Held(UploadFileInfo fi)
{
    var stored = new FileInfo(Path.Combine(uploads, fi.FileId));
    fi.Uploaded = stored.Exists ? stored.Length : 0;
    fi.ServerUrl = fi.Uploaded >= fi.FileSize ? stored.FullName : null;
    return fi;
}

app.MapPost("/FileUploadService.svc/GetFileUploadInfo", (Parameters p) => Held(p.Fi));
app.MapPost("/FileUploadService.svc/Uploading", (Parameters p) =>
{
    string path = Path.Combine(uploads, p.Fi.FileId);
    using (var stream = new FileStream(path, FileMode.OpenOrCreate))
    {
        stream.Position = p.Fi.Uploaded;
        stream.Write(p.Bytes);
    }
    UploadFileInfo fi = Held(p.Fi);
    fi.ServerUrl = path;
    return fi;
});
app.MapPost("/FileUploadService.svc/CancelUpload", (Parameters p) => p.Files.Select(Held).ToList());
app.Run();

class UploadFileInfo
{
    public string FileId { get; set; }
    public string FileName { get; set; }
    public long FileSize { get; set; }
    public string ServerUrl { get; set; }
    public long Uploaded { get; set; }
}

class Parameters
{
    public UploadFileInfo Fi { get; set; }
    public byte[] Bytes { get; set; }
    public List<UploadFileInfo> Files { get; set; }
}
