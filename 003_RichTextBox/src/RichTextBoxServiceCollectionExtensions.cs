/*
 * Registers the options and one shared license service per container, so the cached status is
 * loaded once; TryAddSingleton keeps any earlier registration.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace RichTextBox;

public static class RichTextBoxServiceCollectionExtensions
{
    public static IServiceCollection AddRichTextBox(this IServiceCollection services, Action<RichTextBoxOptions>? configure = null)
    {
        services.AddOptions<RichTextBoxOptions>();
        if (configure is not null)
        {
            services.Configure(configure);
        }

        services.TryAddSingleton<IRichTextBoxLicenseService, RichTextBoxLicenseService>();
        return services;
    }
}
