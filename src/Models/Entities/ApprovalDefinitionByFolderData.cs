/*
 * One folder's assignment row: FolderId holds the folder's content Guid as text, and
 * ApprovalDefinitionDataId holds the chosen definition's Identification, or the empty-Guid string.
 */
using EPiServer.Data.Dynamic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]
    public class ApprovalDefinitionByFolderData
    {
        public ApprovalDefinitionByFolderData() { }

        public string FolderId { get; set; }

        public string FolderName { get; set; }

        /// <summary>
        /// Numeric ID of the parent's content link.
        /// </summary>
        public int ParentFolderId { get; set; }

        public int FolderLevel { get; set; }

        public string ApprovalDefinitionDataId { get; set; }
    }
}
