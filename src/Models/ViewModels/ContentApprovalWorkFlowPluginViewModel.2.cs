/*
 * Loads the approval-workflow settings record from the dynamic data store and exposes, for
 * editing, the approval definitions plus one assignment row per block folder and per page content
 * type. The constructor reads the first stored record, or starts a new one. It then builds the
 * folder and page-type rows from the current folder tree and content types, presetting each to the
 * empty Guid unless a stored assignment matches. SaveData compares each edited row with the stored
 * record and applies only changed assignments to content approvals before saving. CreateData
 * writes the lists without touching any approvals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using Ralmevan.Content.Approval.Plugin.Helpers;
using Ralmevan.Content.Approval.Plugin.Models.DDS;
using Ralmevan.Content.Approval.Plugin.Models.Entities;
using EPiServer.Logging;

namespace Ralmevan.Content.Approval.Plugin.Models.ViewModels
{
	public class ContentApprovalWorkFlowPluginViewModel
	{
		/// <summary>
		/// The record read at construction. CreateData and SaveData copy the edited lists into it,
		/// so its Id decides which record SaveData overwrites.
		/// </summary>
		private readonly ContentApprovalWorkFlowPluginDDS contentApprovalWorkFlowPluginDDS;

		public ContentApprovalWorkFlowPluginViewModel()
		{
			contentApprovalWorkFlowPluginDDS = DDSHelper.GetFirstData<ContentApprovalWorkFlowPluginDDS>() ?? new ContentApprovalWorkFlowPluginDDS();

			ApprovalDefinitions = contentApprovalWorkFlowPluginDDS.ApprovalDefinitions?.ToList() ??
			                      new List<ApprovalDefinitionData>();

			// The "None" entry uses the empty Guid, the same value every folder and page-type row
			// defaults to. Selecting it therefore means no approval. It is saved with the list
			// like any other definition.
			if (!ApprovalDefinitions.Any())
			{
				ApprovalDefinitions.Add(new ApprovalDefinitionData
				{
					Name = "None",
					Identification = Guid.Empty.ToString()
				});
			}

			// Both loaders read the assignment lists from the record loaded above, so this must
			// run after that read.
			ApprovalDefinitionsByPageType = LoadCurrentApprovalDefinitionsByPageTypes();
			ApprovalDefinitionsByFolder = LoadCurrentApprovalDefinitionsByFolders();
		}

		public List<ApprovalDefinitionData> ApprovalDefinitions { get; set; }

		public List<ApprovalDefinitionByFolderData> ApprovalDefinitionsByFolder { get; set; }

		public List<ApprovalDefinitionByPageTypeData> ApprovalDefinitionsByPageType { get; set; }

		public void CreateData()
		{
			// Empty lists are stored as null. On load, the constructor's null check turns a null
			// list back into an empty one.
			contentApprovalWorkFlowPluginDDS.ApprovalDefinitions = ApprovalDefinitions.Count == 0 ? null : ApprovalDefinitions;
			contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByPageType = ApprovalDefinitionsByPageType.Count == 0
				? null
				: ApprovalDefinitionsByPageType;
			contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByFolder = ApprovalDefinitionsByFolder.Count == 0
				? null
				: ApprovalDefinitionsByFolder;

			DDSHelper.CreateData(contentApprovalWorkFlowPluginDDS);
		}

		private static readonly ILogger Logger = LogManager.GetLogger();

		public void SaveData()
		{
			// The stored record is read again here so each edited row can be compared with the
			// assignment saved before this edit. The field cannot serve, because it is overwritten
			// with the edited lists just below.
			var dds = DDSHelper.GetFirstData<ContentApprovalWorkFlowPluginDDS>() ?? new ContentApprovalWorkFlowPluginDDS();
			var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

			contentApprovalWorkFlowPluginDDS.ApprovalDefinitions = ApprovalDefinitions.Count == 0 ? null : ApprovalDefinitions;
			contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByPageType = ApprovalDefinitionsByPageType.Count == 0
				? null
				: ApprovalDefinitionsByPageType;
			contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByFolder = ApprovalDefinitionsByFolder.Count == 0
				? null
				: ApprovalDefinitionsByFolder;

			// Folders
			foreach (var approval in contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByFolder ?? new List<ApprovalDefinitionByFolderData>())
			{
				try
				{
					// A row whose definition id is not a Guid changes no approvals but is still
					// saved with the record at the end.
					var validId = Guid.TryParse(approval.ApprovalDefinitionDataId, out var approvalDefinitionDataId);
					Logger.Debug($"Folder: {approval.FolderName}. DataId: {approval?.ApprovalDefinitionDataId ?? "NULL"}. Is Valid: {validId}");

					if (!validId)
					{
						Logger.Debug("ValidId: false");
						continue;
					}

					// A folder with no stored row counts as changed. If folder X was stored with
					// definition A, an edited row with A is skipped, while a row with B replaces
					// the approval.
					var isDifferent = true;
					var previousData =
						dds.ApprovalDefinitionsByFolder?.FirstOrDefault(x => x.FolderId.Equals(approval.FolderId, StringComparison.InvariantCultureIgnoreCase));
					if (previousData != null)
					{
						isDifferent = !previousData.ApprovalDefinitionDataId.Equals(approval.ApprovalDefinitionDataId,
							StringComparison.InvariantCultureIgnoreCase);
					}

					if (isDifferent)
					{
						// The folder id is parsed with the Guid constructor, which throws on a
						// malformed id; the catch below logs it and moves to the next row.
						var folder = contentRepository.Get<ContentFolder>(new Guid(approval.FolderId));

						// "None" was chosen, so any existing approval on the folder is removed and
						// nothing new is created.
						if (approval.ApprovalDefinitionDataId == Guid.Empty.ToString())
						{
							Logger.Debug($"ApprovalDefinitionDataId is empty");
							ContentApprovalHelper.DeleteContentApproval(folder.ContentLink);
							continue;
						}

						// Definitions are looked up in the edited list, which is the one saved, so a
						// definition added in this same edit is found; a row whose definition is
						// missing leaves the folder as it is.
						var definition = ApprovalDefinitions.FirstOrDefault(x => x.Identification == approval.ApprovalDefinitionDataId);
						if (definition == null)
						{
							Logger.Debug("definition is NULL");
							continue;
						}

						// The old approval is deleted first so the folder ends up with only the
						// newly chosen definition.
						ContentApprovalHelper.DeleteContentApproval(folder.ContentLink);
						ContentApprovalHelper.CreateContentApproval(folder.ContentLink, definition);
					}
					else
					{
						Logger.Debug("isDifferent: false");
					}
				}
				catch (Exception ex)
				{
					// Errors are caught per row, so one failing folder does not stop the remaining
					// rows or the final save.
					LogHelper.Error(ex);
				}
			}

			// Page types
			foreach (var approval in contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByPageType ?? new List<ApprovalDefinitionByPageTypeData>())
			{
				Logger.Debug("approval: " + approval.ContentType);

				try
				{
					if (approval == null)
					{
						Logger.Debug("approval is null");
						continue;
					}

					var validId = Guid.TryParse(approval.ApprovalDefinitionDataId, out var approvalDefinitionDataId);

					if (!validId)
					{
						Logger.Debug("validId is false");
						continue;
					}

					var previousData = dds.ApprovalDefinitionsByPageType?.FirstOrDefault(x => x.ContentType.Equals(approval.ContentType,
						StringComparison.InvariantCultureIgnoreCase));
					// Same change rule as for folders: a type with no stored row, or with a
					// different definition id compared case-insensitively, is processed.
					var isDifferent = previousData == null || !previousData.ApprovalDefinitionDataId.Equals(approval.ApprovalDefinitionDataId,
						StringComparison.InvariantCultureIgnoreCase);

					if (!isDifferent)
					{
						Logger.Debug("isDifferent is false for " + approval.ContentType);
						continue;
					}

					if ((approval.ApprovalDefinitionDataId == Guid.Empty.ToString()))
					{
						Logger.Debug($"ApprovalDefinitionDataId is empty");

						// The choice applies to every page returned for the content type, not to
						// the type itself, so each page's approval is removed one by one.
						foreach (var page in ContentHelper.FindPagesByType(approval.ContentType))
						{
							Logger.Debug("ContentLink: " + page.ContentLink);
							ContentApprovalHelper.DeleteContentApproval(page.ContentLink);
						}

						continue;
					}

					var definition = ApprovalDefinitions.FirstOrDefault(x => x.Identification == approval.ApprovalDefinitionDataId);
					if (definition == null)
					{
						Logger.Debug("definition is NULL");
						continue;
					}

					// Each page of the type gets its old approval deleted and the chosen
					// definition created, as with folders.
					foreach (var page in ContentHelper.FindPagesByType(approval.ContentType))
					{
						Logger.Debug("ContentLink: " + page.ContentLink);
						ContentApprovalHelper.DeleteContentApproval(page.ContentLink);
						ContentApprovalHelper.CreateContentApproval(page.ContentLink, definition);
					}
				}
				catch (Exception ex)
				{
					LogHelper.Error(ex);
				}
			}

			// The record is saved even when some rows were skipped or failed, so the stored
			// assignments can differ from the approvals actually applied.
			DDSHelper.SaveData(contentApprovalWorkFlowPluginDDS, contentApprovalWorkFlowPluginDDS.Id);
		}


		/// <summary>
		/// Walks the folder tree depth-first, adding each folder before its descendants, so the
		/// list comes out in pre-order.
		/// </summary>
		private void GetChildrenRecursive(ContentReference parent, List<ContentFolder> list)
		{
			var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
			var children = contentRepository.GetChildren<ContentFolder>(parent);

			foreach (var child in children)
			{
				list.Add(child);

				//recur for this child
				GetChildrenRecursive(child.ContentLink, list);
			}
		}

		/// <summary>
		/// Builds one row per folder below the global block folder, not including that folder
		/// itself. FolderLevel is the number of ancestors, and ParentFolderId is the parent's
		/// numeric ID. Stored rows for folders no longer in the tree are not carried over.
		/// </summary>
		private List<ApprovalDefinitionByFolderData> LoadCurrentApprovalDefinitionsByFolders()
		{
			var definitionsByFolders = new List<ApprovalDefinitionByFolderData>();
			var list = contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByFolder;

			var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
			List<ContentFolder> allFolders = new List<ContentFolder>();

			GetChildrenRecursive(ContentReference.GlobalBlockFolder, allFolders);

			foreach (var folder in allFolders)
			{
				var approvalDefinitionByFolder = new ApprovalDefinitionByFolderData()
				{
					FolderId = folder.ContentGuid.ToString(),
					FolderName = folder.Name,
					ApprovalDefinitionDataId = Guid.Empty.ToString(),
					ParentFolderId = folder.ParentLink.ID,
					FolderLevel = contentRepository.GetAncestors(folder.ContentLink).Count()
				};

				if (list != null)
				{
					foreach (var item in list)
					{
						// Matches on the folder Guid string, and the first stored match wins.
						if (item.FolderId == folder.ContentGuid.ToString())
						{
							approvalDefinitionByFolder.ApprovalDefinitionDataId = item.ApprovalDefinitionDataId;
							break;
						}
					}
				}

				definitionsByFolders.Add(approvalDefinitionByFolder);
			}

			return definitionsByFolders;
		}

		private List<ApprovalDefinitionByPageTypeData> LoadCurrentApprovalDefinitionsByPageTypes()
		{
			var definitionsByPageTypes = new List<ApprovalDefinitionByPageTypeData>();
			var list = contentApprovalWorkFlowPluginDDS.ApprovalDefinitionsByPageType;

			var contentTypeRepository = ServiceLocator.Current.GetInstance<IContentTypeRepository>();
			// Keeps available content types whose model type is PageData or derives from it, plus
			// types with no model type at all.
			var contentTypes = contentTypeRepository.List().Where(t => t.ModelType != null && (t.ModelType.IsSubclassOf(typeof(PageData)) ||
				t.ModelType == typeof(PageData) || typeof(PageData).IsInterface &&
				typeof(PageData).IsAssignableFrom(t.ModelType)) || t.ModelType == null).Where(t => t.IsAvailable).ToList();

			foreach (var contentType in contentTypes)
			{
				var approvalDefinitionByContentType = new ApprovalDefinitionByPageTypeData()
				{
					ContentType = contentType.Name,
					ContentTypeName = contentType.DisplayName,
					ApprovalDefinitionDataId = Guid.Empty.ToString()
				};

				if (list != null)
				{
					foreach (var item in list)
					{
						// Matches by content type name; the first stored match wins. Stored rows
						// for types no longer listed are dropped.
						if (item.ContentType == contentType.Name)
						{
							approvalDefinitionByContentType.ApprovalDefinitionDataId = item.ApprovalDefinitionDataId;
							break;
						}
					}
				}

				definitionsByPageTypes.Add(approvalDefinitionByContentType);
			}

			return definitionsByPageTypes;
		}
	}
}
