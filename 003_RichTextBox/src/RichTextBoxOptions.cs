/*
 * Holds the settings that the endpoint mapping and the handlers read: route patterns, web and
 * physical upload locations, license settings, the upload size limit and the two extension
 * allow-lists.
 */
using System;
using System.Collections.Generic;

namespace RichTextBox;

public sealed class RichTextBoxOptions
{
    private const string DefaultLicensePath = "RichTextBox.lic";

    public string UploadEndpoint { get; set; } = "/richtextbox/upload";
    public string GalleryEndpoint { get; set; } = "/richtextbox/gallery";
    public string UploadWebPath { get; set; } = "/uploads";
    public string? UploadPhysicalPath { get; set; }
    public bool RequireValidLicense { get; set; } = true;
    /// <summary>
    /// An alias of LicenseContentRootRelativePath. Setting it to null or whitespace resets the path
    /// to "RichTextBox.lic".
    /// </summary>
    public string? LicenseFileName
    {
        get => LicenseContentRootRelativePath;
        set => LicenseContentRootRelativePath = string.IsNullOrWhiteSpace(value) ? DefaultLicensePath : value;
    }
    public string LicenseContentRootRelativePath { get; set; } = DefaultLicensePath;
    public string LicenseNumber { get; set; } = "30076785";
    public string LicenseMessage { get; set; } = "RichTextBox is licensed.";
    /// <summary>
    /// 4 × 1024 × 1024 = 4,194,304 bytes. It is compared both with Content-Length and with the
    /// buffered body.
    /// </summary>
    public long MaxUploadBytes { get; set; } = 4 * 1024 * 1024;
    /// <summary>
    /// The set ignores case and its contents can be changed even though the property is get-only.
    /// Entries need the leading dot to match Path.GetExtension.
    /// </summary>
    public ISet<string> AllowedImageExtensions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        ".jpg",
        ".jpeg",
        ".png",
        ".gif",
        ".webp"
    };
    public ISet<string> AllowedFileExtensions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        ".zip",
        ".rar",
        ".pdf",
        ".doc",
        ".docx",
        ".xls",
        ".xlsx",
        ".rtf",
        ".txt",
        ".mp4",
        ".mp3"
    };
}
