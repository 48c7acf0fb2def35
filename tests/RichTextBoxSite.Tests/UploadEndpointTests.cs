/*
 * Exercises the site's upload endpoints over HTTP against a SiteHost that keeps uploads in a temp
 * folder. The tests store a multipart upload and fetch it back from its returned URL, and check
 * the wwwroot fallback when no physical path is set. They also cover refusals with JSON messages,
 * gallery listings by folder and the licence check. Refused uploads must leave the upload folder
 * empty.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using RichTextBox;

namespace RichTextBoxSite.Tests;

public sealed class UploadEndpointTests : IDisposable
{
    /// <summary>
    /// Request body for image uploads; both the stored file and the served URL must return exactly
    /// these bytes.
    /// </summary>
    private static readonly byte[] Png = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3];

    private readonly SiteHost _host = new();

    public void Dispose() => _host.Dispose();

    /// <summary>
    /// A null folder leaves the form field out, so the file goes to the upload root; another host
    /// can be passed in to test different options.
    /// </summary>
    private Task<HttpResponseMessage> UploadAsync(string fileName, byte[] bytes, string? folder = "pics", WebApplicationFactory<Program>? host = null)
    {
        var form = new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", fileName } };
        if (folder is not null)
            form.Add(new StringContent(folder), "folder");
        return (host ?? _host).CreateClient().PostAsync("/api/richtextbox/upload", form);
    }

    private async Task<JsonElement> GalleryAsync(string query)
        => await _host.CreateClient().GetFromJsonAsync<JsonElement>("/api/richtextbox/upload/gallery" + query);

    [Fact]
    public async Task Upload_stores_the_file_which_the_site_then_serves()
    {
        var response = await UploadAsync("My photo.png", Png);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var json = await response.Content.ReadFromJsonAsync<JsonElement>();
        Assert.True(json.GetProperty("success").GetBoolean());
        Assert.Equal("image", json.GetProperty("type").GetString());
        var storedFileName = json.GetProperty("storedFileName").GetString()!;
        // The stored name keeps the original base name, space included, followed by an underscore
        // and further text.
        Assert.StartsWith("My photo_", storedFileName);
        Assert.Equal("/uploads/richtextbox/pics/" + storedFileName, json.GetProperty("url").GetString());
        Assert.Equal(Png, await File.ReadAllBytesAsync(Path.Combine(_host.Uploads, "pics", storedFileName)));
        // Fetching the returned URL shows the upload folder is served under its web path.
        Assert.Equal(Png, await _host.CreateClient().GetByteArrayAsync(json.GetProperty("url").GetString()));
    }

    [Fact]
    public async Task Upload_without_a_wwwroot_folder_stores_under_the_content_roots_wwwroot()
    {
        // The content root is the temp folder and the physical path is cleared, so storage falls
        // back to wwwroot beneath the content root.
        using var host = _host.WithWebHostBuilder(builder => builder
            .UseContentRoot(_host.Uploads)
            .ConfigureServices(services => services.Configure<RichTextBoxOptions>(options => options.UploadPhysicalPath = null)));

        var response = await UploadAsync("a.png", Png, host: host);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var url = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("url").GetString()!;
        // The URL begins with '/', so appending it to 'wwwroot' gives the file's path relative to
        // the content root.
        Assert.Equal(Png, await File.ReadAllBytesAsync(Path.Combine(_host.Uploads, "wwwroot" + url)));
    }

    [Fact]
    public async Task Upload_refuses_missing_oversized_and_unsupported_files()
    {
        // The SVG is refused by its extension even though its content is well formed; the last
        // case uses 1025 bytes, one over the SiteHost cap.
        var cases = new[]
        {
            (await UploadAsync("empty.png", []), "Image file is required."),
            (await UploadAsync("tool.exe", [1, 2, 3]), "Unsupported file extension: .exe"),
            (await UploadAsync("drawing.svg", "<svg xmlns=\"http://www.w3.org/2000/svg\"/>"u8.ToArray()), "Unsupported file extension: .svg"),
            (await UploadAsync("big.png", new byte[SiteHost.MaxUploadBytes + 1]), $"Maximum allowed file size is {SiteHost.MaxUploadBytes} bytes.")
        };

        foreach (var (response, message) in cases)
        {
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            var json = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.False(json.GetProperty("success").GetBoolean());
            Assert.Equal(message, json.GetProperty("message").GetString());
        }

        // No refusal may create any file or folder, not even the requested pics folder.
        Assert.Empty(Directory.EnumerateFileSystemEntries(_host.Uploads));
    }

    [Fact]
    public async Task Gallery_lists_folders_and_allowed_files_inside_the_upload_root()
    {
        await UploadAsync("a.png", Png);
        await UploadAsync("notes.pdf", [1], folder: null);
        // Written to disk directly, bypassing the endpoint, so the listing must filter it out by
        // its extension.
        File.WriteAllBytes(Path.Combine(_host.Uploads, "pics", "skipped.exe"), [1]);

        var root = await GalleryAsync("");
        // Folders are listed before files, and the pdf is typed file rather than image.
        Assert.Collection(root.GetProperty("items").EnumerateArray(),
            folder => Assert.Equal("pics:folder", $"{folder.GetProperty("name")}:{folder.GetProperty("type")}"),
            file => Assert.StartsWith("file:notes_", $"{file.GetProperty("type")}:{file.GetProperty("name")}"));

        var pics = await GalleryAsync("?folder=pics");
        var image = Assert.Single(pics.GetProperty("items").EnumerateArray());
        Assert.Equal("image", image.GetProperty("type").GetString());
        Assert.StartsWith("/uploads/richtextbox/pics/a_", image.GetProperty("url").GetString());

        // A folder that escapes the root is replaced by the root: folder comes back empty and the
        // items equal the root listing.
        var escaped = await GalleryAsync("?folder=../..");
        Assert.Equal("", escaped.GetProperty("folder").GetString());
        Assert.Equal(root.GetProperty("items").GetRawText(), escaped.GetProperty("items").GetRawText());
    }

    [Fact]
    public async Task Licence_status_is_invalid_and_refuses_uploads_when_required()
    {
        // The status endpoint answers in plain text and reports False in this test setup.
        Assert.Equal("False", await _host.CreateClient().GetStringAsync("/api/richtextbox/upload/gallery-license"));

        // A separate host with RequireValidLicense set; its refused upload must leave that host's
        // own folder empty.
        using var licensed = new SiteHost { RequireValidLicense = true };
        var response = await UploadAsync("a.png", Png, host: licensed);

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Empty(Directory.EnumerateFileSystemEntries(licensed.Uploads));
    }
}
