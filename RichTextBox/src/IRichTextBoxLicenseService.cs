/*
 * Contract for reading the current license status and for enforcing it.
 */
namespace RichTextBox;

public interface IRichTextBoxLicenseService
{
    RichTextBoxLicenseStatus Current { get; }

    void EnsureLicensed();
}
