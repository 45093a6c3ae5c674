/*
 * Serves the approval workflow admin page and the JSON endpoints that list, fetch, add, edit and
 * delete approval definitions. Each action builds a fresh ContentApprovalWorkFlowPluginViewModel
 * and reads or changes its ApprovalDefinitions list. Changes are persisted through CreateData when
 * adding and SaveData for updates, deletes and folder or page-type assignments. Adding and
 * updating share ParseData, which turns numbered form fields into steps and reviewers. Definitions
 * are matched by their string Identification, a GUID set only on creation. JSON responses keep
 * property names as declared because the naming policy is null.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Ralmevan.Content.Approval.Plugin.Data;
using Ralmevan.Content.Approval.Plugin.Models.Entities;
using Ralmevan.Content.Approval.Plugin.Models.ViewModels;

namespace Ralmevan.Content.Approval.Plugin.Controllers;

/// <summary>
/// Every action requires the policy named by Constants.AuthorizationPolicyName, and routes resolve
/// to /ContentApproval/{action}.
/// </summary>
[Authorize(Policy = Constants.AuthorizationPolicyName)]
[Route("[controller]")]
public class ContentApprovalController : Controller
{
    /// <summary>
    /// Upper bound for the reviewer index j in ParseData, so reviewer fields numbered above 10
    /// within a step are ignored.
    /// </summary>
    private readonly int maxNumberOfReviewers = 10;
    private static readonly EPiServer.Logging.ILogger Logger = EPiServer.Logging.LogManager.GetLogger();

    [HttpPost]
    [Route("[action]")]
    public JsonResult AddApprovalDefinition(IFormCollection frm)
    {
        var model = new ContentApprovalWorkFlowPluginViewModel();
        var approvalDefinitionData = new ApprovalDefinitionData();
        // Passing true gives the new definition a fresh GUID Identification before it is appended
        // and stored.
        ParseData(approvalDefinitionData, frm, true);

        model.ApprovalDefinitions.Add(approvalDefinitionData);
        model.CreateData();
        
        return Json("OK", new JsonSerializerOptions { PropertyNamingPolicy = null });
    }

    [HttpPost]
    [Route("[action]")]
    public JsonResult DeleteApprovalDefinition(string id)
    {
        var model = new ContentApprovalWorkFlowPluginViewModel();
        var approvalDefinitionData =
            model.ApprovalDefinitions.Find(x => x.Identification.Equals(id));
        if (approvalDefinitionData == null)
        {
            return Json("Failed, Content Approval not found", new JsonSerializerOptions { PropertyNamingPolicy = null });
        }

        // A definition referenced by any folder or page-type assignment is kept, so both
        // assignment lists are scanned for its Identification before removal.
        var existsUsage = false;
        foreach (var approvalDefinitionByFolder in model.ApprovalDefinitionsByFolder)
        {
            if (approvalDefinitionByFolder.ApprovalDefinitionDataId == approvalDefinitionData.Identification)
            {
                existsUsage = true;
                break;
            }
        }

        foreach (var approvalDefinitionByPageType in model.ApprovalDefinitionsByPageType)
        {
            if (approvalDefinitionByPageType.ApprovalDefinitionDataId == approvalDefinitionData.Identification)
            {
                existsUsage = true;
                break;
            }
        }

        if (!existsUsage)
        {
            model.ApprovalDefinitions.Remove(approvalDefinitionData);
            model.SaveData();
            return Json("OK", new JsonSerializerOptions { PropertyNamingPolicy = null });
        }
        else
        {
            return Json("Failed, Content Approval is in use", new JsonSerializerOptions { PropertyNamingPolicy = null });
        }
    }

    [HttpPost]
    [Route("[action]")]
    public JsonResult GetApprovalDefinitionById(string id)
    {
        var model = new ContentApprovalWorkFlowPluginViewModel();
        var approvalDefinition = model.ApprovalDefinitions.Find(x => x.Identification.Equals(id));
        // Find yields null when no definition has the given id, which is then serialized as JSON
        // null.
        return Json(approvalDefinition, new JsonSerializerOptions { PropertyNamingPolicy = null });
    }

    [Route("[action]")]
    public ActionResult Index()
    {
        var model = new ContentApprovalWorkFlowPluginViewModel();
        return View(GetViewLocation("Index"), model);
    }

    [HttpGet]
    [Route("[action]")]
    public JsonResult ListContentApprovalDefinitions()
    {
        var model = new ContentApprovalWorkFlowPluginViewModel();

        return Json(model.ApprovalDefinitions, new JsonSerializerOptions { PropertyNamingPolicy = null });
    }

    [HttpPost]
    [Route("[action]")]
    public JsonResult UpdateApprovalDefinition(IFormCollection frm)
    {
        Logger.Debug("Start UpdateApprovalDefinition");
        
        // The posted Id picks which stored definition ParseData overwrites in place, and passing
        // false keeps its existing Identification.
        frm.TryGetValue("Id", out var idValue);
        var model = new ContentApprovalWorkFlowPluginViewModel();
        var approvalDefinitionDataIndex =
            model.ApprovalDefinitions.FindIndex(x => x.Identification.Equals((string)idValue));
        if (approvalDefinitionDataIndex < 0)
        {
            return Json("Failed, Content Approval not found", new JsonSerializerOptions { PropertyNamingPolicy = null });
        }

        ParseData(model.ApprovalDefinitions[approvalDefinitionDataIndex], frm, false);
        model.SaveData();
        
        Logger.Debug("End UpdateApprovalDefinition");
        return Json("OK", new JsonSerializerOptions { PropertyNamingPolicy = null });
    }

    [HttpPost]
    [Route("[action]")]
    public ActionResult UpdateApprovalDefinitionsByPageAndFolders(ContentApprovalWorkFlowPluginViewModel model)
    {
        Logger.Debug("Start UpdateApprovalDefinitionsByPageAndFolders");
        
        model.SaveData();
        ViewBag.UserMessage = "Approval definitions by page and folders updated successfully";
        
        Logger.Debug("End UpdateApprovalDefinitionsByPageAndFolders");
        return View(GetViewLocation("Index"), new ContentApprovalWorkFlowPluginViewModel());
    }

    private string GetViewLocation(string viewName)
    {
        // For example, "Index" yields ViewsPath followed by "Index.cshtml".
        return ContentApprovalConstants.ViewsPath + viewName + ".cshtml";
    }

    private void ParseData(ApprovalDefinitionData data, IFormCollection frm, bool create)
    {
        frm.TryGetValue("Name", out var nameValue);
        data.Name = nameValue;
        if (create)
        {
            data.Identification = Guid.NewGuid().ToString();
        }

        // Steps are read as Name1, Name2 and so on, and reading stops at the first missing or
        // empty name, so a form with only Name1 and Name3 keeps one step.
        var i = 1;
        var approvalDefinitionStepDataList = new List<ApprovalDefinitionStepData>();
        while (true)
        {
            frm.TryGetValue("Name" + i, out var nameValueStep);
            if (string.IsNullOrEmpty(nameValueStep))
            {
                break;
            }

            var approvalDefinitionStepData = new ApprovalDefinitionStepData
            {
                Name = nameValueStep
            };

            // Reviewer fields are named RolOrUserName{i}_{j} and ReviewerType{i}_{j}. An empty
            // name is skipped without ending the loop, so step 1 with reviewers at 1_1 and 1_3
            // yields two reviewers.
            for (var j = 1; j <= maxNumberOfReviewers; j++)
            {
                frm.TryGetValue("RolOrUserName" + i + "_" + j, out var rolOrUserNameValueReviewer);
                frm.TryGetValue("ReviewerType" + i + "_" + j, out var reviewerTypeReviewer);

                if (string.IsNullOrEmpty(rolOrUserNameValueReviewer))
                {
                    continue;
                }

                var approvalDefinitionReviewer = new ApprovalDefinitionReviewerData
                {
                    UserOrRolName = rolOrUserNameValueReviewer, ReviewerType = reviewerTypeReviewer
                };

                // A list is created here only when the step's reviewer list is still null at its
                // first named reviewer.
                if (approvalDefinitionStepData.ApprovalDefinitionReviewersData == null)
                {
                    approvalDefinitionStepData.ApprovalDefinitionReviewersData =
                        new List<ApprovalDefinitionReviewerData>();
                }

                approvalDefinitionStepData.ApprovalDefinitionReviewersData.Add(approvalDefinitionReviewer);
            }

            approvalDefinitionStepDataList.Add(approvalDefinitionStepData);
            i++;
        }

        // The whole step list is replaced, so on update any steps and reviewers absent from the
        // form are dropped.
        data.ApprovalDefinitionStepsData = approvalDefinitionStepDataList;
    }
}
