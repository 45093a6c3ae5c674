using System.Collections.Generic;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using Ralmevan.Content.Approval.Plugin.Models.Entities;

namespace Ralmevan.Content.Approval.Plugin.Models.DDS
{
	/// <summary>
	/// The single settings record for the plugin; only the first stored record is ever read.
	/// </summary>
	[EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
	public class ContentApprovalWorkFlowPluginDDS
	{
		public Identity Id { get; set; }

		public IList<ApprovalDefinitionData> ApprovalDefinitions { get; set; }

		public IList<ApprovalDefinitionByPageTypeData> ApprovalDefinitionsByPageType { get; set; }

		public IList<ApprovalDefinitionByFolderData> ApprovalDefinitionsByFolder { get; set; }

		public ContentApprovalWorkFlowPluginDDS()
		{
			// A null Id marks a record that has not been stored yet.
			Id = null;
			ApprovalDefinitions = new List<ApprovalDefinitionData>();
			ApprovalDefinitionsByPageType = new List<ApprovalDefinitionByPageTypeData>();
			ApprovalDefinitionsByFolder = new List<ApprovalDefinitionByFolderData>();
		}
	}
}
