using Microsoft.AspNetCore.Razor.Hosting;
using richtextbox.com.Pages.Demos;

// The demo pages come precompiled; these attributes register them, each at /Demos/<Name>.
[assembly: RazorCompiledItem(typeof(Pages_Demos_MinimalSetup), "mvc.1.0.razor-page", "/Pages/Demos/MinimalSetup.cshtml")]
[assembly: RazorCompiledItem(typeof(MobileToolbar), "mvc.1.0.razor-page", "/Pages/Demos/MobileToolbar.cshtml")]
[assembly: RazorCompiledItem(typeof(Pages_Demos_SourceCodeView), "mvc.1.0.razor-page", "/Pages/Demos/SourceCodeView.cshtml")]
[assembly: RazorCompiledItem(typeof(Pages_Demos_SpecialCharacters), "mvc.1.0.razor-page", "/Pages/Demos/SpecialCharacters.cshtml")]
[assembly: RazorCompiledItem(typeof(Pages_Demos_Strikethrough), "mvc.1.0.razor-page", "/Pages/Demos/Strikethrough.cshtml")]
[assembly: RazorCompiledItem(typeof(Pages_Demos_SuperscriptSubscript), "mvc.1.0.razor-page", "/Pages/Demos/SuperscriptSubscript.cshtml")]
[assembly: RazorCompiledItem(typeof(Pages_Demos_TableInsert), "mvc.1.0.razor-page", "/Pages/Demos/TableInsert.cshtml")]
[assembly: RazorCompiledItem(typeof(Pages_Demos_TableOperations), "mvc.1.0.razor-page", "/Pages/Demos/TableOperations.cshtml")]
[assembly: RazorCompiledItem(typeof(Pages_Demos_TagHelperBasics), "mvc.1.0.razor-page", "/Pages/Demos/TagHelperBasics.cshtml")]
