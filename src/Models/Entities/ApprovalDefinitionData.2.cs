using System.Collections.Generic;
using EPiServer.Data.Dynamic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
	/// <summary>
	/// A named workflow whose Identification is a GUID string used to look it up.
	/// </summary>
	[EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
	public class ApprovalDefinitionData
	{
		public ApprovalDefinitionData()
		{
			// Starts empty so steps can be added without a null check.
			ApprovalDefinitionStepsData = new List<ApprovalDefinitionStepData>();
		}

		public string Identification { get; set; }

		public string Name { get; set; }

		public IList<ApprovalDefinitionStepData> ApprovalDefinitionStepsData { get; set; }
	}
}
