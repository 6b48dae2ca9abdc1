/*
 * Saves uploaded files under the web root's Media folder and removes them from there. UploadFile
 * writes the new file under a fresh name, then deletes the file it replaces, and returns the new
 * name for the caller to store. Both DeleteFile overloads resolve bare names against the same
 * Media/folder path, so callers never pass full paths.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace RalroVan.Common.Services.SaveFile;

public interface ISaveFileService
{
    /// <summary>
    /// Stores the file under wwwroot/Media/FolderName with a new unique name, deletes OldFileName
    /// when given, and returns the new name.
    /// </summary>
    string UploadFile(SaveFileServiceRequest request);
    void DeleteFile(string fileName, string folderName);
    void DeleteFile(List<string> fileNames, string folderName);
}

public class SaveFileServiceRequest
{
    public IFormFile File { get; set; }
    public string FolderName { get; set; }
    public string OldFileName { get; set; }
}

public class SaveFileService : ISaveFileService
{
    private readonly IWebHostEnvironment _environment;

    public SaveFileService(IWebHostEnvironment environment)
    {
        _environment = environment;
    }

    public string UploadFile(SaveFileServiceRequest request)
    {
        var folder = Path.Combine(_environment.WebRootPath, "Media", request.FolderName);
        // Creates the folder on first use and does nothing when it already exists.
        Directory.CreateDirectory(folder);
        // A new Guid plus the client's extension: award.png becomes <guid>.png, so two uploads
        // with the same client name never overwrite each other.
        var fileName = Guid.NewGuid() + Path.GetExtension(request.File.FileName);
        using (var stream = new FileStream(Path.Combine(folder, fileName), FileMode.Create))
        {
            request.File.CopyTo(stream);
        }

        // The old file is removed only after the new one is written, so a failed copy leaves the
        // old file in place.
        if (!string.IsNullOrEmpty(request.OldFileName))
        {
            DeleteFile(request.OldFileName, request.FolderName);
        }

        return fileName;
    }

    public void DeleteFile(string fileName, string folderName)
    {
        File.Delete(Path.Combine(_environment.WebRootPath, "Media", folderName, fileName));
    }

    public void DeleteFile(List<string> fileNames, string folderName)
    {
        fileNames.ForEach(name => DeleteFile(name, folderName));
    }
}
