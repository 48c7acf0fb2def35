/*
 * Builds the license status from RichTextBoxOptions and the content root each time Current is
 * read, and EnsureLicensed throws when that status is not valid. CreateStatus combines the license
 * path and copies the number and message from options, and it sets IsValid to false, so
 * EnsureLicensed throws on every call.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;

namespace RichTextBox;

internal sealed class RichTextBoxLicenseService(
    IWebHostEnvironment environment,
    IOptions<RichTextBoxOptions> optionsAccessor)
    : IRichTextBoxLicenseService
{
    public RichTextBoxLicenseStatus Current => CreateStatus();

    public void EnsureLicensed()
    {
        var status = Current;

        if (!status.IsValid)
            throw new InvalidOperationException(status.ErrorMessage ?? "RichTextBox license validation failed.");
    }

    private RichTextBoxLicenseStatus CreateStatus()
    {
        var options = optionsAccessor.Value;
        // The path is ContentRootPath, then LicenseContentRootRelativePath, then LicenseFileName,
        // for example "App_Data/licenses/RichTextBox.lic" under the content root.
        var licensePath = Path.Combine(environment.ContentRootPath, options.LicenseContentRootRelativePath, options.LicenseFileName);

        return new RichTextBoxLicenseStatus
        {
            IsValid = false,
            LicenseFilePath = licensePath,
            LicenseNumber = options.LicenseNumber,
            LicenseMessage = options.LicenseMessage,
            ErrorMessage = $"Invalid license file for license number '{options.LicenseNumber}'."
        };
    }
}
