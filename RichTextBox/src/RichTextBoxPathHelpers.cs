/*
 * Maps client-supplied folder paths and file names to disk locations and web URLs for the upload
 * and gallery endpoints. NormalizeFolderPath produces the relative, slash-separated form that the
 * other helpers and the endpoints pass around. The resolve and build helpers join that form onto a
 * physical root or onto the web path.
 */
using Microsoft.AspNetCore.Hosting;

namespace RichTextBox;

internal static class RichTextBoxPathHelpers
{
    /// <summary>
    /// UploadPhysicalPath wins when set; otherwise the web root (or ContentRootPath/wwwroot when
    /// there is none) is joined with UploadWebPath minus its leading slash.
    /// </summary>
    internal static string ResolveUploadRoot(IWebHostEnvironment environment, RichTextBoxOptions options)
        => options.UploadPhysicalPath
           ?? Path.Combine(environment.WebRootPath ?? Path.Combine(environment.ContentRootPath, "wwwroot"), options.UploadWebPath.TrimStart('/'));

    internal static string ResolvePhysicalFolder(string uploadRoot, string folder)
        => string.IsNullOrWhiteSpace(folder)
            ? uploadRoot
            : Path.Join(uploadRoot, folder[0] == '/' ? folder[1..] : folder);

    internal static string BuildWebAssetPath(string uploadWebPath, string folder, string fileName)
        => NormalizeWebPath(Path.Combine("/", uploadWebPath, folder, fileName));

    internal static string NormalizeFolderPath(string folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
            return string.Empty;

        var folderPath = folder.Replace('\\', '/').Trim();
        // Empty segments and "." and ".." segments are dropped, so " /a//../b " becomes "a/b".
        var segments   = folderPath.Split('/', StringSplitOptions.RemoveEmptyEntries)
                                   .Where(s => s != "." && s != "..");

        return string.Join('/', segments);
    }

    internal static string NormalizeFolderName(string folderName, char[] invalidChars)
    {
        if (string.IsNullOrWhiteSpace(folderName))
            throw new ArgumentException("Folder name is required.", nameof(folderName));

        folderName = folderName.Trim();

        if (folderName is "." or "..")
            throw new ArgumentException("Folder name is not valid.", nameof(folderName));

        if (folderName.Any(ch => invalidChars.Contains(ch)))
            throw new ArgumentException("Folder name contains invalid path characters.", nameof(folderName));

        return folderName;
    }

    internal static string NormalizeFolderName(string folderName)
        => NormalizeFolderName(folderName, Path.GetInvalidFileNameChars());

    internal static string CreateSafeFileStem(string fileStem)
    {
        var invalid  = Path.GetInvalidFileNameChars();
        // Each invalid file-name character of the current platform becomes '_', and a stem that is
        // left blank becomes "asset".
        var cleaned  = new string(fileStem.Select(ch => invalid.Contains(ch) ? '_' : ch).ToArray()).Trim();

        return string.IsNullOrWhiteSpace(cleaned) ? "asset" : cleaned;
    }

    internal static string CombineFolder(string currentFolder, string childFolder)
        => string.IsNullOrWhiteSpace(currentFolder)
            ? NormalizeFolderName(childFolder)
            : $"{NormalizeFolderPath(currentFolder)}/{NormalizeFolderName(childFolder)}";

    internal static string GetParentFolder(string currentFolder)
    {
        var normalized = NormalizeFolderPath(currentFolder);

        // "a/b/c" gives "a/b", while a single segment or an empty path gives "", the upload root.
        return normalized.Contains('/')
            ? normalized[..normalized.LastIndexOf('/')]
            : string.Empty;
    }

    internal static string NormalizeWebPath(string webPath)
        => webPath.Replace('\\', '/').Replace("//", "/");
}
