/*
 * One reviewer entry within an approval step, stored as a name in UserOrRolName plus a
 * ReviewerType string.
 */
using EPiServer.Data.Dynamic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]
    public class ApprovalDefinitionReviewerData
    {
        public ApprovalDefinitionReviewerData() { }

        public string UserOrRolName { get; set; }

        public string ReviewerType { get; set; }
    }
}
