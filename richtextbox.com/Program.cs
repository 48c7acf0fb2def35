/*
 * Builds the demo site host with Razor pages, the library's static web assets, the editor's
 * services and its upload endpoints, and also serves a configured physical upload folder.
 */
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using RichTextBox;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorPages();
builder.Services.AddRichTextBox();

var app = builder.Build();
app.UseStaticFiles();

// Uploads stored outside wwwroot are served under their web path as well.
var richTextBoxOptions = app.Services.GetRequiredService<IOptions<RichTextBoxOptions>>().Value;
if (richTextBoxOptions.UploadPhysicalPath is { } uploadPhysicalPath)
{
    // PhysicalFileProvider needs its root directory to exist, so the folder is created before the
    // provider is built.
    Directory.CreateDirectory(uploadPhysicalPath);
    app.UseStaticFiles(new StaticFileOptions
    {
        FileProvider = new PhysicalFileProvider(uploadPhysicalPath),
        RequestPath = "/" + richTextBoxOptions.UploadWebPath.Trim('/')
    });
}

app.MapRazorPages();
app.MapRichTextBoxUploads();
app.Run();
