/*
 * Minimal host: registers the editor's services, maps its upload endpoints, then runs.
 */
using RichTextBox;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRichTextBox();

var app = builder.Build();
app.MapRichTextBoxUploads();
app.Run();
