/*
 * Builds the admin screen's state from the stored settings record and applies edits back to
 * content. The constructor loads the first stored record, or a blank one, and keeps at least one
 * "None" definition. It then pairs each listed content type and each folder under the global block
 * folder with its stored definition Id, or the empty-Guid choice. SaveData compares the edited
 * rows with a fresh load of the stored record and calls the approval helpers only where an
 * assignment changed. Afterwards it saves the record under the Identity read in the constructor.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralmevan.Content.Approval.Plugin.Helpers;
using Ralmevan.Content.Approval.Plugin.Models.DDS;
using Ralmevan.Content.Approval.Plugin.Models.Entities;

namespace Ralmevan.Content.Approval.Plugin.Models.ViewModels
{
    public class ContentApprovalWorkFlowPluginViewModel
    {
        private static readonly ILogger Logger = LogManager.GetLogger();

        /// <summary>
        /// Record loaded at construction. Its lists are replaced by the edited properties before
        /// saving, and its Identity decides which stored record SaveData writes.
        /// </summary>
        private readonly ContentApprovalWorkFlowPluginDDS contentApprovalWorkFlowPluginDDS;

        public ContentApprovalWorkFlowPluginViewModel()
        {
            // Only the first stored record is read. With none stored, a new record with empty
            // lists and a null Identity is used.
            contentApprovalWorkFlowPluginDDS = DDSHelper.GetFirstData<ContentApprovalWorkFlowPluginDDS>() ?? new ContentApprovalWorkFlowPluginDDS();

            var items = contentApprovalWorkFlowPluginDDS.ApprovalDefinitions?.ToList();
            if (items == null)
            {
                items = new List<ApprovalDefinitionData>();
                items.Add(new ApprovalDefinitionData
                {
                    Name = "None",
                    Identification = Guid.Empty.ToString()
                });
            }

            this.ApprovalDefinitions = items;

            // A new record's list is empty rather than null, so this check is what adds the "None"
            // entry in that case. The entry's empty-Guid Identification is the value rows use for
            // no workflow.
            if (!this.ApprovalDefinitions.Any())
            {
                this.ApprovalDefinitions.Add(new ApprovalDefinitionData
                {
                    Name = "None",
                    Identification = Guid.Empty.ToString()
                });
            }

            // Both loaders read stored assignments from the record set above, so they must run
            // after it.
            this.ApprovalDefinitionsByPageType = this.LoadCurrentApprovalDefinitionsByPageTypes();
            this.ApprovalDefinitionsByFolder = this.LoadCurrentApprovalDefinitionsByFolders();
        }

        public List<ApprovalDefinitionData> ApprovalDefinitions { get; set; }

        public List<ApprovalDefinitionByFolderData> ApprovalDefinitionsByFolder { get; set; }

        public List<ApprovalDefinitionByPageTypeData> ApprovalDefinitionsByPageType { get; set; }

        /// <summary>
        /// Empty lists are stored as null. The record is saved through the single-argument Save,
        /// unlike SaveData, which passes the loaded Identity.
        /// </summary>
        public void CreateData()
        {
            contentApprovalWorkFlowPluginDDS.ApprovalDefinitions = ApprovalDefinitions.Count == 0 ? null : ApprovalDefinitions;
            contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByPageType = ApprovalDefinitionsByPageType.Count == 0 ? null : ApprovalDefinitionsByPageType;
            contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByFolder = ApprovalDefinitionsByFolder.Count == 0 ? null : ApprovalDefinitionsByFolder;
            DDSHelper.CreateData(contentApprovalWorkFlowPluginDDS);
        }

        public void SaveData()
        {
            // A separate load of the stored record, giving the values before this edit. Each
            // edited row is compared against it to find what changed.
            var currentData = DDSHelper.GetFirstData<ContentApprovalWorkFlowPluginDDS>() ?? new ContentApprovalWorkFlowPluginDDS();
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();

            // Edited lists are copied onto the loaded record, with an empty list stored as null.
            contentApprovalWorkFlowPluginDDS.ApprovalDefinitions = ApprovalDefinitions.Count == 0 ? null : ApprovalDefinitions;
            contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByPageType = ApprovalDefinitionsByPageType.Count == 0 ? null : ApprovalDefinitionsByPageType;
            contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByFolder = ApprovalDefinitionsByFolder.Count == 0 ? null : ApprovalDefinitionsByFolder;

            // Each folder row is handled on its own. An exception is logged and the remaining rows
            // still run.
            foreach (var approval in contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByFolder ?? new List<ApprovalDefinitionByFolderData>())
            {
                try
                {
                    // Rows whose definition Id does not parse as a Guid are skipped.
                    var validId = Guid.TryParse(approval.ApprovalDefinitionDataId, out _);
                    Logger.Debug($"Folder: {approval.FolderName}. DataId: {approval?.ApprovalDefinitionDataId ?? "NULL"}. Is Valid: {validId}");

                    if (!validId)
                    {
                        Logger.Debug("ValidId: false");
                        continue;
                    }

                    var isDifferent = true;
                    // Folder Ids and definition Ids are compared ignoring case, and a folder with
                    // no stored row counts as changed. For example, stored "ab" and edited "AB"
                    // counts as unchanged and is skipped.
                    var currentApproval = currentData.ApprovalDefinitionsByFolder?.FirstOrDefault(x => x.FolderId.Equals(approval.FolderId, StringComparison.InvariantCultureIgnoreCase));
                    if (currentApproval != null)
                    {
                        isDifferent = !currentApproval.ApprovalDefinitionDataId.Equals(approval.ApprovalDefinitionDataId, StringComparison.InvariantCultureIgnoreCase);
                    }

                    if (!isDifferent)
                    {
                        Logger.Debug("isDifferent: false");
                        continue;
                    }

                    // FolderId holds the folder's content Guid as text, as written by
                    // LoadCurrentApprovalDefinitionsByFolders.
                    var folder = repo.Get<ContentFolder>(new Guid(approval.FolderId));
                    // Choosing "None" only calls DeleteContentApproval for the folder and creates
                    // nothing.
                    if (approval.ApprovalDefinitionDataId == Guid.Empty.ToString())
                    {
                        Logger.Debug("ApprovalDefinitionDataId is empty");
                        ContentApprovalHelper.DeleteContentApproval(folder.ContentLink);
                        continue;
                    }

                    // The definition is found in the edited list, which is the one saved, by an
                    // exact Identification match. A row whose definition is not there is skipped
                    // before the folder is touched; otherwise the existing approval is deleted
                    // before the new one is created.
                    var definition = ApprovalDefinitions.FirstOrDefault(x => x.Identification == approval.ApprovalDefinitionDataId);
                    if (definition == null)
                    {
                        Logger.Debug("definition is NULL");
                        continue;
                    }

                    ContentApprovalHelper.DeleteContentApproval(folder.ContentLink);
                    ContentApprovalHelper.CreateContentApproval(folder.ContentLink, definition);
                }
                catch (Exception e)
                {
                    LogHelper.Error(e);
                }
            }

            // Mirrors the folder loop but acts on every page ContentHelper.FindPagesByType returns
            // for the row's content type name.
            foreach (var approval in contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByPageType ?? new List<ApprovalDefinitionByPageTypeData>())
            {
                Logger.Debug("approval: " + approval?.ContentType);
                try
                {
                    if (approval == null)
                    {
                        Logger.Debug("approval is null");
                        continue;
                    }

                    var validId = Guid.TryParse(approval.ApprovalDefinitionDataId, out _);
                    if (!validId)
                    {
                        Logger.Debug("validId is false");
                        continue;
                    }

                    var currentApproval = currentData.ApprovalDefinitionsByPageType
                        ?.FirstOrDefault(x => x.ContentType.Equals(approval.ContentType, StringComparison.InvariantCultureIgnoreCase));
                    // Changed means there is no stored row for the type, or its definition Id
                    // differs ignoring case. For example, stored "None" and edited definition D
                    // counts as changed, so D is applied to every page of that type.
                    var isDifferent = currentApproval == null
                        || !currentApproval.ApprovalDefinitionDataId.Equals(approval.ApprovalDefinitionDataId, StringComparison.InvariantCultureIgnoreCase);

                    if (!isDifferent)
                    {
                        Logger.Debug("isDifferent is false for " + approval.ContentType);
                        continue;
                    }

                    // "None" calls DeleteContentApproval on each page of the type and creates
                    // nothing.
                    if (approval.ApprovalDefinitionDataId == Guid.Empty.ToString())
                    {
                        Logger.Debug("ApprovalDefinitionDataId is empty");

                        foreach (PageData page in ContentHelper.FindPagesByType(approval.ContentType))
                        {
                            Logger.Debug("ContentLink: " + page.ContentLink);
                            ContentApprovalHelper.DeleteContentApproval(page.ContentLink);
                        }

                        continue;
                    }

                    var definition = ApprovalDefinitions.FirstOrDefault(x => x.Identification == approval.ApprovalDefinitionDataId);
                    // As in the folder loop, a row whose definition is not in the edited list is
                    // skipped before any page is touched.
                    if (definition == null)
                    {
                        Logger.Debug("definition is NULL");
                        continue;
                    }

                    // Each page has its approval deleted and then created from the chosen
                    // definition.
                    foreach (PageData page in ContentHelper.FindPagesByType(approval.ContentType))
                    {
                        Logger.Debug("ContentLink: " + page.ContentLink);
                        ContentApprovalHelper.DeleteContentApproval(page.ContentLink);
                        ContentApprovalHelper.CreateContentApproval(page.ContentLink, definition);
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Error(e);
                }
            }

            // Runs after all rows, including ones that logged an error, and writes under the
            // Identity loaded in the constructor.
            DDSHelper.SaveData(contentApprovalWorkFlowPluginDDS, contentApprovalWorkFlowPluginDDS.Id);
        }

        /// <summary>
        /// Depth-first and parent before children. For example, children A (containing A1) and B
        /// come out as A, A1, B.
        /// </summary>
        private void GetChildrenRecursive(ContentReference parent, List<ContentFolder> list)
        {
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            var children = repo.GetChildren<ContentFolder>(parent);

            foreach (var child in children)
            {
                list.Add(child);
                GetChildrenRecursive(child.ContentLink, list);
            }
        }

        /// <summary>
        /// Builds one row per folder below the global block folder, defaulting to "None".
        /// FolderLevel is the folder's ancestor count and ParentFolderId its parent's numeric ID.
        /// </summary>
        private List<ApprovalDefinitionByFolderData> LoadCurrentApprovalDefinitionsByFolders()
        {
            var returnList = new List<ApprovalDefinitionByFolderData>();
            var currentApprovalDefinitionsByFolder = this.contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByFolder;

            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            var folders = new List<ContentFolder>();

            this.GetChildrenRecursive(ContentReference.GlobalBlockFolder, folders);
            foreach (var folder in folders)
            {
                var foundApprovalDefinitionByFolderData = new ApprovalDefinitionByFolderData
                {
                    FolderId = folder.ContentGuid.ToString(),
                    FolderName = folder.Name,
                    ApprovalDefinitionDataId = Guid.Empty.ToString(),
                    ParentFolderId = folder.ParentLink.ID,
                    FolderLevel = repo.GetAncestors(folder.ContentLink).Count()
                };

                // The stored list can be null because empty lists are saved as null.
                if (currentApprovalDefinitionsByFolder is not null)
                {
                    foreach (var currentApprovalDefinitionByFolder in currentApprovalDefinitionsByFolder)
                    {
                        // Uses an exact string match, whereas SaveData compares folder Ids
                        // ignoring case.
                        if (currentApprovalDefinitionByFolder.FolderId != folder.ContentGuid.ToString()) continue;
                        foundApprovalDefinitionByFolderData.ApprovalDefinitionDataId = currentApprovalDefinitionByFolder.ApprovalDefinitionDataId;
                        break;
                    }
                }

                returnList.Add(foundApprovalDefinitionByFolderData);
            }

            return returnList;
        }

        /// <summary>
        /// Builds one row per listed content type, defaulting to "None", and copies its stored
        /// definition Id when a row with the same Name exists.
        /// </summary>
        private List<ApprovalDefinitionByPageTypeData> LoadCurrentApprovalDefinitionsByPageTypes()
        {
            var returnList = new List<ApprovalDefinitionByPageTypeData>();

            var currentApprovalDefinitionsByPageType = this.contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByPageType;

            var repo = ServiceLocator.Current.GetInstance<IContentTypeRepository>();

            Type baseType = typeof(PageData);
            // Keeps available types whose model is PageData or derives from it, plus available
            // types with no model type.
            var basePageTypes = repo
                                .List().Where(p =>
                                        ((p.ModelType != null
                                         && (p.ModelType.IsSubclassOf(baseType)
                                             || p.ModelType == baseType
                                             || (baseType.IsInterface && baseType.IsAssignableFrom(p.ModelType))))
                                        || p.ModelType == null) && p.IsAvailable).ToList();

            foreach (var contentType in basePageTypes)
            {
                var foundApprovalDefinitionByPageTypeData = new ApprovalDefinitionByPageTypeData
                {
                    ContentType = contentType.Name,
                    ContentTypeName = contentType.DisplayName,
                    ApprovalDefinitionDataId = Guid.Empty.ToString()
                };

                // The stored list can be null because empty lists are saved as null.
                if (currentApprovalDefinitionsByPageType is not null)
                {
                    foreach (var currentApprovalDefinitionByPageType in currentApprovalDefinitionsByPageType)
                    {
                        if (currentApprovalDefinitionByPageType.ContentType != contentType.Name) continue;
                        foundApprovalDefinitionByPageTypeData.ApprovalDefinitionDataId = currentApprovalDefinitionByPageType.ApprovalDefinitionDataId;
                        break;
                    }
                }

                returnList.Add(foundApprovalDefinitionByPageTypeData);
            }

            return returnList;
        }
    }
}
