/*
 * Attaches approval definitions to newly created content by handling the creation event, which is
 * subscribed at startup and removed at shutdown. For each created item it reads the first stored
 * plugin settings record. It then looks for a mapping whose content type equals the page type name
 * for pages, or the original type's name otherwise, and creates an approval for the new item from
 * the definition that mapping references. For blocks it also walks the ancestors, and for each one
 * that is a content folder with a folder mapping it creates an approval on that folder.
 */
using EPiServer;
using EPiServer.Approvals;
using EPiServer.Core;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using System;
using System.Linq;
using Ralmevan.Content.Approval.Plugin.Helpers;
using Ralmevan.Content.Approval.Plugin.Models.DDS;
using Ralmevan.Content.Approval.Plugin.Models.Entities;

namespace Ralmevan.Content.Approval.Plugin.Initializations
{
    /// <summary>
    /// The dependency makes InitializationModule run first, so the service locator can supply the
    /// services resolved below.
    /// </summary>
    [InitializableModule]
    [ModuleDependency(typeof(InitializationModule))]
    public class ContentApprovalContentCreationConfig : IInitializableModule
    {
        public IContentRepository _repository;
        private IApprovalRepository _approvalRepository;
        private IContentEvents _contentEvents;
        private IApprovalEngine _approvalEngine;

        public void Initialize(InitializationEngine context)
        {
            // Each service is resolved only while its field is null, so a value assigned
            // beforehand is kept.
            if (_contentEvents == null)
            {
                _contentEvents = ServiceLocator.Current.GetInstance<IContentEvents>();
            }

            if (_repository == null)
            {
                _repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            }

            if (_approvalRepository == null)
            {
                _approvalRepository = ServiceLocator.Current.GetInstance<IApprovalRepository>();
            }

            if (_approvalEngine == null)
            {
                _approvalEngine = ServiceLocator.Current.GetInstance<IApprovalEngine>();
            }

            _contentEvents.CreatedContent += ContentEvents_CreatedContent;
        }

        public void Uninitialize(InitializationEngine context)
        {
            // Events are resolved again here in case Initialize never ran, so the unsubscribe
            // below does not hit a null field.
            if (_contentEvents == null)
            {
                _contentEvents = ServiceLocator.Current.GetInstance<IContentEvents>();
            }
            _contentEvents.CreatedContent -= ContentEvents_CreatedContent;
        }

        private void ContentEvents_CreatedContent(object sender, ContentEventArgs e)
        {
            if (sender == null || e?.Content == null) { return; }

            // When no record is stored, a new empty model is used; the ?. on each list below turns
            // a null list into no match.
            var ddsModel = DDSHelper.GetFirstData<ContentApprovalWorkFlowPluginDDS>() ?? new ContentApprovalWorkFlowPluginDDS();
            ApprovalDefinitionByPageTypeData approvalDefinitionByPageType;
            if (e.Content is PageData)
            {
                // SingleOrDefault throws if two mappings share the same content type name and
                // returns null when none matches.
                approvalDefinitionByPageType = ddsModel.ApprovalDefinitionsByPageType?.SingleOrDefault(x => x.ContentType == (e.Content as PageData).PageTypeName);
            }
            else
            {
                approvalDefinitionByPageType = ddsModel.ApprovalDefinitionsByPageType?.SingleOrDefault(x => x.ContentType == e.Content.GetOriginalType().Name);
            }

            // Mappings whose definition id equals the empty Guid's string form are skipped.
            if (approvalDefinitionByPageType != null && approvalDefinitionByPageType.ApprovalDefinitionDataId != Guid.Empty.ToString())
            {
                var approvalDefinition = ddsModel.ApprovalDefinitions?.SingleOrDefault(x => x.Identification == approvalDefinitionByPageType.ApprovalDefinitionDataId);
                if (approvalDefinition != null)
                {
                    ContentApprovalHelper.CreateContentApproval(e.ContentLink, approvalDefinition);
                }
            }

            var ancestors = _repository.GetAncestors(e.Content?.ContentLink);
            if (e.Content is BlockData && ancestors != null && ancestors.Any())
            {
                foreach (var ancestor in ancestors)
                {
                    // Each ancestor is loaded again as IContent so it can be tested for being a
                    // ContentFolder.
                    IContent contentFolder = _repository.Get<IContent>(ancestor.ContentLink);
                    if (contentFolder != null && contentFolder is ContentFolder)
                    {
                        // Folder mappings are matched on the folder's ContentGuid string, and
                        // duplicate mappings make SingleOrDefault throw.
                        var approvalDefinitionByFolder = ddsModel.ApprovalDefinitionsByFolder?.SingleOrDefault(x => x.FolderId == contentFolder.ContentGuid.ToString());
                        if (approvalDefinitionByFolder != null && approvalDefinitionByFolder.ApprovalDefinitionDataId != Guid.Empty.ToString())
                        {
                            ApprovalDefinitionData approvalDefinition = ddsModel.ApprovalDefinitions?.SingleOrDefault(x => x.Identification == approvalDefinitionByFolder.ApprovalDefinitionDataId);
                            if (approvalDefinition != null)
                            {
                                // The approval is created on the folder's link, not the block's.
                                // Because existing definitions are kept, only the first block
                                // created under a mapped folder leads to a save. For example, with
                                // ancestors A (mapped) and B (unmapped), only A gets a definition.
                                ContentApprovalHelper.CreateContentApproval(contentFolder.ContentLink, approvalDefinition);
                            }
                        }
                    }
                }
            }
        }
    }
}
