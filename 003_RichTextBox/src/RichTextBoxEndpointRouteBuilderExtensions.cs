/*
 * Registers three HTTP endpoints on one route group, with routes taken from RichTextBoxOptions: a
 * POST that saves one uploaded file under the upload folder, a GET that lists the subfolders and
 * image files of a folder, and a POST that creates a subfolder. Each handler first checks the
 * license service, and any failed check returns a plain-text "ERROR:" result with status 500.
 * Folder values pass through RichTextBoxPathHelpers, which normalizes them and maps them to a
 * physical folder under the upload root. A null mapping counts as an invalid path. Both gallery
 * handlers build their JSON through BuildGalleryPayload.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace RichTextBox;

public static class RichTextBoxEndpointRouteBuilderExtensions
{
    /// <summary>
    /// The upload route comes from pattern when one is given, otherwise from UploadEndpoint. The
    /// gallery route always comes from options and serves both GET and POST. Options are read here
    /// only to pick routes; handlers read optionsAccessor.Value on each request for limits and
    /// paths.
    /// </summary>
    public static IEndpointConventionBuilder MapRichTextBoxUploads(this IEndpointRouteBuilder endpoints, string? pattern = null)
    {
        var options = endpoints.ServiceProvider.GetRequiredService<IOptions<RichTextBoxOptions>>().Value;
        var uploadPattern = pattern ?? options.UploadEndpoint;
        var galleryPattern = options.GalleryEndpoint;
        // An empty-prefix group lets the three endpoints be returned as one convention builder, so
        // conventions the caller adds apply to all of them.
        var group = endpoints.MapGroup(string.Empty);

        group.MapPost(uploadPattern, async (HttpContext context,
            IWebHostEnvironment environment,
            IOptions<RichTextBoxOptions> optionsAccessor,
            IRichTextBoxLicenseService licenseService) =>
        {
            if (!licenseService.Current.IsValid)
                return Error("RichTextBox license not found. Place RichTextBox.lic in the application root.");

            var options = optionsAccessor.Value;
            // Rejects early from the declared length without reading the body. Requests with no
            // Content-Length skip this and are caught by the size check after buffering.
            if (context.Request.ContentLength is long contentLength && contentLength > options.MaxUploadBytes)
            {
                return Error("file too big");
            }

            var fileName = context.Request.Query["name"].ToString();
            var contentType = context.Request.Query["type"].ToString();

            // Path.GetExtension keeps the dot, so "Photo.JPG" becomes ".jpg". A name with no
            // extension yields an empty string and is rejected below.
            var extension = Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant();
            if (string.IsNullOrWhiteSpace(extension))
            {
                return Error("missing file extension");
            }

            var isImage = options.AllowedImageExtensions.Contains(extension) || !string.IsNullOrWhiteSpace(contentType) && contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase);
            var allowedExtensions = isImage ? options.AllowedImageExtensions : options.AllowedFileExtensions;
            if (!allowedExtensions.Contains(extension))
            {
                return Error("invalid file extension");
            }

            // The whole body is held in memory, so an oversized body is rejected before any folder
            // or file is created.
            using var buffer = new MemoryStream();
            await context.Request.Body.CopyToAsync(buffer, context.RequestAborted);
            if (buffer.Length > options.MaxUploadBytes)
            {
                return Error("file too big");
            }

            var uploadRoot = RichTextBoxPathHelpers.ResolveUploadRoot(environment, options);
            var currentFolder = RichTextBoxPathHelpers.NormalizeFolderPath(context.Request.Query["folder"]);
            var targetFolder = RichTextBoxPathHelpers.ResolvePhysicalFolder(uploadRoot, currentFolder);
            if (targetFolder is null)
            {
                return Error("invalid folder path");
            }
            Directory.CreateDirectory(targetFolder);

            var safeStem = RichTextBoxPathHelpers.CreateSafeFileStem(Path.GetFileNameWithoutExtension(fileName));
            // A fresh GUID in "N" format (32 hex digits, no hyphens) keeps uploads with the same
            // name from overwriting each other. "cat.png" is saved as "{stem}-{32 hex}.png".
            var savedFileName = $"{safeStem}-{Guid.NewGuid():N}{extension}";
            var physicalPath = Path.Combine(targetFolder, savedFileName);
            // The copy above left the position at the end. Without rewinding, the saved file would
            // be empty.
            buffer.Position = 0;

            await using (var fileStream = File.Create(physicalPath))
            {
                await buffer.CopyToAsync(fileStream, context.RequestAborted);
            }

            var webPath = RichTextBoxPathHelpers.BuildWebAssetPath(options.UploadWebPath, currentFolder, savedFileName);
            // On success the client gets "READY:" followed by the public web path of the file, as
            // plain text with status 200.
            return Results.Text($"READY:{webPath}", "text/plain");
        });

        group.MapGet(galleryPattern, (HttpContext context,
            IWebHostEnvironment environment,
            IOptions<RichTextBoxOptions> optionsAccessor,
            IRichTextBoxLicenseService licenseService) =>
        {
            if (!licenseService.Current.IsValid)
                return Error("RichTextBox license not found. Place RichTextBox.lic in the application root.");

            var options = optionsAccessor.Value;
            var currentFolder = RichTextBoxPathHelpers.NormalizeFolderPath(context.Request.Query["folder"]);
            var payload = BuildGalleryPayload(environment, options, currentFolder);
            if (payload is null)
            {
                return Error("invalid folder path");
            }

            return Results.Json(payload);
        });

        group.MapPost(galleryPattern, async (HttpContext context,
            IWebHostEnvironment environment,
            IOptions<RichTextBoxOptions> optionsAccessor,
            IRichTextBoxLicenseService licenseService) =>
        {
            if (!licenseService.Current.IsValid)
                return Error("RichTextBox license not found. Place RichTextBox.lic in the application root.");

            var options = optionsAccessor.Value;
            // The form is read only for form content types. Otherwise form stays null and every
            // value comes from the query string.
            var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync(context.RequestAborted) : null;
            var action = form?["action"].ToString() ?? context.Request.Query["action"].ToString();

            // Only the "create-folder" action is handled. Any other action gets a 400 JSON error
            // instead of the "ERROR:" text.
            if (!string.Equals(action, "create-folder", StringComparison.OrdinalIgnoreCase))
            {
                return Results.BadRequest(new { error = "Unsupported gallery action." });
            }

            var currentFolder = RichTextBoxPathHelpers.NormalizeFolderPath(form?["folder"].ToString() ?? context.Request.Query["folder"].ToString());
            var requestedName = form?["name"].ToString() ?? context.Request.Query["name"].ToString();
            var folderName = RichTextBoxPathHelpers.NormalizeFolderName(requestedName);
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return Results.BadRequest(new { error = "Folder name is required." });
            }

            var uploadRoot = RichTextBoxPathHelpers.ResolveUploadRoot(environment, options);
            // The new name is joined to the current folder and then resolved again, so the
            // combined path gets the same root check as any other folder.
            var nextFolder = RichTextBoxPathHelpers.CombineFolder(currentFolder, folderName);
            var physicalFolder = RichTextBoxPathHelpers.ResolvePhysicalFolder(uploadRoot, nextFolder);
            if (physicalFolder is null)
            {
                return Error("invalid folder path");
            }

            Directory.CreateDirectory(physicalFolder);

            // The response lists the folder just created rather than its parent.
            var payload = BuildGalleryPayload(environment, options, nextFolder);
            if (payload is null)
            {
                return Error("invalid folder path");
            }

            return Results.Json(payload);
        });

        return group;
    }

    private static object? BuildGalleryPayload(IWebHostEnvironment environment, RichTextBoxOptions options, string currentFolder)
    {
        var uploadRoot = RichTextBoxPathHelpers.ResolveUploadRoot(environment, options);
        var normalizedFolder = RichTextBoxPathHelpers.NormalizeFolderPath(currentFolder);
        var physicalFolder = RichTextBoxPathHelpers.ResolvePhysicalFolder(uploadRoot, normalizedFolder);
        if (physicalFolder is null)
        {
            return null;
        }
        // Creating the root on first use keeps the listing below from throwing when the upload
        // root does not exist yet.
        Directory.CreateDirectory(uploadRoot);

        // A folder that passes the path check but does not exist falls back to the root listing.
        // The returned currentFolder can therefore differ from the one requested.
        if (!Directory.Exists(physicalFolder))
        {
            normalizedFolder = string.Empty;
            physicalFolder = uploadRoot;
        }

        var folders = Directory.GetDirectories(physicalFolder)
            .Select(path => new DirectoryInfo(path))
            .OrderBy(info => info.Name, StringComparer.OrdinalIgnoreCase)
            .Select(info => new
            {
                name = info.Name,
                folder = RichTextBoxPathHelpers.CombineFolder(normalizedFolder, info.Name),
                type = "folder"
            })
            .ToArray();

        var files = Directory.GetFiles(physicalFolder)
            .Select(path => new FileInfo(path))
            .Where(file => options.AllowedImageExtensions.Contains(file.Extension))
            .OrderBy(file => file.Name, StringComparer.OrdinalIgnoreCase)
            .Select(file => new
            {
                name = file.Name,
                url = RichTextBoxPathHelpers.BuildWebAssetPath(options.UploadWebPath, normalizedFolder, file.Name),
                folder = normalizedFolder,
                size = file.Length,
                modified = file.LastWriteTimeUtc.ToString("O", CultureInfo.InvariantCulture),
                type = "image"
            })
            .ToArray();

        return new
        {
            currentFolder = normalizedFolder,
            currentPath = string.IsNullOrEmpty(normalizedFolder) ? "/" : $"/{normalizedFolder}",
            parentFolder = RichTextBoxPathHelpers.GetParentFolder(normalizedFolder),
            folders,
            files
        };
    }

    private static IResult Error(string message)
    {
        // Every failure in these handlers shares status 500 and the "ERROR:" prefix, the
        // counterpart of the "READY:" success text.
        return Results.Text("ERROR:" + message, "text/plain", statusCode: StatusCodes.Status500InternalServerError);
    }
}
