/*
 * Renders the "Minimal Setup" demo page by storing a title and demo number in ViewData, writing
 * fixed HTML, and placing two tag helpers in it: a partial naming "Demos/_DemoLayout" and a rich
 * text editor named Body, 300px high, seeded with sample HTML. Both helpers go through the same
 * steps. Each opens a scope, creates and registers the helper, copies static attribute values into
 * its properties and records those attributes, then calls WriteTagHelperOutputAsync. The shared
 * __tagHelperExecutionContext field carries the open scope between these steps, so each Begin must
 * be followed by its own write before the next Begin.
 */
#pragma warning disable 1591

namespace richtextbox.com.Pages.Demos
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.RazorPages;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.Hosting;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using RichTextBox.TagHelpers;

    [RazorCompiledItemMetadata("Identifier", "/Pages/Demos/MinimalSetup.cshtml")]
    internal sealed class Pages_Demos_MinimalSetup : Page
    {
        /// <summary>
        /// The attribute objects are static and shared by every render of the page. Each one both
        /// sets a helper property and is recorded on the context, so the two values cannot differ.
        /// </summary>
        private static readonly TagHelperAttribute PartialNameAttribute =
            new TagHelperAttribute("name", "Demos/_DemoLayout", HtmlAttributeValueStyle.DoubleQuotes);

        private static readonly TagHelperAttribute EditorNameAttribute =
            new TagHelperAttribute("name", "Body", HtmlAttributeValueStyle.DoubleQuotes);

        private static readonly TagHelperAttribute EditorHeightAttribute =
            new TagHelperAttribute("height", "300px", HtmlAttributeValueStyle.DoubleQuotes);

        private static readonly TagHelperAttribute EditorHtmlAttribute =
            new TagHelperAttribute("html", "<h3>Getting Started with Your Blog</h3><p>Writing great content starts with a clear structure. Begin with a compelling headline, follow it with an engaging introduction, and organize your thoughts into logical sections.</p><p>Here are a few tips to keep your readers engaged:</p><ul><li>Use short paragraphs and clear language</li><li>Add subheadings to break up long sections</li><li>Include relevant examples and anecdotes</li><li>End with a call to action or summary</li></ul>", HtmlAttributeValueStyle.DoubleQuotes);

        private readonly TagHelperRunner __tagHelperRunner = new TagHelperRunner();
        /// <summary>
        /// Holds the innermost open tag helper scope; Begin replaces it and End restores the
        /// enclosing one, which is null at the top level.
        /// </summary>
        private TagHelperExecutionContext __tagHelperExecutionContext;
        private TagHelperScopeManager _scopeManager;
        private PartialTagHelper _partialTagHelper;
        private RichTextBoxTagHelper _editorTagHelper;

        public Pages_Demos_MinimalSetup()
        {
        }

        /// <summary>
        /// Creates the manager on first use so that it is bound to this page instance's
        /// StartTagHelperWritingScope and EndTagHelperWritingScope methods.
        /// </summary>
        private TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (_scopeManager == null)
                {
                    _scopeManager = new TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return _scopeManager;
            }
        }

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        [RazorInject]
        public IHtmlHelper<Pages_Demos_MinimalSetup> Html { get; private set; }

        public ViewDataDictionary<Pages_Demos_MinimalSetup> ViewData
        {
            // Gives null when PageContext is unset, and the cast assumes the dictionary is typed
            // for this page class.
            get { return (ViewDataDictionary<Pages_Demos_MinimalSetup>)PageContext?.ViewData; }
        }

        public Pages_Demos_MinimalSetup Model
        {
            // Reads through ViewData, so this needs PageContext to be set first.
            get { return ViewData.Model; }
        }

        public override async Task ExecuteAsync()
        {
            // These are written before any output. DemoNumber is stored as a boxed int, not a
            // string.
            ViewData["Title"] = "Minimal Setup";
            ViewData["DemoNumber"] = 2;

            WriteLiteral("<div class=\"mx-auto max-w-screen-2xl px-4 py-6 sm:px-6 lg:px-8\">\n    <div class=\"grid gap-6 lg:grid-cols-[260px_1fr]\">\n        ");

            // The partial is self-closing, so its body delegate only returns a completed task:
            // there is no child content to produce.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin(
                "partial",
                TagMode.SelfClosing,
                "9ec5fc5c92f2451ea24f6ff6d565f8b2c5fa8e039eb53dad4703ed87be493a205191",
                () => Task.CompletedTask);
            _partialTagHelper = CreateTagHelper<PartialTagHelper>();
            __tagHelperExecutionContext.Add(_partialTagHelper);
            _partialTagHelper.Name = (string)PartialNameAttribute.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(PartialNameAttribute);
            await WriteTagHelperOutputAsync();

            WriteLiteral("\n        <div>\n            <div class=\"demo-card\">\n                <div class=\"demo-card-header\">Minimal Setup</div>\n                <div class=\"demo-card-body\">\n                    <p class=\"demo-description\">The simplest possible editor setup requires only a name and height attribute. No toolbar, skin, or extra configuration is needed to get a fully functional rich text editor on your page.</p>\n\n                    ");

            // Although opened with a start and an end tag, the element has no body, so the
            // delegate again does nothing.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin(
                "richtextbox",
                TagMode.StartTagAndEndTag,
                "9ec5fc5c92f2451ea24f6ff6d565f8b2c5fa8e039eb53dad4703ed87be493a206757",
                () => Task.CompletedTask);
            _editorTagHelper = CreateTagHelper<RichTextBoxTagHelper>();
            __tagHelperExecutionContext.Add(_editorTagHelper);
            _editorTagHelper.Name = (string)EditorNameAttribute.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(EditorNameAttribute);
            _editorTagHelper.Height = (string)EditorHeightAttribute.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(EditorHeightAttribute);
            // The seed markup is passed to the helper as a plain string. How it appears on the
            // page depends on what RichTextBoxTagHelper does with Html.
            _editorTagHelper.Html = (string)EditorHtmlAttribute.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(EditorHtmlAttribute);
            await WriteTagHelperOutputAsync();

            // The code sample is escaped with &lt; and &gt; so that it shows as text. It lists
            // only name and height, not the html seed used above.
            WriteLiteral("\n\n                    <div class=\"demo-note\">\n                        <div class=\"demo-note-content\">\n                            <div class=\"demo-note-title\">Note</div>\n                            <p class=\"demo-note-text\">The minimal setup uses the default toolbar automatically. Add toolbar, skin, and other attributes to customize further.</p>\n                        </div>\n                    </div>\n\n                    <div class=\"code-panel\">\n                        <pre><code>&lt;richtextbox name=\"Body\" height=\"300px\" /&gt;</code></pre>\n                    </div>\n                </div>\n            </div>\n        </div>\n    </div>\n</div>\n");
        }

        private async Task WriteTagHelperOutputAsync()
        {
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When no helper has replaced the content, SetOutputContentAsync fills it from the
            // body delegate, which is empty for both elements here.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Write has to come before End. End moves the field back to the enclosing context,
            // which is null at top level, so reading Output afterwards would lose this element's
            // output.
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
    }
}
