/*
 * One test for each job of the add-on, run against the example host (content from
 * example/content.json: Start page 3, article pages 4 and 5, news pages 6 and 7, folders A 8, A1 9
 * below A, and B 10 under the global block folder).
 */
using EPiServer.Approvals;
using EPiServer.Approvals.ContentApprovals;

namespace Ralmevan.Content.Approval.Tests;

/// <summary>
/// Putting this class in the host collection makes xUnit share the one HostFixture with RuleTests
/// and run their tests one after another, rather than building a second host over the same static
/// store.
/// </summary>
[Collection(HostCollection.Name)]
public class JobTests
{
    /// <summary>
    /// This is Guid.Empty in string form. The tests expect it as the identification of the listed
    /// "None" definition and as the value of the None option, and post it to clear an assignment.
    /// </summary>
    private static readonly string None = Guid.Empty.ToString();
    /// <summary>
    /// The store outlives each test, so assertions pick definitions out by their own name or ID and
    /// never count the whole list.
    /// </summary>
    private readonly HostFixture host;

    public JobTests(HostFixture host)
    {
        this.host = host;
    }

    [Fact]
    public async Task AdminMenuListsTheAddOnForAdminsOnly()
    {
        const string link = "<a href=\"/ContentApproval/Index\">Flexible Content Approval</a>";

        // Admin is signed in with role CmsAdmins. The Editors client asks for the same page
        // through the X-Roles header, and the link must be absent there.
        Assert.Contains(link, await host.Admin.GetStringAsync("/"));
        Assert.DoesNotContain(link, await host.ClientWithRoles("Editors").GetStringAsync("/"));
    }

    [Fact]
    public async Task IndexRendersPageTypeAndFolderRowsWithDefinitionDropDowns()
    {
        var html = await host.Admin.GetStringAsync("/ContentApproval/Index");

        // The field names use the indexed form that model binding reads back, which is the form
        // Assign posts.
        Assert.Contains("name=\"ApprovalDefinitionsByPageType[0].ContentType\"", html);
        Assert.Contains("value=\"ArticlePage\"", html);
        Assert.Contains("value=\"A1\"", html);
        // The select's id swaps brackets and the dot for underscores while its name keeps them.
        // Index 2 is the third folder row.
        Assert.Contains($"<select id=\"ApprovalDefinitionsByFolder_2__ApprovalDefinitionDataId\" name=\"ApprovalDefinitionsByFolder[2].ApprovalDefinitionDataId\">", html);
        Assert.Contains($"<option value=\"{None}\">None</option>", html);
        // Only available page types are rows: not the unavailable root type, nor blocks or folders.
        Assert.DoesNotContain("value=\"SysRoot\"", html);
        Assert.DoesNotContain("value=\"TeaserBlock\"", html);
    }

    [Fact]
    public async Task ListReturnsStoredDefinitionsWithDeclaredPropertyNames()
    {
        // AddId stores one step, "Review", with WebEditors as a ROLE reviewer.
        await host.AddId("Listed");

        var definitions = await host.List();

        // "None" is listed alongside the stored definitions even though no test adds it.
        Assert.Contains(definitions, d => d.GetProperty("Name").GetString() == "None" && d.GetProperty("Identification").GetString() == None);
        var listed = definitions.Single(d => d.GetProperty("Name").GetString() == "Listed");
        // The JSON is read under the property names exactly as declared, so a serializer that
        // renamed them would fail here.
        var reviewer = listed.GetProperty("ApprovalDefinitionStepsData")[0].GetProperty("ApprovalDefinitionReviewersData")[0];
        Assert.Equal("WebEditors", reviewer.GetProperty("UserOrRolName").GetString());
        Assert.Equal("ROLE", reviewer.GetProperty("ReviewerType").GetString());
    }

    [Fact]
    public async Task AddStoresNumberedStepsAndReviewers()
    {
        // The form fields are numbered Name{step}, RolOrUserName{step}_{reviewer} and
        // ReviewerType{step}_{reviewer}. Here step 1 has two reviewers and step 2 has one.
        var added = await host.Add("Added",
            ("Name1", "Edit"), ("RolOrUserName1_1", "anna"), ("ReviewerType1_1", "USER"), ("RolOrUserName1_2", "Editors"), ("ReviewerType1_2", "ROLE"),
            ("Name2", "Publish"), ("RolOrUserName2_1", "WebAdmins"), ("ReviewerType2_1", "ROLE"));

        // The identification comes from the host and must be a real, non-empty GUID.
        Assert.True(Guid.TryParse(added.GetProperty("Identification").GetString(), out var id) && id != Guid.Empty);
        var steps = added.GetProperty("ApprovalDefinitionStepsData");
        Assert.Equal(new[] { "Edit", "Publish" }, steps.EnumerateArray().Select(s => s.GetProperty("Name").GetString()));
        Assert.Equal(new[] { "anna", "Editors" }, steps[0].GetProperty("ApprovalDefinitionReviewersData").EnumerateArray().Select(r => r.GetProperty("UserOrRolName").GetString()));
        Assert.Equal("WebAdmins", steps[1].GetProperty("ApprovalDefinitionReviewersData")[0].GetProperty("UserOrRolName").GetString());
    }

    [Fact]
    public async Task TheModalAddsTheStepsAndReviewersLeftAfterDeletions()
    {
        // Every request from this page goes through the route in HostFixture.Open, so the browser
        // sees this in-process host.
        var page = await host.Open("/ContentApproval/Index");
        await page.ClickAsync("#definition-tab");
        await page.ClickAsync("text=Add new content approval definition");
        await page.FillAsync("#Name", "From the modal");
        for (var i = 1; i <= 3; i++)
        {
            await page.ClickAsync("#btnAddStep");
            await page.FillAsync("#Name" + i, "Step " + i);
        }

        // Deleting step 1 renumbers the steps left: "Step 2" and "Step 3" move to fields 1 and 2.
        // That is why the next added step fills #Name3, and why the stored steps read Step 2, 3,
        // 4.
        await page.ClickAsync("#Step1 > a");
        await page.ClickAsync("#btnAddStep");
        await page.FillAsync("#Name3", "Step 4");
        // Reviewer fields keep their numbers after a delete. Once reviewer 1_1 is removed, 1_2 and
        // 1_3 are posted with no 1_1, and the list stored is still anna, bert.
        await page.ClickAsync("#btnAddReviewer1");
        await page.ClickAsync("#btnAddReviewer1");
        await page.ClickAsync("#btnAddReviewer1");
        await page.ClickAsync("#Reviewer1_1 a");
        await page.FillAsync("#RolOrUserName1_2", "anna");
        // This first click has the third reviewer still empty, so it must only flag the field and
        // not post anything.
        await page.ClickAsync("#btnAdd");

        // The empty third reviewer is flagged, and nothing is sent until it is named.
        Assert.Equal("red", await page.EvalOnSelectorAsync<string>("#RolOrUserName1_3", "e => e.style.borderColor"));
        await page.FillAsync("#RolOrUserName1_3", "bert");
        // The test waits for the AddApprovalDefinition response; otherwise List could run before
        // the definition is stored.
        await page.RunAndWaitForResponseAsync(() => page.ClickAsync("#btnAdd"), "**/AddApprovalDefinition");

        var steps = (await host.List()).Single(d => d.GetProperty("Name").GetString() == "From the modal").GetProperty("ApprovalDefinitionStepsData");
        Assert.Equal(new[] { "Step 2", "Step 3", "Step 4" }, steps.EnumerateArray().Select(s => s.GetProperty("Name").GetString()));
        Assert.Equal(new[] { "anna", "bert" }, steps[0].GetProperty("ApprovalDefinitionReviewersData").EnumerateArray().Select(r => r.GetProperty("UserOrRolName").GetString()));
    }

    [Fact]
    public async Task GetByIdReturnsTheDefinition()
    {
        var id = await host.AddId("Fetched");

        var json = await host.Post("GetApprovalDefinitionById", ("id", id));

        Assert.Contains("\"Name\":\"Fetched\"", json);
        Assert.Contains($"\"Identification\":\"{id}\"", json);
        // The raw JSON is matched as text, so it must have no whitespace, and the step's Name must
        // come first in its object.
        Assert.Contains("\"ApprovalDefinitionStepsData\":[{\"Name\":\"Review\"", json);
    }

    [Fact]
    public async Task UpdateReplacesNameStepsAndReviewers()
    {
        var id = await host.AddId("Before update");

        // The update is keyed by Id and replaces the name, the steps and the reviewers as a whole.
        Assert.Equal("\"OK\"", await host.Post("UpdateApprovalDefinition",
            ("Id", id), ("Name", "After update"), ("Name1", "Legal"), ("RolOrUserName1_1", "lena"), ("ReviewerType1_1", "USER")));

        var definitions = await host.List();
        Assert.DoesNotContain(definitions, d => d.GetProperty("Name").GetString() == "Before update");
        var updated = definitions.Single(d => d.GetProperty("Identification").GetString() == id);
        Assert.Equal("After update", updated.GetProperty("Name").GetString());
        // The single "Review" step from AddId must be gone, leaving only "Legal".
        var step = Assert.Single(updated.GetProperty("ApprovalDefinitionStepsData").EnumerateArray());
        Assert.Equal("Legal", step.GetProperty("Name").GetString());
        Assert.Equal("lena", Assert.Single(step.GetProperty("ApprovalDefinitionReviewersData").EnumerateArray()).GetProperty("UserOrRolName").GetString());
    }

    [Fact]
    public async Task DeleteRemovesAnUnusedDefinition()
    {
        var id = await host.AddId("Unused");

        Assert.Equal("\"OK\"", await host.Post("DeleteApprovalDefinition", ("id", id)));

        Assert.DoesNotContain(await host.List(), d => d.GetProperty("Identification").GetString() == id);
    }

    [Fact]
    public async Task AssigningToPageTypeAndFolderCreatesApprovalsAndNoneRemovesThem()
    {
        var id = await host.AddId("Articles and B");

        // Assign posts every row and changes only the ArticlePage row and the B folder row. It
        // returns the re-rendered page with the new selection.
        var html = await host.Assign("ArticlePage", "B", id);

        Assert.Contains("Approval definitions by page and folders updated successfully", html);
        Assert.Contains($"<option selected=\"selected\" value=\"{id}\">Articles and B</option>", html);
        foreach (var contentId in new[] { 4, 5, 10 })
        {
            // ApprovalOf reads the host's approval repository directly, not the add-on's own list.
            var step = Assert.Single(host.ApprovalOf(contentId).Steps);
            Assert.Equal("Review", step.Name);
            Assert.Equal("WebEditors", Assert.Single(step.Reviewers).Name);
        }

        // Posting None to the same two rows must take the approvals off again.
        await host.Assign("ArticlePage", "B", None);

        Assert.All(new[] { 4, 5, 10 }, contentId => Assert.Null(host.ApprovalOf(contentId)));
    }

    [Fact]
    public async Task CreatingContentOfAnAssignedTypeOrInAnAssignedFolderGivesItsApproval()
    {
        var id = await host.AddId("News and A");
        await host.Assign("NewsPage", "A", id);
        // The approval that assigning folder A just gave content 8 is removed, so that a restored
        // one can only come from creating content below it.
        host.RemoveApprovalOf(8);

        // The new news page is made under news page 6.
        var page = await host.Create("NewsPage", 6, "Second day");
        var block = await host.Create("TeaserBlock", 9, "Second teaser");

        var approval = host.ApprovalOf(page);
        // An approval made on creation is enabled and requires comments on both approve and
        // reject.
        Assert.True(approval.IsEnabled && approval.RequireCommentOnApprove && approval.RequireCommentOnReject);
        Assert.Equal(ApprovalDefinitionReviewerType.Role, Assert.Single(Assert.Single(approval.Steps).Reviewers).Type);
        // The block's approval goes to the assigned folder above it, not to the block.
        Assert.Equal("Review", Assert.Single(host.ApprovalOf(8).Steps).Name);
        Assert.Null(host.ApprovalOf(block));
    }
}
