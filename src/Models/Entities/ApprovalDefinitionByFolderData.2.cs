using EPiServer.Data.Dynamic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
	/// <summary>
	/// One folder's assignment; FolderId is the folder's content GUID as text.
	/// </summary>
	[EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
	public class ApprovalDefinitionByFolderData
	{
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
