/*
 * One named step of an approval definition, holding its reviewer entries.
 */
using EPiServer.Data.Dynamic;
using System.Collections.Generic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]
    public class ApprovalDefinitionStepData
    {
        /// <summary>
        /// Reviewers start as an empty list, so a freshly built step can take reviewers without a
        /// null check.
        /// </summary>
        public ApprovalDefinitionStepData()
        {
            this.ApprovalDefinitionReviewersData = new List<ApprovalDefinitionReviewerData>();
        }

        public string Name { get; set; }

        public IList<ApprovalDefinitionReviewerData> ApprovalDefinitionReviewersData { get; set; }
    }
}
