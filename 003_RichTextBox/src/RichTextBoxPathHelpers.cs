/*
 * Maps the upload area between web URLs and disk paths and cleans user-supplied folder and file
 * names. ResolveUploadRoot picks the physical root, and ResolvePhysicalFolder joins a folder onto
 * it but returns null when the result leaves that root. BuildWebAssetPath builds the matching URL.
 * The other helpers drop invalid characters, dot segments and separators, and walk '/'-separated
 * folder strings up and down.
 */
using Microsoft.AspNetCore.Hosting;

namespace RichTextBox;

internal static class RichTextBoxPathHelpers
{
    /// <summary>
    /// An explicit UploadPhysicalPath wins; otherwise the web path is placed under WebRootPath, or
    /// ContentRoot/wwwroot when that is empty. For example, "media/img/" becomes webroot/media/img.
    /// </summary>
    internal static string ResolveUploadRoot(IWebHostEnvironment environment, RichTextBoxOptions options)
    {
        if (!string.IsNullOrWhiteSpace(options.UploadPhysicalPath))
        {
            return Path.GetFullPath(options.UploadPhysicalPath);
        }

        var webRoot = string.IsNullOrWhiteSpace(environment.WebRootPath)
            ? Path.Combine(environment.ContentRootPath, "wwwroot")
            : environment.WebRootPath;

        return Path.Combine(webRoot, NormalizeWebPath(options.UploadWebPath).TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
    }

    /// <summary>
    /// With root /data/up, "a/b" gives /data/up/a/b, while "../x" resolves to /data/x and returns
    /// null. The trailing separator on the root prefix stops /data/upload from matching. An empty
    /// folder returns uploadRoot as given.
    /// </summary>
    internal static string? ResolvePhysicalFolder(string uploadRoot, string? folder)
    {
        if (string.IsNullOrEmpty(folder))
        {
            return uploadRoot;
        }

        var combined = Path.Combine(uploadRoot, folder.Replace('/', Path.DirectorySeparatorChar));
        var fullPath = Path.GetFullPath(combined);
        var rootFullPath = Path.GetFullPath(uploadRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        return !fullPath.StartsWith(rootFullPath, StringComparison.OrdinalIgnoreCase)
            && !string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar), uploadRoot.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase)
            ? null
            : fullPath;
    }

    /// <summary>
    /// The folder is inserted verbatim: "uploads", "a/b" and "x.png" give "/uploads/a/b/x.png".
    /// </summary>
    internal static string BuildWebAssetPath(string uploadWebPath, string? folder, string fileName)
    {
        var basePath = NormalizeWebPath(uploadWebPath);
        return string.IsNullOrEmpty(folder)
            ? basePath + "/" + fileName
            : $"{basePath}/{folder}/{fileName}";
    }

    /// <summary>
    /// Both slash kinds split segments, and "." or ".." segments are dropped, not resolved, so
    /// "/a/../b/" becomes "a/b".
    /// </summary>
    internal static string NormalizeFolderPath(string? folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
        {
            return string.Empty;
        }

        var invalidChars = Path.GetInvalidFileNameChars();
        var segments = folder
            .Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(segment => NormalizeFolderName(segment, invalidChars))
            .Where(segment => !string.IsNullOrWhiteSpace(segment))
            .ToArray();

        return string.Join('/', segments);
    }

    internal static string? NormalizeFolderName(string? folderName)
    {
        return NormalizeFolderName(folderName, Path.GetInvalidFileNameChars());
    }

    internal static string? NormalizeFolderName(string? folderName, char[] invalidChars)
    {
        if (string.IsNullOrWhiteSpace(folderName))
        {
            return string.Empty;
        }

        if (folderName == "." || folderName == "..")
        {
            return string.Empty;
        }

        // The platform's invalid set may not include a backslash, so the Replace calls strip any
        // separator that is still left.
        var cleaned = new string(folderName.Where(ch => !invalidChars.Contains(ch)).ToArray()).Trim();
        return cleaned.Replace("/", string.Empty, StringComparison.Ordinal).Replace("\\", string.Empty, StringComparison.Ordinal);
    }

    /// <summary>
    /// Spaces become dashes and runs of dashes collapse, so "a - b" becomes "a---b" and then "a-b".
    /// Blank input gives "upload".
    /// </summary>
    internal static string CreateSafeFileStem(string fileStem)
    {
        if (string.IsNullOrWhiteSpace(fileStem))
        {
            return "upload";
        }

        var invalidChars = Path.GetInvalidFileNameChars();
        var cleaned = new string(fileStem.Where(ch => !invalidChars.Contains(ch)).ToArray()).Trim();
        cleaned = cleaned.Replace(" ", "-", StringComparison.Ordinal);

        while (cleaned.Contains("--", StringComparison.Ordinal))
        {
            cleaned = cleaned.Replace("--", "-", StringComparison.Ordinal);
        }

        return string.IsNullOrWhiteSpace(cleaned) ? "upload" : cleaned.Trim('-');
    }

    internal static string? CombineFolder(string? currentFolder, string childFolder)
    {
        return string.IsNullOrEmpty(currentFolder) ? childFolder : currentFolder + "/" + childFolder;
    }

    /// <summary>
    /// Returns null at the root, an empty string for a top-level folder, and otherwise the part
    /// before the last '/': "a/b/c" gives "a/b".
    /// </summary>
    internal static string? GetParentFolder(string? currentFolder)
    {
        if (string.IsNullOrEmpty(currentFolder))
        {
            return null;
        }

        var index = currentFolder.LastIndexOf('/');
        return index < 0 ? string.Empty : currentFolder[..index];
    }

    /// <summary>
    /// Ensures one leading '/' and no trailing '/': "uploads/" gives "/uploads", and blank input
    /// gives "/uploads".
    /// </summary>
    internal static string NormalizeWebPath(string webPath)
    {
        if (string.IsNullOrWhiteSpace(webPath))
        {
            return "/uploads";
        }

        return webPath.StartsWith('/') ? webPath.TrimEnd('/') : "/" + webPath.TrimEnd('/');
    }
}
