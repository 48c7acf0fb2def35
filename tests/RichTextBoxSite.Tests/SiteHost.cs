/*
 * Runs the site's Program with editor options overridden, so uploads land in a per-instance temp
 * folder under a small size cap, and removes that folder on disposal.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using RichTextBox;

namespace RichTextBoxSite.Tests;

/// <summary>The demo site as its Program starts it, with uploads kept in a temporary folder.</summary>
public sealed class SiteHost : WebApplicationFactory<Program>
{
    /// <summary>
    /// Kept small so tests can exceed it cheaply, for example with a 1025-byte upload.
    /// </summary>
    public const long MaxUploadBytes = 1024;

    public string Uploads { get; } = Directory.CreateTempSubdirectory("richtextbox-site-").FullName;

    /// <summary>
    /// Init-only, so it must be set in the object initializer, before the host is built and the
    /// options callback reads it.
    /// </summary>
    public bool RequireValidLicense { get; init; }

    protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
        => builder.ConfigureServices(services => services.Configure<RichTextBoxOptions>(options =>
        {
            options.UploadPhysicalPath = Uploads;
            options.MaxUploadBytes = MaxUploadBytes;
            options.RequireValidLicense = RequireValidLicense;
        }));

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (Directory.Exists(Uploads))
            Directory.Delete(Uploads, recursive: true);
    }
}
