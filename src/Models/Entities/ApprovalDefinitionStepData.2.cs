using System.Collections.Generic;
using EPiServer.Data.Dynamic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
	[EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
	public class ApprovalDefinitionStepData
	{
		/// <summary>
		/// The reviewer list starts empty rather than null, so reviewers can be added straight
		/// away.
		/// </summary>
		public ApprovalDefinitionStepData()
		{
			ApprovalDefinitionReviewersData = new List<ApprovalDefinitionReviewerData>();
		}

		public string Name { get; set; }

		public IList<ApprovalDefinitionReviewerData> ApprovalDefinitionReviewersData { get; set; }
	}
}
