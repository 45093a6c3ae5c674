/*
 * A named approval definition, identified by the Identification string that folder and page-type
 * rows refer to.
 */
using EPiServer.Data.Dynamic;
using System.Collections.Generic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]
    public class ApprovalDefinitionData
    {
        /// <summary>
        /// Steps start as an empty list, so a new definition can take steps without a null check.
        /// </summary>
        public ApprovalDefinitionData()
        {
            this.ApprovalDefinitionStepsData = new List<ApprovalDefinitionStepData>();
        }

        public string Identification { get; set; }

        public string Name { get; set; }

        public IList<ApprovalDefinitionStepData> ApprovalDefinitionStepsData { get; set; }
    }
}
