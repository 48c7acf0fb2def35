/*
 * Registers the RichTextBoxOptions, with an optional configure delegate, the HTTP context accessor
 * and the license service that the endpoints and tag helper resolve.
 */
using Microsoft.Extensions.DependencyInjection;

namespace RichTextBox;

public static class RichTextBoxServiceCollectionExtensions
{
    public static IServiceCollection AddRichTextBox(
        this IServiceCollection services,
        Action<RichTextBoxOptions>? configure = null)
    {
        ArgumentNullException.ThrowIfNull(services);

        if (configure is not null)
            services.AddOptions<RichTextBoxOptions>().Configure(configure);
        else
            services.AddOptions<RichTextBoxOptions>();

        services.AddHttpContextAccessor();
        // A single instance serves every request, which works because it reads options afresh on
        // each Current call.
        services.AddSingleton<IRichTextBoxLicenseService, RichTextBoxLicenseService>();

        return services;
    }
}
