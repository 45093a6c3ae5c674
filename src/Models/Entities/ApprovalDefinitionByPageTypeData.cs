/*
 * One content type's assignment row: ContentType is the type's Name used for matching, and
 * ContentTypeName is its display name.
 */
using EPiServer.Data.Dynamic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]
    public class ApprovalDefinitionByPageTypeData
    {
        public ApprovalDefinitionByPageTypeData() { }

        public string ContentType { get; set; }
        public string ContentTypeName { get; set; }
        public string ApprovalDefinitionDataId { get; set; }
    }
}
