/*
 * Requests each precompiled demo page from the site host and checks the rendered HTML: a full
 * layout document, a sidebar that marks only the current page, and the editor markup. One test
 * drives RichTextBoxTagHelper directly, with no request. It builds the view data, the model
 * expression and the tag helper context by hand, then inspects the bound field name, the encoded
 * value and the JSON settings in data-config.
 */
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.Extensions.DependencyInjection;
using RichTextBox.TagHelpers;

namespace RichTextBoxSite.Tests;

public sealed class DemoPageTests : IDisposable
{
    /// <summary>
    /// Each test gets its own site host and upload folder, disposed together with the test class
    /// instance.
    /// </summary>
    private readonly SiteHost _host = new();

    public void Dispose() => _host.Dispose();

    private async Task<string> GetPageAsync(string name)
    {
        var response = await _host.CreateClient().GetAsync("/Demos/" + name);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    [Theory]
    [InlineData("MinimalSetup", "<title>Minimal Setup</title>")]
    [InlineData("MobileToolbar", "<title>Mobile Toolbar Mode</title>")]
    [InlineData("SourceCodeView", "shikiji.createHighlighter")]
    [InlineData("SpecialCharacters", "shikiji.createHighlighter")]
    [InlineData("Strikethrough", "shikiji.createHighlighter")]
    [InlineData("SuperscriptSubscript", "shikiji.createHighlighter")]
    [InlineData("TableInsert", "shikiji.createHighlighter")]
    [InlineData("TableOperations", "shikiji.createHighlighter")]
    [InlineData("TagHelperBasics", "shikiji.createHighlighter")]
    public async Task Each_demo_page_answers_inside_the_layout(string name, string expected)
    {
        var html = await GetPageAsync(name);

        // The start and end checks show the page is wrapped in the full layout rather than
        // rendered as a partial; trimming allows trailing whitespace after the closing tag.
        Assert.StartsWith("<!DOCTYPE html>", html);
        Assert.Contains(expected, html);
        Assert.EndsWith("</html>", html.TrimEnd());
    }

    [Theory]
    [InlineData("MinimalSetup", "Minimal Setup")]
    [InlineData("MobileToolbar", "Mobile Toolbar Mode")]
    public async Task Demo_sidebar_marks_the_current_page(string name, string title)
    {
        var html = await GetPageAsync(name);

        Assert.Contains($"<a href=\"/Demos/{name}\" aria-current=\"page\">{title}</a>", html);
        Assert.Contains("<a href=\"/Demos/TableInsert\">", html);
        // Splitting on aria-current leaves one piece after each occurrence, so a single remainder
        // means exactly one link is marked.
        Assert.Single(html.Split("aria-current").Skip(1));
    }

    [Fact]
    public async Task MinimalSetup_renders_the_editor_field()
    {
        var html = await GetPageAsync("MinimalSetup");

        Assert.Contains("class=\"richtextbox\" style=\"height:300px;\"", html);
        // The initial HTML is encoded inside the textarea, so the browser hands it to the editor
        // as text, not markup.
        Assert.Contains("<textarea name=\"Body\" style=\"width:100%;height:100%;box-sizing:border-box;\">&lt;h3&gt;Getting Started with Your Blog&lt;/h3&gt;", html);
    }

    [Fact]
    public async Task MobileToolbar_renders_the_mobile_editor()
    {
        var html = await GetPageAsync("MobileToolbar");

        // The mobile stylesheet link is written directly before the editor's div; the fetch below
        // shows the packaged CSS is actually served.
        Assert.Contains("<link rel=\"stylesheet\" href=\"/_content/RichTextBox/richtexteditor/rte_mobile.css\" /><div ", html);
        Assert.Contains("id=\"MobileEditor\" class=\"richtextbox rte-mobile\"", html);
        // The settings JSON sits in an HTML attribute, so its quotes appear as &quot;.
        Assert.Contains("&quot;toolbar&quot;:&quot;full&quot;", html);
        Assert.Contains("&quot;enableMobileToolbar&quot;:true,&quot;enableAiToolkit&quot;:true,&quot;enableSlashCommands&quot;:true", html);
        Assert.Contains("<textarea name=\"Body\" style=\"width:100%;height:100%;box-sizing:border-box;\">&lt;p&gt;Try me on a phone!", html);

        var css = await _host.CreateClient().GetStringAsync("/_content/RichTextBox/richtexteditor/rte_mobile.css");
        Assert.Contains(".rte-mobile", css);
    }

    public sealed class Article
    {
        public string Body { get; set; } = "<p>Saved & kept</p>";
    }

    [Fact]
    public async Task Tag_helper_binds_asp_for_and_embeds_json_settings()
    {
        var viewData = new ViewDataDictionary<Article>(new EmptyModelMetadataProvider(), new ModelStateDictionary()) { Model = new Article() };
        // The prefix makes the posted name Post.Body and the id Post_Body, with the dot replaced
        // for the id.
        viewData.TemplateInfo.HtmlFieldPrefix = "Post";
        // A scope from the running host supplies the ModelExpressionProvider and also serves as
        // the request services of the hand-built context.
        var services = _host.Services.CreateScope().ServiceProvider;
        var tagHelper = new RichTextBoxTagHelper
        {
            For = services.GetRequiredService<ModelExpressionProvider>().CreateModelExpression(viewData, article => article.Body),
            ReadOnly = true,
            GalleryImagesJson = "[{\"name\":\"Hero.jpg\",\"url\":\"/uploads/Hero.jpg\"}]",
            ViewContext = new ViewContext { HttpContext = new DefaultHttpContext { RequestServices = services }, ViewData = viewData }
        };
        var context = new TagHelperContext("richtextbox", [], new Dictionary<object, object>(), "unique");
        var output = new TagHelperOutput("richtextbox", [], (_, _) => Task.FromResult<TagHelperContent>(new DefaultTagHelperContent()));

        await tagHelper.ProcessAsync(context, output);

        Assert.Equal("div", output.TagName);
        Assert.Equal("Post_Body", output.Attributes["id"].Value);
        using var writer = new StringWriter();
        output.Content.WriteTo(writer, HtmlEncoder.Default);
        // ReadOnly adds the readonly attribute, and the model value is encoded, with '&' becoming
        // &amp;.
        Assert.Equal("<textarea name=\"Post.Body\" readonly=\"readonly\" style=\"width:100%;height:100%;box-sizing:border-box;\">&lt;p&gt;Saved &amp; kept&lt;/p&gt;</textarea>", writer.ToString());

        var config = JsonDocument.Parse((string)output.Attributes["data-config"].Value).RootElement;
        Assert.Equal("Hero.jpg", config.GetProperty("galleryImagesJson")[0].GetProperty("name").GetString());
        Assert.True(config.GetProperty("readOnly").GetBoolean());
        // No endpoint was set on the tag helper, so this value comes from its defaults or the
        // registered options.
        Assert.Equal("/api/richtextbox/upload/gallery", config.GetProperty("galleryEndpoint").GetString());
        // The toolbar was left unset here and is omitted from the JSON, not written as null.
        Assert.False(config.TryGetProperty("toolbar", out _));
    }
}
