#pragma warning disable 1591

namespace richtextbox.com.Pages.Demos
{
    #line default
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.Hosting;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using System;
    using System.Threading.Tasks;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Pages/Demos/SuperscriptSubscript.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Pages_Demos_SuperscriptSubscript : global::Microsoft.AspNetCore.Mvc.RazorPages.Page
    #nullable disable
    {
        #pragma warning disable 1998
        public override async Task ExecuteAsync()
        {
            DefineSection("footer", async() => {
                WriteLiteral(@"
<script src=""https://cdn.jsdelivr.net/npm/shikiji/dist/index.iife.js""></script>
<script>
    const { createHighlighter } = shikiji //shiki depends on shikiji

    async function setupHighlighter() {
        const highlighter = await shikiji.createHighlighter({

            themes: ['github-light','github-dark'],
            langs: [""csharp"",""html"",""sql""],
        })
        return highlighter
    }

    (async () => {
        highlighter = await setupHighlighter()

        var preElements = document.getElementsByClassName(""language"");
        for (var i = 0; i < preElements.length; i++) {

            const codeelements = preElements[i]
            const lang = codeelements.innerText

            let matched = false

            const targetelement = codeelements.parentElement

            var result = targetelement.nextElementSibling;
            var codeBlock = result.querySelectorAll('code');
            for (k = 0; k < codeBlock.length; k++) {
        
                const codebox = codeBlock[k];
                const codelines = codebox.innerText
                if (matched) {
                    const preformated = highlighter.codeToHtml(codelines.trim(), { lang: lang, theme: 'github-light' })

                    codebox.innerHTML = preformated
                    codeBlock[k].innerHTML = preformated

                } else {
                    const preformated = highlighter.codeToHtml(codelines.trim(), { lang: lang, theme: 'github-dark' })

                    codebox.innerHTML = preformated
                    codeBlock[k].innerHTML = preformated
                }
            }
        }


        preElements = null
    })()

</script>
");
            }
            );
        }
        #pragma warning restore 1998
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<Pages_Demos_SuperscriptSubscript> Html { get; private set; } = default!;
        #nullable disable
        #nullable restore
        public ViewDataDictionary<Pages_Demos_SuperscriptSubscript> ViewData => (ViewDataDictionary<Pages_Demos_SuperscriptSubscript>)PageContext?.ViewData;
        public Pages_Demos_SuperscriptSubscript Model => ViewData.Model;
    }
}
#pragma warning restore 1591
