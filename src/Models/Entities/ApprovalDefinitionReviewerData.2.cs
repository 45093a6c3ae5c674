using EPiServer.Data.Dynamic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
	/// <summary>
	/// A single reviewer in a step, either a user or a role, depending on ReviewerType.
	/// </summary>
	[EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
	public class ApprovalDefinitionReviewerData
	{
		public string UserOrRolName { get; set; }

		public string ReviewerType { get; set; }
	}
}
