/*
 * Example host: does the CMS's part for the add-on on this machine. It registers the stand-in
 * services of stubs/, seeds the content tree from content.json, signs requests in, runs the
 * add-on's initialization modules, shows the admin menu at /, lets a run create content as an
 * editor would, and shows the approval definition saved for a content item.
 */
using System.Net;
using System.Text.Json;
using EPiServer;
using EPiServer.Approvals;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Framework.Initialization;
using EPiServer.Shell;
using EPiServer.Shell.Navigation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.FileProviders;
using Ralmevan.Content.Approval.Example;
using Ralmevan.Content.Approval.Plugin;

var builder = WebApplication.CreateBuilder(args);
var addOn = typeof(Constants).Assembly;

var seed = JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(Path.Combine(builder.Environment.ContentRootPath, "content.json")));
// Each seeded type's Model is a class name in the EPiServer.Core namespace of the assembly holding
// IContent, so "PageData" resolves to EPiServer.Core.PageData. Passing true makes an unknown name
// throw, so a bad seed stops start-up.
var contentTypes = new InMemoryContentTypeRepository(seed.GetProperty("ContentTypes").EnumerateArray().Select(t => new ContentType
{
    ID = t.GetProperty("ID").GetInt32(),
    Name = t.GetProperty("Name").GetString(),
    DisplayName = t.GetProperty("DisplayName").GetString(),
    ModelType = typeof(IContent).Assembly.GetType("EPiServer.Core." + t.GetProperty("Model").GetString(), true),
    IsAvailable = t.GetProperty("IsAvailable").GetBoolean()
}));
var contents = new InMemoryContentRepository();
ContentReference.RootPage = new ContentReference(seed.GetProperty("RootPage").GetInt32());
ContentReference.GlobalBlockFolder = new ContentReference(seed.GetProperty("GlobalBlockFolder").GetInt32());
foreach (var item in seed.GetProperty("Contents").EnumerateArray())
{
    // Parent is optional: an item without it gets a null ParentLink and Save accepts it as a root.
    // With a Parent, that parent must already be saved, so content.json has to list parents before
    // their children.
    var content = NewContent(item.GetProperty("Type").GetString(), item.GetProperty("Name").GetString(),
        item.TryGetProperty("Parent", out var parent) ? new ContentReference(parent.GetInt32()) : null);
    content.ContentLink = new ContentReference(item.GetProperty("ID").GetInt32());
    contents.Save(content, SaveAction.Publish);
}

var approvalDefinitions = new InMemoryApprovalDefinitionRepository();
// One repository instance backs three services. Content saved through IContentRepository therefore
// raises CreatedContent for IContentEvents subscribers and appears in FindPagesWithCriteria
// results.
builder.Services.AddSingleton<IContentRepository>(contents);
builder.Services.AddSingleton<IContentEvents>(contents);
builder.Services.AddSingleton<IPageCriteriaQueryService>(contents);
builder.Services.AddSingleton<IContentTypeRepository>(contentTypes);
// The same object is registered for all three approval services, so definitions saved through
// IApprovalDefinitionRepository are the ones /approval/{id} reads back.
builder.Services.AddSingleton<IApprovalDefinitionRepository>(approvalDefinitions);
builder.Services.AddSingleton<IApprovalRepository>(approvalDefinitions);
builder.Services.AddSingleton<IApprovalEngine>(approvalDefinitions);
builder.Services.AddAuthentication(StandInSignIn.SchemeName).AddScheme<AuthenticationSchemeOptions, StandInSignIn>(StandInSignIn.SchemeName, null);
// Maps the episerver:cmsadmin policy to the CmsAdmins role, so menu items or endpoints that name
// this policy can be authorized here.
builder.Services.AddAuthorization(options => options.AddPolicy("episerver:cmsadmin", policy => policy.RequireRole("CmsAdmins")));
builder.Services.AddContentApproval();

var app = builder.Build();
// Serves modules/_protected from the output folder under the protected root path, "/cms/" by
// default. TrimEnd turns that into "/cms" because ASP.NET Core rejects a RequestPath ending in a
// slash.
app.UseStaticFiles(new StaticFileOptions
{
    RequestPath = Paths.ProtectedRootPath.TrimEnd('/'),
    FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "modules", "_protected"))
});
// Authentication must run before authorization so that policies see the signed-in user.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

// Modules are run after Build because they read app.Services. Only the add-on's
// [InitializableModule] classes are listed; the classes they depend on are pulled in through
// ModuleDependency.
var engine = new InitializationEngine(app.Services, InitializationEngine.FindModules(addOn));
engine.Initialize();
// On shutdown, modules are uninitialized in the reverse of the order they started.
app.Lifetime.ApplicationStopping.Register(engine.Uninitialize);

// The admin menu: the add-on's items that are available and whose policy the user meets.
app.MapGet("/", async (HttpContext context, IAuthorizationService authorization) =>
{
    var links = new List<string>();
    var providers = addOn.GetTypes().Where(t => t.IsDefined(typeof(MenuProviderAttribute), false));
    // Each provider is created through its parameterless constructor, and the items from all
    // providers are merged and ordered by SortIndex.
    foreach (var item in providers.SelectMany(t => ((IMenuProvider)Activator.CreateInstance(t)).GetMenuItems()).OrderBy(i => i.SortIndex))
    {
        // An item is listed only if IsAvailable returns true and it either names no policy or the
        // user passes that policy.
        if (item.IsAvailable(context) && (item.AuthorizationPolicy == null
            || (await authorization.AuthorizeAsync(context.User, item.AuthorizationPolicy)).Succeeded))
        {
            // Url and Text are HTML-encoded, so characters such as & or < in them show as text.
            links.Add($"<li><a href=\"{WebUtility.HtmlEncode(item.Url)}\">{WebUtility.HtmlEncode(item.Text)}</a></li>");
        }
    }

    return Results.Content($"<!DOCTYPE html><html><body><h1>Admin</h1><ul>{string.Join("", links)}</ul></body></html>", "text/html");
});

// Creates a page or block of the given type under the parent, as an editor would.
app.MapPost("/content", (string type, int parent, string name) =>
{
    // An unknown type makes NewContent throw a BadHttpRequestException, and a parent that does not
    // exist makes Save throw a KeyNotFoundException. Because ContentLink is still null, Save
    // assigns a new ID and raises CreatedContent, so the add-on's handlers run just as they would
    // for an editor.
    var content = NewContent(type, name, new ContentReference(parent));
    // The web JSON defaults use camelCase names, so the response body looks like {"id":5}.
    return Results.Ok(new { contents.Save(content, SaveAction.Publish).ID });
});

// The approval definition saved for a content item, with its steps and reviewers.
app.MapGet("/approval/{id:int}", async (int id) =>
    await approvalDefinitions.GetAsync(new ContentReference(id)) is { } definition
        ? Results.Json(new
        {
            definition.ID, definition.ContentLink, definition.IsEnabled, definition.RequireCommentOnApprove, definition.RequireCommentOnReject,
            Steps = definition.Steps.Select(s => new
            {
                s.Name, Reviewers = s.Reviewers.Select(r => new { r.Name, Type = r.Type.ToString(), Languages = r.Languages.Select(l => l.Name) })
            })
        }, new JsonSerializerOptions { PropertyNamingPolicy = null })
        : Results.NotFound());

// Blocks until the host stops, which is when ApplicationStopping triggers engine.Uninitialize.
app.Run();

// Shared by the seed loop and POST /content; the caller sets ContentLink, or leaves it null for
// Save to assign.
IContent NewContent(string typeName, string name, ContentReference parent)
{
    var contentType = contentTypes.Load(typeName) ?? throw new BadHttpRequestException($"Unknown content type {typeName}");
    // The model type needs a parameterless constructor; PageData, BlockData and ContentFolder each
    // have one.
    var content = (IContent)Activator.CreateInstance(contentType.ModelType);
    content.Name = name;
    content.ParentLink = parent;
    content.ContentTypeID = contentType.ID;
    if (content is PageData page)
    {
        // Only pages record their type's Name (not its DisplayName), which is what page criteria
        // on PageTypeName compare against.
        page.PageTypeName = contentType.Name;
    }

    return content;
}

public partial class Program;
