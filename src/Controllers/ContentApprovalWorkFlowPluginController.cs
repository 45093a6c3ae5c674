/*
 * An admin-menu MVC plugin that lets administrators create, list, view, update and delete approval
 * definitions, and save their assignments to folders and page types. Each action starts from a new
 * ContentApprovalWorkFlowPluginViewModel and works on its ApprovalDefinitions list. Actions that
 * change data then persist through CreateData or SaveData. ParseData turns a posted form into a
 * definition by reading numbered step and reviewer fields. The JSON actions answer with either
 * "OK" or a "Failed, ..." message string.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using EPiServer.Logging;
using EPiServer.PlugIn;
using EPiServer.Security;
using Ralmevan.Content.Approval.Plugin.Data;
using Ralmevan.Content.Approval.Plugin.Models.Entities;
using Ralmevan.Content.Approval.Plugin.Models.ViewModels;
using EPiServer.Shell.Security;

namespace Ralmevan.Content.Approval.Plugin.Controllers
{
    /// <summary>
    /// Only users in the CmsAdmins or WebAdmins roles reach any action, and GuiPlugIn lists the
    /// Index URL in the admin menus.
    /// </summary>
    [Authorize(Roles = "CmsAdmins,WebAdmins")]
    [GuiPlugIn(DisplayName = "Content Approval Work Flow Plugin", Url = "/ContentApprovalWorkFlowPlugin/Index", Area = PlugInArea.AdminMenu | PlugInArea.AdminConfigMenu)]
    public class ContentApprovalWorkFlowPluginController : Controller
    {
        private static readonly ILogger Logger = LogManager.GetLogger();

        /// <summary>
        /// Sets how many reviewer slots ParseData checks per step, so a reviewer numbered 11 or
        /// above is never read.
        /// </summary>
        private readonly int maxNumberOfReviewers = 10;

        [HttpPost]
        public JsonResult AddApprovalDefinition(FormCollection frm)
        {
            var model = new ContentApprovalWorkFlowPluginViewModel();

            var approvalDefinitionData = new ApprovalDefinitionData();
            // Passing true makes ParseData assign a new Guid as the Identification, so any posted
            // "Id" is ignored when adding.
            ParseData(approvalDefinitionData, frm, true);
            model.ApprovalDefinitions.Add(approvalDefinitionData);
            // Adding persists through CreateData, while delete and update use SaveData.
            model.CreateData();
            return Json("OK", JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult DeleteApprovalDefinition(string id)
        {
            var model = new ContentApprovalWorkFlowPluginViewModel();

            // Find returns null for an unknown id, which is answered before the loops below.
            var toBeRemoved = model.ApprovalDefinitions.Find(x => x.Identification.Equals(id));
            if (toBeRemoved == null)
            {
                return Json("Failed, Content Approval not found", JsonRequestBehavior.AllowGet);
            }
            // A definition is kept if any folder or page-type assignment refers to it. Each loop
            // stops at its first match, but the page-type loop still runs after a folder match.
            bool existsUsage = false;

            foreach (var folder in model.ApprovalDefinitionsByFolder)
            {
                if (folder.ApprovalDefinitionDataId == toBeRemoved.Identification)
                {
                    existsUsage = true;
                    break;
                }
            }
            foreach (var page in model.ApprovalDefinitionsByPageType)
            {
                if (page.ApprovalDefinitionDataId == toBeRemoved.Identification)
                {
                    existsUsage = true;
                    break;
                }
            }
            if (!existsUsage)
            {
                model.ApprovalDefinitions.Remove(toBeRemoved);
                model.SaveData();
                return Json("OK", JsonRequestBehavior.AllowGet);
            }
            return Json("Failed, Content Approval is in use", JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult GetApprovalDefinitionById(string id)
        {
            var model = new ContentApprovalWorkFlowPluginViewModel();

            var toBeViewed = model.ApprovalDefinitions.Find(x => x.Identification.Equals(id));
            // An unknown id gives Find's default value, which is serialized as-is rather than as a
            // "Failed" message.
            return Json(toBeViewed, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Index()
        {
            var model = new ContentApprovalWorkFlowPluginViewModel();

            return View(GetViewLocation("Index"), model);
        }

        [HttpGet]
        public JsonResult ListContentApprovalDefinitions()
        {
            var model = new ContentApprovalWorkFlowPluginViewModel();
            return Json(model.ApprovalDefinitions, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult UpdateApprovalDefinition(FormCollection frm)
        {
            Logger.Debug($"Start UpdateApprovalDefinition");
            var model = new ContentApprovalWorkFlowPluginViewModel();

            // FindIndex gives -1 when no definition matches the posted "Id", which is answered
            // before the indexer below.
            var approvalDefinitionDataIndex = model.ApprovalDefinitions.FindIndex(x => x.Identification.Equals(frm.Get("Id")));
            if (approvalDefinitionDataIndex < 0)
            {
                return Json("Failed, Content Approval not found", JsonRequestBehavior.AllowGet);
            }
            // Passing false keeps the existing Identification, but the name and the whole step
            // list are replaced by what the form holds, so steps missing from the post are lost.
            ParseData(model.ApprovalDefinitions[approvalDefinitionDataIndex], frm, false);

            model.SaveData();
            Logger.Debug($"End UpdateApprovalDefinition");

            return Json("OK", JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult UpdateApprovalDefinitionsByPageAndFolders(ContentApprovalWorkFlowPluginViewModel model)
        {
            Logger.Debug($"Start UpdateApprovalDefinitionsByPageAndFolders");
            model.SaveData();
            ViewBag.UserMessage = "Approval definitions by page and folders updated successfully";
            Logger.Debug($"End UpdateApprovalDefinitionsByPageAndFolders");

            return View(GetViewLocation("Index"), model);
        }

        private string GetViewLocation(string viewName)
        {
            // For example, "Index" becomes ViewsPath followed by "Index.cshtml".
            return $"{ContentApprovalConstants.ViewsPath}{viewName}.cshtml";
        }

        private void ParseData(ApprovalDefinitionData data, FormCollection frm, bool create)
        {
            data.Name = frm.Get("Name");
            if (create)
            {
                data.Identification = System.Guid.NewGuid().ToString();
            }

            // Steps are read from Name1, Name2 and so on until the first missing or empty field. A
            // gap therefore ends the list: with only Name1 and Name3 posted, just step 1 is kept.
            int i = 1;

            var stepsList = new List<ApprovalDefinitionStepData>();
            while (true)
            {
                if (!string.IsNullOrEmpty(frm.Get("Name" + i)))
                {
                    var step = new ApprovalDefinitionStepData();
                    step.Name = frm.Get("Name" + i);

                    // Unlike steps, all reviewer slots from 1 to 10 are checked, so gaps are
                    // skipped. With RolOrUserName1_1 and RolOrUserName1_3 posted, step 1 gets two
                    // reviewers. ReviewerType is taken without a check.
                    for (int j = 1; j <= maxNumberOfReviewers; j++)
                    {
                        if (!string.IsNullOrEmpty(frm.Get($"RolOrUserName{i}_{j}")))
                        {
                            var reviewer = new ApprovalDefinitionReviewerData()
                            { UserOrRolName = frm.Get($"RolOrUserName{i}_{j}"), ReviewerType = frm.Get($"ReviewerType{i}_{j}") };
                            // The list is created only when the first reviewer is found, so a step
                            // with no reviewers keeps whatever value a new step starts with.
                            if (step.ApprovalDefinitionReviewersData == null)
                            {
                                step.ApprovalDefinitionReviewersData = new List<ApprovalDefinitionReviewerData>();
                            }

                            step.ApprovalDefinitionReviewersData.Add(reviewer);
                        }
                    }

                    stepsList.Add(step);
                }
                else
                {
                    break;
                }

                i++;
            }

            // The list is assigned even when empty, so a form without Name1 leaves the definition
            // with no steps.
            data.ApprovalDefinitionStepsData = stepsList;
        }
    }
}
