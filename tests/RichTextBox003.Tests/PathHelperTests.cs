/*
 * Checks that folder paths taken from requests resolve only inside the upload root, with null on
 * escape, and that they are normalized before use.
 */
using RichTextBox;

namespace RichTextBox003.Tests;

public sealed class PathHelperTests
{
    [Fact]
    public void Folder_that_would_leave_the_upload_root_resolves_to_null()
    {
        var root = Path.Combine(Path.GetTempPath(), "uploads");

        Assert.Null(RichTextBoxPathHelpers.ResolvePhysicalFolder(root, "../outside"));
        Assert.Null(RichTextBoxPathHelpers.ResolvePhysicalFolder(root, "pics/../../outside"));
        Assert.Equal(Path.Combine(root, "pics"), RichTextBoxPathHelpers.ResolvePhysicalFolder(root, "pics/../pics"));
    }

    [Fact]
    public void NormalizeFolderPath_drops_dot_segments_and_invalid_characters()
    {
        // Trace: the segments are ., a, .., b, empty, c\0d. The dot and empty segments vanish, and
        // '..' does not remove a. The NUL is stripped, giving a/b/cd.
        Assert.Equal("a/b/cd", RichTextBoxPathHelpers.NormalizeFolderPath("./a\\..\\b//c\0d/"));
    }
}
