/*
 * Runs the example host in process, once for all tests: the stand-in CMS keeps its store and
 * service locator in static state, so every test shares this one host and runs in one collection.
 * Each test uses definitions of its own, with names no other test uses.
 */
using System.Text.Json;
using EPiServer.Approvals;
using EPiServer.Approvals.ContentApprovals;
using EPiServer.Core;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Playwright;
using Ralmevan.Content.Approval.Plugin.Models.ViewModels;

namespace Ralmevan.Content.Approval.Tests;

public class HostFixture : WebApplicationFactory<Program>
{
    public HostFixture()
    {
        Admin = CreateClient();
    }

    /// <summary>Signed in as the host's configured admin (role CmsAdmins).</summary>
    public HttpClient Admin { get; }

    public HttpClient ClientWithRoles(string roles)
    {
        var client = CreateClient();
        client.DefaultRequestHeaders.Add("X-Roles", roles);
        return client;
    }

    public async Task<string> Post(string action, params (string Key, string Value)[] fields)
    {
        var response = await Admin.PostAsync("/ContentApproval/" + action,
            new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Key, f.Value))));
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }

    public async Task<JsonElement[]> List()
    {
        var json = await Admin.GetStringAsync("/ContentApproval/ListContentApprovalDefinitions");
        return JsonSerializer.Deserialize<JsonElement[]>(json);
    }

    /// <summary>Adds a definition through the modal's form fields and returns it as listed.</summary>
    public async Task<JsonElement> Add(string name, params (string Key, string Value)[] fields)
    {
        Assert.Equal("\"OK\"", await Post("AddApprovalDefinition", fields.Prepend(("Name", name)).ToArray()));
        return (await List()).Single(d => d.GetProperty("Name").GetString() == name);
    }

    public async Task<string> AddId(string name) =>
        (await Add(name, ("Name1", "Review"), ("RolOrUserName1_1", "WebEditors"), ("ReviewerType1_1", "ROLE")))
        .GetProperty("Identification").GetString();

    /// <summary>
    /// Posts both assignment tables as the page's forms send them, every row with its shown value,
    /// with the page type and the folder given (either may be null) set to the definition.
    /// </summary>
    public async Task<string> Assign(string pageType, string folderName, string definitionId)
    {
        var model = new ContentApprovalWorkFlowPluginViewModel();
        var fields = new List<(string, string)>();
        for (var i = 0; i < model.ApprovalDefinitionsByPageType.Count; i++)
        {
            var row = model.ApprovalDefinitionsByPageType[i];
            var prefix = $"ApprovalDefinitionsByPageType[{i}].";
            fields.Add((prefix + "ContentType", row.ContentType));
            fields.Add((prefix + "ContentTypeName", row.ContentTypeName));
            fields.Add((prefix + "ApprovalDefinitionDataId", row.ContentType == pageType ? definitionId : row.ApprovalDefinitionDataId));
        }

        for (var i = 0; i < model.ApprovalDefinitionsByFolder.Count; i++)
        {
            var row = model.ApprovalDefinitionsByFolder[i];
            var prefix = $"ApprovalDefinitionsByFolder[{i}].";
            fields.Add((prefix + "FolderId", row.FolderId));
            fields.Add((prefix + "FolderName", row.FolderName));
            fields.Add((prefix + "ApprovalDefinitionDataId", row.FolderName == folderName ? definitionId : row.ApprovalDefinitionDataId));
        }

        return await Post("UpdateApprovalDefinitionsByPageAndFolders", fields.ToArray());
    }

    private IPlaywright playwright;
    private IBrowser browser;

    /// <summary>
    /// Opens a path in headless Chromium (Debian's chromium package) as the admin, every request
    /// answered by this host in process.
    /// </summary>
    public async Task<IPage> Open(string path)
    {
        playwright ??= await Playwright.CreateAsync();
        browser ??= await playwright.Chromium.LaunchAsync(new() { ExecutablePath = "/usr/bin/chromium", Args = ["--no-sandbox", "--disable-gpu", "--disable-background-networking"] });
        var page = await browser.NewPageAsync();
        await page.RouteAsync("http://host.test/**", async route =>
        {
            var request = new HttpRequestMessage(new HttpMethod(route.Request.Method), route.Request.Url.Replace("http://host.test", ""));
            if (route.Request.PostDataBuffer is { } body)
            {
                request.Content = new ByteArrayContent(body);
                request.Content.Headers.TryAddWithoutValidation("Content-Type", route.Request.Headers["content-type"]);
            }

            var response = await Admin.SendAsync(request);
            await route.FulfillAsync(new() { Status = (int)response.StatusCode, ContentType = response.Content.Headers.ContentType?.ToString(), BodyBytes = await response.Content.ReadAsByteArrayAsync() });
        });
        await page.GotoAsync("http://host.test" + path);
        return page;
    }

    public override async ValueTask DisposeAsync()
    {
        if (browser != null)
        {
            await browser.CloseAsync();
        }

        playwright?.Dispose();
        await base.DisposeAsync();
    }

    /// <summary>The approval definition the host stores for a content item, or null.</summary>
    public ContentApprovalDefinition ApprovalOf(int contentId) =>
        Services.GetRequiredService<IApprovalDefinitionRepository>().GetAsync(new ContentReference(contentId)).Result;

    public void RemoveApprovalOf(int contentId) =>
        Services.GetRequiredService<IApprovalDefinitionRepository>().DeleteAsync(ApprovalOf(contentId).ID).Wait();

    /// <summary>Creates content through the host, as an editor would, and returns its ID.</summary>
    public async Task<int> Create(string type, int parent, string name)
    {
        var response = await Admin.PostAsync($"/content?type={type}&parent={parent}&name={name}", null);
        response.EnsureSuccessStatusCode();
        return JsonSerializer.Deserialize<JsonElement>(await response.Content.ReadAsStringAsync()).GetProperty("id").GetInt32();
    }
}

[CollectionDefinition(Name)]
public class HostCollection : ICollectionFixture<HostFixture>
{
    public const string Name = "Host";
}
