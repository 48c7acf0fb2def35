/*
 * Registers the server side of the editor from one base pattern: a POST upload endpoint, a GET
 * gallery listing and a GET license-status check. The upload and gallery handlers read
 * RichTextBoxOptions on each request and can enforce the license. They resolve disk locations
 * through RichTextBoxPathHelpers, so the folder paths they accept, store and return share one
 * normalized form. Uploads are saved under a generated unique name and answered with JSON that
 * describes the stored asset, and the gallery lists the subfolders and allowed files of one
 * folder. RichTextBoxLicenseStatus, the value the license service returns, is declared here as
 * well.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace RichTextBox;

public static class RichTextBoxEndpointRouteBuilderExtensions
{
    /// <summary>
    /// Without an explicit pattern, the configured UploadEndpoint is used, so the gallery and
    /// license routes follow whichever base is chosen.
    /// </summary>
    public static IEndpointConventionBuilder MapRichTextBoxUploads(
        this IEndpointRouteBuilder endpoints,
        string? pattern = null)
    {
        ArgumentNullException.ThrowIfNull(endpoints);

        // Options are read once from the root provider here, only to compute route patterns; the
        // handlers read them again through IOptions on each request.
        var options = endpoints.ServiceProvider.GetRequiredService<IOptions<RichTextBoxOptions>>().Value;
        var uploadPattern = pattern ?? options.UploadEndpoint;

        // With the default upload pattern "/api/richtextbox/upload" this gives
        // "/api/richtextbox/upload/gallery"; TrimEnd keeps a trailing slash from producing
        // "//gallery".
        var galleryPattern = options.GalleryEndpoint ?? uploadPattern.TrimEnd('/') + "/gallery";

        var uploadGroup       = endpoints.MapGroup(uploadPattern);
        var galleryGroup      = endpoints.MapGroup(galleryPattern);
        // The suffix is appended to the gallery pattern, so the default route becomes
        // "/api/richtextbox/upload/gallery-license".
        var licenseStatusGroup = endpoints.MapGroup(galleryPattern + "-license");

        // Upload
        uploadGroup.MapPost(
            "",
            async (
                HttpContext context,
                IWebHostEnvironment environment,
                IOptions<RichTextBoxOptions> optionsAccessor,
                IRichTextBoxLicenseService licenseService) =>
            {
                var options = optionsAccessor.Value;

                // EnsureLicensed throws InvalidOperationException, so a failed check ends the
                // request with an exception rather than a JSON error body.
                if (options.RequireValidLicense)
                    licenseService.EnsureLicensed();

                var form = await context.Request.ReadFormAsync();
                // The client must send the upload in a multipart field named "file"; a missing
                // field and a zero-length file are rejected alike.
                var file = form.Files["file"];

                if (file is null || file.Length == 0)
                    return Results.Json(new { Success = false, Message = "Image file is required." }, statusCode: StatusCodes.Status400BadRequest);

                // The length is checked only after the whole form has been read; the default limit
                // is 10 * 1024 * 1024 = 10485760 bytes.
                if (file.Length > options.MaxUploadBytes)
                    return Results.Json(
                        new { Success = false, Message = $"Maximum allowed file size is {options.MaxUploadBytes} bytes." },
                        statusCode: StatusCodes.Status400BadRequest);

                // The extension includes its leading dot, and both sets compare
                // case-insensitively, so ".PNG" matches ".png"; a name without an extension gives
                // "", which neither default set contains.
                var extension = Path.GetExtension(file.FileName);
                // The image set is checked first and also decides the Type returned in the
                // response.
                var isImage = options.AllowedImageExtensions.Contains(extension);

                if (!isImage && !options.AllowedFileExtensions.Contains(extension))
                    return Results.Json(
                        new { Success = false, Message = $"Unsupported file extension: {extension}" },
                        statusCode: StatusCodes.Status400BadRequest);

                var uploadRoot = RichTextBoxPathHelpers.ResolveUploadRoot(environment, options);
                // The optional "folder" form field is normalized, so "..\a/./b/" becomes "a/b" and
                // an empty or missing value resolves to the upload root itself.
                var folder     = RichTextBoxPathHelpers.NormalizeFolderPath(form["folder"].ToString());
                var physicalFolder = RichTextBoxPathHelpers.ResolvePhysicalFolder(uploadRoot, folder);

                // Creates any missing intermediate folders and does nothing if the folder already
                // exists.
                Directory.CreateDirectory(physicalFolder);

                var safeStem  = RichTextBoxPathHelpers.CreateSafeFileStem(Path.GetFileNameWithoutExtension(file.FileName));
                // For "Hero.JPG" this stores "Hero_" plus 32 hex digits plus ".JPG", so two
                // uploads with the same original name land in separate files.
                var storedFileName = $"{safeStem}_{Guid.NewGuid():N}{extension}";
                var physicalPath   = Path.Combine(physicalFolder, storedFileName);

                await using (var stream = File.Create(physicalPath))
                    await file.CopyToAsync(stream);

                // Url is built from UploadWebPath and the folder even when UploadPhysicalPath
                // places the file elsewhere on disk.
                return Results.Json(
                    new
                    {
                        Success      = true,
                        FileName     = file.FileName,
                        StoredFileName = storedFileName,
                        Url          = RichTextBoxPathHelpers.BuildWebAssetPath(options.UploadWebPath, folder, storedFileName),
                        Size         = file.Length,
                        Type         = isImage ? "image" : "file",
                        Folder       = folder
                    });
            })
            .DisableAntiforgery();

        // Gallery
        galleryGroup.MapGet(
            "",
            (
                HttpContext context,
                IWebHostEnvironment environment,
                IOptions<RichTextBoxOptions> optionsAccessor,
                IRichTextBoxLicenseService licenseService) =>
            {
                var options = optionsAccessor.Value;

                if (options.RequireValidLicense)
                    licenseService.EnsureLicensed();

                var normalizedFolder   = RichTextBoxPathHelpers.NormalizeFolderPath(context.Request.Query["folder"].ToString());
                var uploadRoot         = RichTextBoxPathHelpers.ResolveUploadRoot(environment, options);
                var folderPath         = RichTextBoxPathHelpers.ResolvePhysicalFolder(uploadRoot, normalizedFolder);

                // A folder that does not exist is answered with an empty list and a null
                // ParentFolder instead of an error.
                if (!Directory.Exists(folderPath))
                    return Results.Json(new { Folder = normalizedFolder, ParentFolder = (string?)null, Items = Array.Empty<object>() });

                // For each subfolder, Url holds its relative folder path from CombineFolder, the
                // same form the "folder" query accepts, not a web address.
                var folders = Directory.GetDirectories(folderPath)
                    .Select(d => new DirectoryInfo(d))
                    .OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(d => new
                    {
                        Name   = d.Name,
                        Url    = RichTextBoxPathHelpers.CombineFolder(normalizedFolder, d.Name),
                        Folder = normalizedFolder,
                        Type   = "folder"
                    })
                    .ToList();

                // Only files whose extension is in one of the allowed sets are listed, so other
                // files stored in the folder are not shown.
                var files = Directory.GetFiles(folderPath)
                    .Select(f => new FileInfo(f))
                    .Where(f => options.AllowedImageExtensions.Contains(f.Extension)
                                || options.AllowedFileExtensions.Contains(f.Extension))
                    .OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(f => new
                    {
                        Name   = f.Name,
                        Url    = RichTextBoxPathHelpers.BuildWebAssetPath(options.UploadWebPath, normalizedFolder, f.Name),
                        Folder = normalizedFolder,
                        Type   = options.AllowedImageExtensions.Contains(f.Extension) ? "image" : "file",
                        Size   = f.Length
                    })
                    .ToList();

                return Results.Json(
                    new
                    {
                        Folder      = normalizedFolder,
                        ParentFolder = RichTextBoxPathHelpers.GetParentFolder(normalizedFolder),
                        Items       = folders.Cast<object>().Concat(files).ToList()
                    });
            })
            .DisableAntiforgery();

        // License status
        licenseStatusGroup.MapGet(
            "",
            async (
                HttpContext context,
                IWebHostEnvironment environment,
                IOptions<RichTextBoxOptions> optionsAccessor,
                IRichTextBoxLicenseService licenseService) =>
            {
                // This route never enforces the license and answers with the text of the bool,
                // "True" or "False".
                var status = licenseService.Current;
                return Results.Content(status.IsValid.ToString(), "text/plain");
            })
            .DisableAntiforgery();

        // Only the upload group is returned, so conventions a caller chains onto the result do not
        // reach the gallery or license-status routes.
        return uploadGroup;
    }
}

/// <summary>
/// Immutable snapshot of a license check, produced by IRichTextBoxLicenseService.Current.
/// </summary>
public sealed class RichTextBoxLicenseStatus
{
    /// <summary>
    /// Gets a value indicating whether the license is valid.
    /// </summary>
    public bool IsValid { get; init; }

    /// <summary>
    /// Gets the path of the license file.
    /// </summary>
    public string? LicenseFilePath { get; init; }

    public string? LicenseNumber { get; init; }

    public string? LicenseMessage { get; init; }

    /// <summary>
    /// EnsureLicensed uses this as the exception message when the status is not valid.
    /// </summary>
    public string? ErrorMessage { get; init; }
}
