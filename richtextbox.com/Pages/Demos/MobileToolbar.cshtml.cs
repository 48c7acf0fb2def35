/*
 * Renders the mobile toolbar demo page by streaming fixed HTML fragments around two dynamic
 * pieces: a shared demo layout partial and a rich text editor rendered on the server. ExecuteAsync
 * first stores the title and demo number in view data. It then writes the style block and outer
 * grid, the partial, the intro card and phone frame, the editor, and finally the sidebar. No
 * string constant is complete HTML on its own: each leaves elements open that a later fragment
 * closes, so the write order in ExecuteAsync has to stay as it is. WriteEditorAsync builds the
 * editor by hand, giving a configured RichTextBoxTagHelper a context and an output and then
 * writing the result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;
using RichTextBox.TagHelpers;

namespace richtextbox.com.Pages.Demos
{
    /// <summary>
    /// Page whose view data model type is this class itself, so Model and ViewData are typed to
    /// MobileToolbar.
    /// </summary>
    internal sealed class MobileToolbar : Page
    {
        /// <summary>
        /// Holds the page styles and opens the outer container and the two-column grid; both divs
        /// stay open until the end of SidebarMarkup. The string ends in indentation because the
        /// partial output follows on the same line. At a viewport of 1100px or wider, mob-split
        /// changes from one column to a fixed 380px column for the phone frame plus a flexible
        /// column for the sidebar.
        /// </summary>
        private const string StyleMarkup =
            "<style>\n" +
            "    .mob-pill { display: inline-flex; align-items: center; background: #ecfccb; color: #3f6212; padding: 3px 9px; border-radius: 999px; font-size: 10px; font-weight: 700; text-transform: uppercase; letter-spacing: 0.06em; }\n" +
            "    .mob-side {\n" +
            "        border: 1px solid #e2e8f0; border-radius: 14px; background: #fff; padding: 16px; margin-top: 14px;\n" +
            "    }\n" +
            "    .mob-split { display: grid; gap: 16px; grid-template-columns: 1fr; }\n" +
            "    @media (min-width: 1100px) { .mob-split { grid-template-columns: 380px minmax(0, 1fr); align-items: start; } }\n" +
            "    .device-frame {\n" +
            "        border: 10px solid #0f172a; border-radius: 40px; background: #fff;\n" +
            "        box-shadow: 0 20px 40px -12px rgba(15, 23, 42, 0.25);\n" +
            "        width: 360px; max-width: 100%; height: 620px;\n" +
            "        padding: 14px 10px 22px; overflow: hidden;\n" +
            "        position: relative; margin: 0 auto;\n" +
            "    }\n" +
            "    .device-notch {\n" +
            "        position: absolute; top: 0; left: 50%; transform: translateX(-50%);\n" +
            "        width: 120px; height: 18px; background: #0f172a;\n" +
            "        border-bottom-left-radius: 14px; border-bottom-right-radius: 14px;\n" +
            "    }\n" +
            "    .device-inner { height: 100%; overflow-y: auto; padding-top: 10px; }\n" +
            "    .code-block { margin: 10px 0; padding: 12px 14px; border-radius: 10px; background: #0b1220; color: #e2e8f0; font: 500 12px/1.65 Consolas, \"SF Mono\", Menlo, monospace; overflow-x: auto; }\n" +
            "    .code-block .kw { color: #c084fc; }\n" +
            "    .code-block .str { color: #86efac; }\n" +
            "    .code-block .cmt { color: #64748b; font-style: italic; }\n" +
            "    .checklist li { margin: 4px 0; font-size: 13.5px; color: #475569; }\n" +
            "    .checklist li::marker { color: #0f8b8d; }\n" +
            "</style>\n" +
            "\n" +
            "<div class=\"mx-auto max-w-screen-2xl px-4 py-6 sm:px-6 lg:px-8\">\n" +
            "    <div class=\"grid gap-6 lg:grid-cols-[260px_1fr]\">\n" +
            "        ";

        /// <summary>
        /// Opens the demo card and the phone frame and stops inside device-inner, so the editor
        /// markup written next lands in the frame. The frame is 620px tall with overflow hidden,
        /// and device-inner scrolls vertically, so a 520px editor plus padding stays inside the
        /// frame.
        /// </summary>
        private const string IntroMarkup =
            "\n" +
            "        <div>\n" +
            "            <div class=\"demo-card\">\n" +
            "                <div class=\"demo-card-header\">\n" +
            "                    Mobile Toolbar Mode\n" +
            "                    <span class=\"mob-pill\">New in preview.12</span>\n" +
            "                </div>\n" +
            "                <div class=\"demo-card-body\">\n" +
            "                    <p class=\"demo-description\">\n" +
            "                        Opt-in stylesheet that reshapes the toolbar for phones and tablets. 44&times;44 tap targets,\n" +
            "                        horizontally-scrolling toolbar, sticky header so the virtual keyboard can't hide it, and\n" +
            "                        bottom-sheet mounting for dropdowns and dialogs. Enable with one Tag Helper attribute.\n" +
            "                    </p>\n" +
            "\n" +
            "                    <div class=\"mob-split mt-5\">\n" +
            "                        <div>\n" +
            "                            <div class=\"device-frame\">\n" +
            "                                <div class=\"device-notch\"></div>\n" +
            "                                <div class=\"device-inner\">\n" +
            "                                    ";

        /// <summary>
        /// The first closing tags end device-inner and device-frame, opened in IntroMarkup. The
        /// last three end the card column, the grid and the outer container, opened in StyleMarkup.
        /// The code samples are entity-escaped so the browser shows the tags as text.
        /// </summary>
        private const string SidebarMarkup =
            "\n" +
            "                                </div>\n" +
            "                            </div>\n" +
            "                            <p class=\"mt-3 text-center text-xs text-slate-500\">Phone-shaped frame for illustration. On an actual device, the sticky toolbar stays visible above the virtual keyboard.</p>\n" +
            "                        </div>\n" +
            "\n" +
            "                        <aside>\n" +
            "                            <div class=\"mob-side\">\n" +
            "                                <h3 class=\"font-['Sora'] text-base font-bold text-slate-900\">What changes</h3>\n" +
            "                                <ul class=\"checklist mt-2 space-y-1 list-disc pl-5\">\n" +
            "                                    <li><strong>Tap targets</strong>: minimum 44&times;44px, meeting WCAG 2.5.5.</li>\n" +
            "                                    <li><strong>Toolbar scrolls</strong> horizontally instead of wrapping &mdash; no vertical space lost.</li>\n" +
            "                                    <li><strong>Sticky toolbar</strong> stays pinned while content scrolls and the virtual keyboard opens.</li>\n" +
            "                                    <li><strong>Bottom-sheet dropdowns</strong>: font, color, insert menus mount as slide-up sheets that never clip off-screen.</li>\n" +
            "                                    <li><strong>Full-width dialogs</strong> for link, image, Ask AI &mdash; with 8px safe-area margins.</li>\n" +
            "                                    <li><strong>Review drawer</strong> (Comments / Track Changes) slides from the bottom instead of the right.</li>\n" +
            "                                    <li><strong>Floating paragraph toolbar disabled</strong> &mdash; it fought the keyboard on iOS.</li>\n" +
            "                                    <li><strong>16px content font</strong> so iOS doesn't auto-zoom when a user taps into the editor.</li>\n" +
            "                                </ul>\n" +
            "                            </div>\n" +
            "\n" +
            "                            <div class=\"mob-side\">\n" +
            "                                <h3 class=\"font-['Sora'] text-base font-bold text-slate-900\">Enable it</h3>\n" +
            "<pre class=\"code-block\">&lt;<span class=\"kw\">richtextbox</span> asp-for=<span class=\"str\">\"Body\"</span> toolbar=<span class=\"str\">\"full\"</span>\n" +
            "             enable-mobile-toolbar=<span class=\"str\">\"true\"</span> /&gt;\n" +
            "</pre>\n" +
            "                                <p class=\"text-xs text-slate-500\">Emits <code>&lt;link rel=\"stylesheet\" href=\"…/rte_mobile.css\" /&gt;</code> and adds class <code>rte-mobile</code> to the editor wrapper. Styles are scoped behind a media query so a desktop viewport won't pick them up even if the attribute is accidentally left on in production.</p>\n" +
            "                            </div>\n" +
            "\n" +
            "                            <div class=\"mob-side\">\n" +
            "                                <h3 class=\"font-['Sora'] text-base font-bold text-slate-900\">Or opt in globally</h3>\n" +
            "                                <p class=\"text-xs text-slate-500 mb-2\">For a site-wide default (admin apps where every editor is on a phone first):</p>\n" +
            "<pre class=\"code-block\"><span class=\"cmt\">// _Layout.cshtml, once</span>\n" +
            "&lt;<span class=\"kw\">link</span> rel=<span class=\"str\">\"stylesheet\"</span> href=<span class=\"str\">\"~/_content/RichTextBox/richtexteditor/rte_mobile.css\"</span> /&gt;\n" +
            "&lt;<span class=\"kw\">body</span> class=<span class=\"str\">\"rte-mobile\"</span>&gt;\n" +
            "</pre>\n" +
            "                            </div>\n" +
            "                        </aside>\n" +
            "                    </div>\n" +
            "                </div>\n" +
            "            </div>\n" +
            "        </div>\n" +
            "    </div>\n" +
            "</div>\n";

        /// <summary>
        /// Stored entity-encoded because it becomes an attribute value. When the browser decodes
        /// the attribute once, &amp;lt;p&amp;gt; becomes &lt;p&gt; and &amp;amp;times; becomes
        /// &amp;times;, which leaves paragraph markup that still contains its own entities.
        /// </summary>
        private const string InitialContent =
            "&lt;p&gt;Try me on a phone! The toolbar scrolls horizontally and tap targets are 44&amp;times;44px.&lt;/p&gt;" +
            "&lt;p&gt;Scroll the toolbar left and right &amp;mdash; all the buttons are there, they just don&amp;rsquo;t wrap.&lt;/p&gt;";

        /// <summary>
        /// Set by Razor property injection before ExecuteAsync runs; used to render the demo layout
        /// partial.
        /// </summary>
        [RazorInject]
        public IHtmlHelper<MobileToolbar> Html { get; private set; }

        /// <summary>
        /// Hides the base ViewData with a typed view. It yields null when PageContext is null,
        /// because of the null-conditional access.
        /// </summary>
        public new ViewDataDictionary<MobileToolbar> ViewData =>
            (ViewDataDictionary<MobileToolbar>)PageContext?.ViewData;

        public MobileToolbar Model => ViewData.Model;

        public override async Task ExecuteAsync()
        {
            // Both entries are set before anything is written, so the partial rendered below can
            // already read them.
            ViewData["Title"] = "Mobile Toolbar Mode";
            ViewData["DemoNumber"] = 107;

            WriteLiteral(StyleMarkup);
            // PartialAsync returns HTML content, so Write emits it without encoding it again.
            Write(await Html.PartialAsync("Demos/_DemoLayout"));
            WriteLiteral(IntroMarkup);
            // Must stay between IntroMarkup and SidebarMarkup so the editor ends up inside the
            // device-inner div.
            await WriteEditorAsync();
            WriteLiteral(SidebarMarkup);
        }

        private async Task WriteEditorAsync()
        {
            // Created through the page's CreateTagHelper, not with new, matching the way Razor
            // creates tag helpers found in markup.
            var editor = CreateTagHelper<RichTextBoxTagHelper>();
            // The property values must match the attribute list built below. The helper reads its
            // properties, while the context carries the attributes as written.
            editor.Id = "MobileEditor";
            editor.Name = "Body";
            editor.Toolbar = "full";
            editor.Height = "520px";
            editor.EnableMobileToolbar = true;
            editor.EnableAiToolkit = true;
            editor.EnableSlashCommands = true;

            // Wrapping the value in HtmlString keeps it from being encoded a second time when the
            // output is written, so the single level of escaping in InitialContent is what reaches
            // the page.
            var initialContent = new TagHelperAttribute("initial-content", new HtmlString(InitialContent), HtmlAttributeValueStyle.DoubleQuotes);

            // Lists every attribute as if the tag had been written in markup. The three enable-*
            // entries take the boolean properties directly, so they cannot drift from the values
            // set above.
            var allAttributes = new TagHelperAttributeList
            {
                new TagHelperAttribute("id", "MobileEditor", HtmlAttributeValueStyle.DoubleQuotes),
                new TagHelperAttribute("name", "Body", HtmlAttributeValueStyle.DoubleQuotes),
                new TagHelperAttribute("toolbar", "full", HtmlAttributeValueStyle.DoubleQuotes),
                new TagHelperAttribute("height", "520px", HtmlAttributeValueStyle.DoubleQuotes),
                new TagHelperAttribute("enable-mobile-toolbar", editor.EnableMobileToolbar, HtmlAttributeValueStyle.DoubleQuotes),
                new TagHelperAttribute("enable-ai-toolkit", editor.EnableAiToolkit, HtmlAttributeValueStyle.DoubleQuotes),
                new TagHelperAttribute("enable-slash-commands", editor.EnableSlashCommands, HtmlAttributeValueStyle.DoubleQuotes),
                initialContent
            };

            // The context carries the tag name, all attributes, an empty items dictionary and a
            // unique id; the "N" format gives 32 hex digits with no hyphens.
            var context = new TagHelperContext("richtextbox", allAttributes, new Dictionary<object, object>(), Guid.NewGuid().ToString("N"));
            // The output starts with only initial-content, because the other attributes are bound
            // to properties. The child content delegate always returns empty content, since the
            // element has no body.
            var output = new TagHelperOutput(
                "richtextbox",
                new TagHelperAttributeList { initialContent },
                (useCachedResult, encoder) => Task.FromResult<TagHelperContent>(new DefaultTagHelperContent()))
            {
                // Matches the self-closing <richtextbox ... /> form shown in the page's own code
                // sample.
                TagMode = TagMode.SelfClosing
            };

            // Init runs before ProcessAsync, the same order Razor uses, so any setup done from the
            // context is in place before processing.
            editor.Init(context);
            await editor.ProcessAsync(context, output);
            // TagHelperOutput is HTML content, so Write renders the finished element in place.
            Write(output);
        }
    }
}
