/*
 * Tests the application host against a temporary content root that starts with no licence file.
 * Each test builds its own host through WebApplicationFactory, with the content root and the
 * physical upload folder inside a fresh temp directory. The upload, gallery and folder-creation
 * requests must all return the plain-text licence refusal. The licence service must name the
 * file's location when it is missing, and name the differing value when the file's number or
 * message does not match.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using RichTextBox;

namespace RichTextBox003.Tests;

public sealed class ExampleHostTests : IDisposable
{
    private const string LicenseRefusal = "ERROR:RichTextBox license not found. Place RichTextBox.lic in the application root.";

    /// <summary>
    /// Each test instance gets its own directory. It is both the content root and the parent of the
    /// upload folder, so the one recursive delete in Dispose clears everything.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("richtextbox003-").FullName;

    private string Uploads => Path.Combine(_root, "uploads");

    public void Dispose() => Directory.Delete(_root, recursive: true);

    private WebApplicationFactory<Program> CreateHost() =>
        new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
        {
            builder.UseContentRoot(_root);
            builder.ConfigureServices(services =>
                services.Configure<RichTextBoxOptions>(options => options.UploadPhysicalPath = Uploads));
        });

    /// <summary>
    /// With null, no licence file is written, so the service finds none; the status is read from
    /// the built host before the host is disposed.
    /// </summary>
    private RichTextBoxLicenseStatus LicenseStatus(string? licenseFile = null)
    {
        if (licenseFile is not null)
            File.WriteAllText(Path.Combine(_root, "RichTextBox.lic"), licenseFile);

        using var host = CreateHost();
        return host.Services.GetRequiredService<IRichTextBoxLicenseService>().Current;
    }

    [Fact]
    public async Task Upload_gallery_and_folder_creation_answer_the_licence_refusal()
    {
        using var host = CreateHost();
        var client = host.CreateClient();

        var responses = new[]
        {
            await client.PostAsync("/richtextbox/upload?name=a.png", new ByteArrayContent([1, 2, 3])),
            await client.GetAsync("/richtextbox/gallery"),
            await client.PostAsync("/richtextbox/gallery", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["action"] = "create-folder",
                ["name"] = "pics"
            }))
        };

        foreach (var response in responses)
        {
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Equal(LicenseRefusal, await response.Content.ReadAsStringAsync());
        }

        // Passes when the upload folder was never created or is still empty, so a refused request
        // must leave nothing behind.
        Assert.False(Directory.Exists(Uploads) && Directory.EnumerateFileSystemEntries(Uploads, "*", SearchOption.AllDirectories).Any());
    }

    [Fact]
    public void Missing_licence_file_names_where_to_place_it()
    {
        var status = LicenseStatus();

        Assert.False(status.IsValid);
        Assert.Contains($"Place it in the application content root at '{Path.Combine(_root, "RichTextBox.lic")}'", status.ErrorMessage);
    }

    /// <summary>
    /// In the second case the number matches and only the message differs, which shows that comment
    /// lines and spaces around '=' are accepted.
    /// </summary>
    [Theory]
    [InlineData("LicenseNumber=12345\nLicenseMessage=RichTextBox is licensed.", "RichTextBox license number mismatch")]
    [InlineData("# comment\nLicenseNumber = 30076785\nLicenseMessage = Someone else's licence", "RichTextBox license message mismatch")]
    public void Licence_file_that_does_not_match_the_options_says_which_value_differs(string licenseFile, string expected)
    {
        var status = LicenseStatus(licenseFile);

        Assert.False(status.IsValid);
        Assert.StartsWith($"{expected} in '{Path.Combine(_root, "RichTextBox.lic")}'", status.ErrorMessage);
    }
}
