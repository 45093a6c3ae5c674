/*
 * The settings record kept in the Dynamic Data Store, holding the definitions and their folder and
 * page-type assignments.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using System.Collections.Generic;
using Ralmevan.Content.Approval.Plugin.Models.Entities;

namespace Ralmevan.Content.Approval.Plugin.Models.DDS
{
    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]
    public class ContentApprovalWorkFlowPluginDDS
    {
        /// <summary>
        /// Stays null on a new record. SaveData passes it to choose which stored record is written.
        /// </summary>
        public Identity Id { get; set; }

        public IList<ApprovalDefinitionData> ApprovalDefinitions { get; set; }

        public IList<ApprovalDefinitionByPageTypeData> ApprovalDefinitionsByPageType { get; set; }

        public IList<ApprovalDefinitionByFolderData> ApprovalDefinitionsByFolder { get; set; }
        /// <summary>
        /// Lists start empty, but the view model stores empty lists as null, so a loaded record may
        /// have null lists.
        /// </summary>
        public ContentApprovalWorkFlowPluginDDS()
        {
            Id = null;
            this.ApprovalDefinitions = new List<ApprovalDefinitionData>();
            this.ApprovalDefinitionsByPageType = new List<ApprovalDefinitionByPageTypeData>();
            this.ApprovalDefinitionsByFolder = new List<ApprovalDefinitionByFolderData>();
        }
    }
}
