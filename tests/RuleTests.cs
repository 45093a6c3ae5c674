/*
 * The rules and error paths the jobs rest on: how the modal's fields are read, when a delete is
 * refused, which assignment rows are applied, how reviewer types map, that an existing approval
 * is kept, and who may use the add-on.
 */
using System.Net;
using Microsoft.AspNetCore.Http;
using EPiServer.Approvals;
using EPiServer.Approvals.ContentApprovals;
using EPiServer.Data.Dynamic;
using Ralmevan.Content.Approval.Plugin.Models.DDS;

namespace Ralmevan.Content.Approval.Tests;

/// <summary>
/// Shares the one host with JobTests.
/// </summary>
[Collection(HostCollection.Name)]
public class RuleTests
{
    private readonly HostFixture host;

    public RuleTests(HostFixture host)
    {
        this.host = host;
    }

    [Fact]
    public async Task StepsEndAtTheFirstMissingNameAndEmptyReviewersAreSkipped()
    {
        // Name2 is missing, so step 3 is never read. The empty reviewer 1_2 is skipped, and no
        // ReviewerType fields are sent.
        var added = await host.Add("Gaps",
            ("Name1", "First"), ("RolOrUserName1_1", "anna"), ("RolOrUserName1_2", ""), ("RolOrUserName1_3", "bert"),
            ("Name3", "Third"), ("RolOrUserName3_1", "carl"));

        var step = Assert.Single(added.GetProperty("ApprovalDefinitionStepsData").EnumerateArray());
        Assert.Equal(new[] { "anna", "bert" }, step.GetProperty("ApprovalDefinitionReviewersData").EnumerateArray().Select(r => r.GetProperty("UserOrRolName").GetString()));
    }

    [Fact]
    public async Task DeleteIsRefusedWhileAPageTypeOrAFolderUsesTheDefinition()
    {
        var byPageType = await host.AddId("Used by start page");
        var byFolder = await host.AddId("Used by A1");
        // The first Assign gives byPageType to StartPage and A1; the second gives A1 to byFolder.
        // Each ID then has exactly one row using it.
        await host.Assign("StartPage", "A1", byPageType);
        await host.Assign(null, "A1", byFolder);

        foreach (var id in new[] { byPageType, byFolder })
        {
            // The refusal still comes back with a success status, since Post checks for one, and
            // its quoted message is the only sign of failure.
            Assert.Equal("\"Failed, Content Approval is in use\"", await host.Post("DeleteApprovalDefinition", ("id", id)));
            Assert.Contains(await host.List(), d => d.GetProperty("Identification").GetString() == id);
        }
    }

    [Fact]
    public async Task OnlyChangedAssignmentsAreApplied()
    {
        var id = await host.AddId("Start and A1");
        await host.Assign("StartPage", "A1", id);
        // Approvals on 3 and 9 are removed behind the add-on's back, so a repeated, unchanged
        // Assign must not bring them back.
        host.RemoveApprovalOf(3);
        host.RemoveApprovalOf(9);

        await host.Assign("StartPage", "A1", id);

        Assert.Null(host.ApprovalOf(3));
        Assert.Null(host.ApprovalOf(9));
    }

    [Fact]
    public async Task AssignmentListsStoredAsNullReadAsEmpty()
    {
        var id = (await host.Add("Stored lists null", ("Name1", "Null lists"))).GetProperty("Identification").GetString();
        // The record as a save with no page-type and no folder rows leaves it.
        var store = typeof(ContentApprovalWorkFlowPluginDDS).GetOrCreateStore();
        var record = store.LoadAll<ContentApprovalWorkFlowPluginDDS>().First();
        record.ApprovalDefinitionsByPageType = null;
        record.ApprovalDefinitionsByFolder = null;
        store.Save(record, record.Id);

        // Creating content must still work while the lists are null.
        await host.Create("ArticlePage", 3, "No rows stored");
        await host.Assign(null, "B", id);

        Assert.Equal("Null lists", Assert.Single(host.ApprovalOf(10).Steps).Name);
    }

    [Fact]
    public async Task AFolderAssignedADefinitionThatIsGoneKeepsItsApproval()
    {
        var id = await host.AddId("Before A1 went stale");
        await host.Assign(null, "A1", id);

        // As from a page opened before the chosen definition was deleted elsewhere.
        await host.Assign(null, "A1", Guid.NewGuid().ToString());

        Assert.Equal("Review", Assert.Single(host.ApprovalOf(9).Steps).Name);
    }

    [Fact]
    public async Task OnlyTheExactReviewerTypeRoleGivesARoleReviewer()
    {
        // Only the exact text "ROLE" maps to a role reviewer; "USER" and the lowercase "role" both
        // come out as User.
        var id = (await host.Add("Reviewer types", ("Name1", "Check"),
            ("RolOrUserName1_1", "Editors"), ("ReviewerType1_1", "ROLE"),
            ("RolOrUserName1_2", "anna"), ("ReviewerType1_2", "USER"),
            ("RolOrUserName1_3", "Legal"), ("ReviewerType1_3", "role"))).GetProperty("Identification").GetString();

        await host.Assign(null, "B", id);

        Assert.Equal(new[] { ApprovalDefinitionReviewerType.Role, ApprovalDefinitionReviewerType.User, ApprovalDefinitionReviewerType.User },
            Assert.Single(host.ApprovalOf(10).Steps).Reviewers.Select(r => r.Type));
    }

    [Fact]
    public async Task ContentThatHasAnApprovalKeepsIt()
    {
        var id = await host.AddId("Kept on A");
        await host.Assign(null, "A", id);
        // After this update the stored definition's step is named "Changed", while content 8 holds
        // the approval made before it as "Review".
        await host.Post("UpdateApprovalDefinition", ("Id", id), ("Name", "Kept on A"), ("Name1", "Changed"));

        // Creating a block below A must leave A's existing approval untouched, not replace it with
        // the updated definition.
        await host.Create("TeaserBlock", 9, "Third teaser");

        Assert.Equal("Review", Assert.Single(host.ApprovalOf(8).Steps).Name);
    }

    [Fact]
    public async Task OnlySignedInAdminsMayUseTheAddOn()
    {
        Assert.Equal(HttpStatusCode.Forbidden, (await host.ClientWithRoles("Editors").GetAsync("/ContentApproval/Index")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await host.ClientWithRoles("Editors").PostAsync("/ContentApproval/AddApprovalDefinition", null)).StatusCode);
        // Server.SendAsync builds the request directly, and the empty X-User header makes it
        // anonymous. The expected answer is therefore 401, not the 403 an unauthorised signed-in
        // user gets.
        var anonymous = await host.Server.SendAsync(context =>
        {
            context.Request.Path = "/ContentApproval/Index";
            context.Request.Headers["X-User"] = "";
        });
        Assert.Equal(StatusCodes.Status401Unauthorized, anonymous.Response.StatusCode);
        // WebAdmins is allowed in as well as CmsAdmins.
        Assert.Equal(HttpStatusCode.OK, (await host.ClientWithRoles("WebAdmins").GetAsync("/ContentApproval/ListContentApprovalDefinitions")).StatusCode);
    }
}
