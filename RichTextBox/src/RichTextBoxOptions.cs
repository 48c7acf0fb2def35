using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Options;

namespace RichTextBox;

/// <summary>
/// Configures the RichTextBox runtime endpoints, upload storage, gallery browsing, and license enforcement.
/// </summary>
public sealed class RichTextBoxOptions
{
    /// <summary>
    /// Gets or sets the server endpoint used to upload images and files.
    /// </summary>
    /// <example>/api/richtextbox/upload</example>
    public string UploadEndpoint { get; set; } = "/api/richtextbox/upload";

    /// <summary>
    /// Gets or sets the server endpoint used to retrieve gallery items.
    /// If <see langword="null"/>, the gallery endpoint is automatically derived from <see cref="UploadEndpoint"/>.
    /// </summary>
    /// <example>/api/richtextbox/upload/gallery</example>
    public string? GalleryEndpoint { get; set; }

    /// <summary>
    /// Gets or sets the web root relative folder where uploaded assets are stored.
    /// </summary>
    /// <example>uploads/richtextbox</example>
    public string UploadWebPath { get; set; } = "uploads/richtextbox";

    /// <summary>
    /// Gets or sets an optional explicit physical storage folder.
    /// If not set, uploads are stored under <c>wwwroot/uploads/richtextbox</c>.
    /// </summary>
    /// <example>C:\media\uploads</example>
    public string? UploadPhysicalPath { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether uploads and gallery browsing require a valid license.
    /// </summary>
    public bool RequireValidLicense { get; set; } = false;

    /// <summary>
    /// Gets or sets the content root relative folder containing the license file.
    /// </summary>
    /// <example>App_Data/licenses</example>
    public string LicenseContentRootRelativePath { get; set; } = "App_Data/licenses";

    /// <summary>
    /// Gets or sets the license file name used by the server license validation service.
    /// </summary>
    /// <example>RichTextBox.lic</example>
    public string LicenseFileName { get; set; } = "RichTextBox.lic";

    /// <summary>
    /// Gets or sets the tenant or customer license number.
    /// </summary>
    public string LicenseNumber { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets an optional message returned to the user when validation fails.
    /// </summary>
    public string? LicenseMessage { get; set; }

    /// <summary>
    /// Gets or sets the maximum upload size, in bytes.
    /// </summary>
    /// <example>10485760</example>
    public long MaxUploadBytes { get; set; } = 10 * 1024 * 1024;

    /// <summary>
    /// Gets the set of allowed image extensions.
    /// </summary>
    public ISet<string> AllowedImageExtensions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp"
    };

    /// <summary>
    /// Gets the set of allowed generic file attachments.
    /// </summary>
    public ISet<string> AllowedFileExtensions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        ".pdf", ".txt", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".zip", ".rar", ".csv", ".json", ".xml"
    };
}
