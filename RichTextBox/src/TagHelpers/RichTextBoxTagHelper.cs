/*
 * Renders a richtextbox or rich-text-box element as a div that wraps a textarea, which carries the
 * editor content and the form field name. The editor settings given as attributes are collected,
 * along with the upload and gallery endpoints from RichTextBoxOptions, into one camelCase JSON
 * object in the div's data-config attribute; unset settings are left out. The id and the field
 * name come from explicit attributes or from the asp-for model expression. Initial content comes
 * from the html attribute, then the bound model value, then an initial-content attribute, in that
 * order.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using RichTextBox;

#pragma warning disable CS8618

namespace RichTextBox.TagHelpers;

/// <summary>
/// RichTextBox Tag Helper.
/// </summary>
/// <example><![CDATA[
/// <richtextbox
///     asp-for="ArticleBody"
///     height="520"
///     editor-body-css-class="jodit-content extension"
///     read-only="false"
///     toolbar="bold,italic,underline,|,h1,h2,h3,h4,h5,h6,p,|,ul,ol,|,media-panel"
///     max-html-length="100000"
///     max-text-length="50000"
///     gallery-images-json="[
///         { &quot;name&quot;: &quot;Hero.jpg&quot;, &quot;url&quot;: &quot;/uploads/Hero.jpg&quot;, &quot;thumbUrl&quot;: &quot;/uploads/Hero.jpg&quot; }
///     ]">
/// </richtextbox>
/// ]]></example>
[HtmlTargetElement("richtextbox", TagStructure = TagStructure.NormalOrSelfClosing)]
[HtmlTargetElement("rich-text-box", TagStructure = TagStructure.NormalOrSelfClosing)]
public sealed class RichTextBoxTagHelper : TagHelper
{
    /// <summary>
    /// Supplies the field name, the fallback id and the initial content when no explicit id, name
    /// or html is given.
    /// </summary>
    [HtmlAttributeName("asp-for")]
    public ModelExpression For { get; set; } = default!;

    [HtmlAttributeName("id")]
    public string? Id { get; set; }

    [HtmlAttributeName("name")]
    public string? Name { get; set; }

    [HtmlAttributeName("html")]
    public string? Html { get; set; }

    [HtmlAttributeName("toolbar")]
    public string? Toolbar { get; set; }

    [HtmlAttributeName("toolbar-mobile")]
    public string? ToolbarMobile { get; set; }

    [HtmlAttributeName("skin")]
    public string? Skin { get; set; }

    [HtmlAttributeName("width")]
    public string? Width { get; set; }

    [HtmlAttributeName("height")]
    public string? Height { get; set; }

    [HtmlAttributeName("read-only")]
    public bool? ReadOnly { get; set; }

    [HtmlAttributeName("resize-mode")]
    public string? ResizeMode { get; set; }

    [HtmlAttributeName("paste-mode")]
    public string? PasteMode { get; set; }

    [HtmlAttributeName("enable-context-menu")]
    public bool? EnableContextMenu { get; set; }

    [HtmlAttributeName("context-menu-mode")]
    public string? ContextMenuMode { get; set; }

    [HtmlAttributeName("enter-key-tag")]
    public string? EnterKeyTag { get; set; }

    [HtmlAttributeName("url-type")]
    public string? UrlType { get; set; }

    [HtmlAttributeName("show-tag-list")]
    public bool? ShowTagList { get; set; }

    [HtmlAttributeName("show-statistics")]
    public bool? ShowStatistics { get; set; }

    /// <summary>
    /// Gets or sets the URL of the CSS text used by the editor.
    /// </summary>
    [HtmlAttributeName("content-css-url")]
    public string? ContentCssUrl { get; set; }

    /// <summary>
    /// Gets or sets raw CSS text used by the editor.
    /// </summary>
    [HtmlAttributeName("content-css-text")]
    public string? ContentCssText { get; set; }

    /// <summary>
    /// Gets or sets the URL of the CSS text used for preview mode rendering.
    /// </summary>
    [HtmlAttributeName("preview-css-url")]
    public string? PreviewCssUrl { get; set; }

    /// <summary>
    /// Gets or sets the CSS class name to inject into the editable content body.
    /// </summary>
    /// <example>jodit-content extension</example>
    [HtmlAttributeName("editor-body-css-class")]
    public string? EditorBodyCssClass { get; set; }

    /// <summary>
    /// Gets or sets raw CSS text injected directly into the editable content body.
    /// </summary>
    /// <example><![CDATA[font-family: Georgia, serif; line-height: 1.8; text-align: justify;]]></example>
    [HtmlAttributeName("editor-body-css-text")]
    public string? EditorBodyCssText { get; set; }

    [HtmlAttributeName("max-html-length")]
    public int? MaxHtmlLength { get; set; }

    [HtmlAttributeName("max-text-length")]
    public int? MaxTextLength { get; set; }

    [HtmlAttributeName("auto-save")]
    public bool? AutoSave { get; set; }

    [HtmlAttributeName("auto-save-key")]
    public string? AutoSaveKey { get; set; }

    [HtmlAttributeName("auto-save-delay")]
    public int? AutoSaveDelay { get; set; }

    [HtmlAttributeName("image-items-json")]
    public string? ImageItemsJson { get; set; }

    [HtmlAttributeName("gallery-images-json")]
    public string? GalleryImagesJson { get; set; }

    [HtmlAttributeName("html-templates-json")]
    public string? HtmlTemplatesJson { get; set; }

    [HtmlAttributeName("enable-mobile-toolbar")]
    public bool? EnableMobileToolbar { get; set; }

    [HtmlAttributeName("enable-ai-toolkit")]
    public bool? EnableAiToolkit { get; set; }

    [HtmlAttributeName("enable-slash-commands")]
    public bool? EnableSlashCommands { get; set; }

    [HtmlAttributeName("class")]
    public string? CssClass { get; set; }

    [ViewContext]
    [HtmlAttributeNotBound]
    public ViewContext ViewContext { get; set; } = default!;

    /// <summary>
    /// Web defaults give camelCase names, and null values are omitted, so only attributes the page
    /// set appear, for example {"toolbar":"bold","readOnly":true}.
    /// </summary>
    private static readonly JsonSerializerOptions ConfigJsonOptions = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };

    public override void Process(TagHelperContext context, TagHelperOutput output)
    {
        var options = ViewContext.HttpContext.RequestServices.GetRequiredService<IOptions<RichTextBoxOptions>>().Value;
        // Adds the view's HtmlFieldPrefix, so a prefix "Post" and the property "Body" give
        // "Post.Body".
        var forName = For is null ? null : ViewContext.ViewData.TemplateInfo.GetFullHtmlFieldName(For.Name);
        var mobile = EnableMobileToolbar == true;

        output.TagName = "div";
        output.TagMode = TagMode.StartTagAndEndTag;
        // An explicit id wins; otherwise "Post.Body" becomes "Post_Body"; without asp-for, the id
        // is "richtextbox-" plus the tag helper's unique id.
        output.Attributes.SetAttribute("id", Id ?? (forName is null ? "richtextbox-" + context.UniqueId : TagBuilder.CreateSanitizedId(forName, "_")));
        // Blank entries are dropped, so with no class and no mobile flag only "richtextbox"
        // remains.
        output.Attributes.SetAttribute("class", string.Join(' ', new[] { "richtextbox", CssClass, mobile ? "rte-mobile" : null }.Where(c => !string.IsNullOrWhiteSpace(c))));

        if (Width is not null || Height is not null)
            output.Attributes.SetAttribute("style", (Width is null ? "" : $"width:{Width};") + (Height is null ? "" : $"height:{Height};"));

        // The three JSON attributes are parsed so they are embedded as JSON values rather than
        // quoted strings, and the gallery endpoint is derived the same way as in
        // MapRichTextBoxUploads so both sides agree.
        output.Attributes.SetAttribute("data-config", JsonSerializer.Serialize(new
        {
            Toolbar, ToolbarMobile, Skin, Width, Height, ReadOnly, ResizeMode, PasteMode, EnableContextMenu, ContextMenuMode,
            EnterKeyTag, UrlType, ShowTagList, ShowStatistics, ContentCssUrl, ContentCssText, PreviewCssUrl,
            EditorBodyCssClass, EditorBodyCssText, MaxHtmlLength, MaxTextLength, AutoSave, AutoSaveKey, AutoSaveDelay,
            ImageItemsJson = ParseJson(ImageItemsJson),
            GalleryImagesJson = ParseJson(GalleryImagesJson),
            HtmlTemplatesJson = ParseJson(HtmlTemplatesJson),
            EnableMobileToolbar, EnableAiToolkit, EnableSlashCommands,
            options.UploadEndpoint,
            GalleryEndpoint = options.GalleryEndpoint ?? options.UploadEndpoint.TrimEnd('/') + "/gallery"
        }, ConfigJsonOptions));

        var field = new TagBuilder("textarea");
        field.Attributes["style"] = "width:100%;height:100%;box-sizing:border-box;";
        // An explicit name overrides the asp-for name; with neither, the textarea gets no name and
        // is not posted with the form.
        if ((Name ?? forName) is { } name)
            field.Attributes["name"] = name;
        if (ReadOnly == true)
            field.Attributes["readonly"] = "readonly";

        // IHtmlContent is written without encoding, and any other non-null value is turned into a
        // string and HTML-encoded by Append; when all three sources are null, the textarea stays
        // empty.
        switch (Html ?? For?.Model ?? context.AllAttributes["initial-content"]?.Value)
        {
            case IHtmlContent html:
                field.InnerHtml.AppendHtml(html);
                break;
            case { } value:
                field.InnerHtml.Append($"{value}");
                break;
        }

        output.Content.SetHtmlContent(field);

        // The mobile stylesheet link is written just before the div, and only when
        // enable-mobile-toolbar is true.
        if (mobile)
            output.PreElement.AppendHtml("<link rel=\"stylesheet\" href=\"/_content/RichTextBox/richtexteditor/rte_mobile.css\" />");
    }

    /// <summary>
    /// Null stays null and so is left out of data-config; malformed JSON throws JsonException while
    /// the page renders.
    /// </summary>
    private static JsonElement? ParseJson(string? json)
        => json is null ? null : JsonDocument.Parse(json).RootElement;
}
