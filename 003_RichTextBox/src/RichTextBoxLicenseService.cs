/*
 * Checks that a license file on disk carries the license number and message set in
 * RichTextBoxOptions, and caches the result. The constructor wraps Load in a Lazy, so the file is
 * read at most once, on the first read of Current. Load cleans up the configured path and builds a
 * list of candidate locations. It then judges only the first candidate that exists, returning a
 * mismatch, read-failure or valid status, or a not-found status when none exists. EnsureLicensed
 * turns an invalid status into an exception, but only when the options require a valid license.
 */
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;

namespace RichTextBox;

internal sealed class RichTextBoxLicenseService : IRichTextBoxLicenseService
{
    /// <summary>
    /// Defers all file I/O to the first read of Current; the default Lazy mode runs Load once even
    /// if several threads ask at the same time.
    /// </summary>
    private readonly Lazy<RichTextBoxLicenseStatus> _status;
    private readonly RichTextBoxOptions _options;

    public RichTextBoxLicenseService(IWebHostEnvironment environment, IOptions<RichTextBoxOptions> optionsAccessor)
    {
        // The options value is read once here, so the lazy load and EnsureLicensed both work from
        // this same snapshot.
        _options = optionsAccessor.Value;
        _status = new Lazy<RichTextBoxLicenseStatus>(() => Load(environment, _options));
    }

    public RichTextBoxLicenseStatus Current => _status.Value;

    public void EnsureLicensed()
    {
        // Returning before touching Current means the license file is never read through this
        // method when validation is not required.
        if (!_options.RequireValidLicense)
        {
            return;
        }

        var status = Current;
        if (!status.IsValid)
        {
            // Every invalid status that Load builds sets ErrorMessage, so the fallback text
            // applies only if that ever changes.
            throw new InvalidOperationException(status.ErrorMessage ?? "RichTextBox license validation failed.");
        }
    }

    private static RichTextBoxLicenseStatus Load(IWebHostEnvironment environment, RichTextBoxOptions options)
    {
        var configuredPath = NormalizeConfiguredLicensePath(options.LicenseContentRootRelativePath);
        // The recommended path is used only to word the not-found message; the search itself uses
        // the candidate list.
        var resolvedPath = GetRecommendedLicensePath(environment, configuredPath);
        var candidatePaths = GetCandidatePaths(environment, configuredPath);

        // Only the first existing candidate is judged: a mismatch there returns at once, and later
        // candidates are not tried.
        foreach (var path in candidatePaths)
        {
            if (!File.Exists(path))
            {
                continue;
            }

            try
            {
                var values = Parse(File.ReadAllLines(path));
                // A missing key leaves the value null, and null then fails the ordinal,
                // case-sensitive comparison against any non-null option value.
                values.TryGetValue("LicenseNumber", out var number);
                values.TryGetValue("LicenseMessage", out var message);

                if (!string.Equals(number, options.LicenseNumber, StringComparison.Ordinal))
                {
                    return new RichTextBoxLicenseStatus
                    {
                        LicenseFilePath = path,
                        LicenseNumber = number,
                        LicenseMessage = message,
                        ErrorMessage = $"RichTextBox license number mismatch in '{path}'. Expected '{options.LicenseNumber}'."
                    };
                }

                if (!string.Equals(message, options.LicenseMessage, StringComparison.Ordinal))
                {
                    return new RichTextBoxLicenseStatus
                    {
                        LicenseFilePath = path,
                        LicenseNumber = number,
                        LicenseMessage = message,
                        ErrorMessage = $"RichTextBox license message mismatch in '{path}'. Expected '{options.LicenseMessage}'."
                    };
                }

                return new RichTextBoxLicenseStatus
                {
                    IsValid = true,
                    LicenseFilePath = path,
                    LicenseNumber = number,
                    LicenseMessage = message
                };
            }
            catch (Exception ex)
            {
                // Any exception while reading or parsing becomes an invalid status that names the
                // path, so Load itself does not throw for a bad file.
                return new RichTextBoxLicenseStatus
                {
                    LicenseFilePath = path,
                    ErrorMessage = $"Failed to read RichTextBox license file '{path}': {ex.Message}"
                };
            }
        }

        // Reached only when no candidate exists; LicenseFilePath stays null here.
        return new RichTextBoxLicenseStatus
        {
            ErrorMessage = $"RichTextBox license file '{configuredPath}' was not found. Place it in the application content root at '{resolvedPath}' or copy it into the app output directory."
        };
    }

    /// <summary>
    /// Unifies separators, trims, and strips leading "./" prefixes: "./lic/app.lic" becomes
    /// "lic/app.lic". Blank input, or input that is empty after stripping such as "./", falls back
    /// to RichTextBox.lic.
    /// </summary>
    private static string NormalizeConfiguredLicensePath(string configuredPath)
    {
        if (string.IsNullOrWhiteSpace(configuredPath))
        {
            return "RichTextBox.lic";
        }

        var normalized = configuredPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar).Trim();
        while (normalized.StartsWith("." + Path.DirectorySeparatorChar, StringComparison.Ordinal))
        {
            normalized = normalized[2..];
        }

        return string.IsNullOrWhiteSpace(normalized) ? "RichTextBox.lic" : normalized;
    }

    private static string GetRecommendedLicensePath(IWebHostEnvironment environment, string configuredPath)
    {
        if (Path.IsPathRooted(configuredPath))
        {
            return configuredPath;
        }

        return Path.GetFullPath(Path.Combine(environment.ContentRootPath, configuredPath));
    }

    /// <summary>
    /// A relative path yields up to three candidates in order. For "config/app.lic" these are
    /// ContentRoot/config/app.lic, BaseDirectory/config/app.lic, then BaseDirectory/app.lic.
    /// Distinct keeps the first occurrence, so the list shrinks when the content root and base
    /// directory are the same.
    /// </summary>
    private static IEnumerable<string> GetCandidatePaths(IWebHostEnvironment environment, string configuredPath)
    {
        if (Path.IsPathRooted(configuredPath))
        {
            return new[] { configuredPath }.Distinct(StringComparer.OrdinalIgnoreCase);
        }

        var candidates = new List<string>
        {
            Path.GetFullPath(Path.Combine(environment.ContentRootPath, configuredPath)),
            Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, configuredPath))
        };

        var fileName = Path.GetFileName(configuredPath);
        if (!string.Equals(fileName, configuredPath, StringComparison.OrdinalIgnoreCase))
        {
            candidates.Add(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, fileName)));
        }

        return candidates.Distinct(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Reads key=value lines and splits each at the first '=', so "LicenseNumber = A=1" gives the
    /// value "A=1". Blank lines, lines starting with '#' or ';', and lines with no key before '='
    /// are skipped. Keys ignore case, and a repeated key keeps its last value.
    /// </summary>
    private static Dictionary<string, string> Parse(IEnumerable<string> lines)
    {
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var rawLine in lines)
        {
            var line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith('#') || line.StartsWith(';'))
            {
                continue;
            }

            var separator = line.IndexOf('=');
            if (separator <= 0)
            {
                continue;
            }

            var key = line[..separator].Trim();
            var value = line[(separator + 1)..].Trim();
            values[key] = value;
        }

        return values;
    }
}

/// <summary>
/// Immutable outcome of one license load; IsValid stays false unless the file matched both expected
/// values.
/// </summary>
public sealed class RichTextBoxLicenseStatus
{
    public bool IsValid { get; init; }
    public string? LicenseFilePath { get; init; }
    public string? LicenseNumber { get; init; }
    public string? LicenseMessage { get; init; }
    public string? ErrorMessage { get; init; }
}
