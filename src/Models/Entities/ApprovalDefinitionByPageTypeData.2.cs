using EPiServer.Data.Dynamic;

namespace Ralmevan.Content.Approval.Plugin.Models.Entities
{
    /// <summary>
    /// One page type's assignment, keyed by the content type name.
    /// </summary>
    [EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
    public class ApprovalDefinitionByPageTypeData
    {
        public string ContentType { get; set; }

		public string ContentTypeName { get; set; }

        public string ApprovalDefinitionDataId { get; set; }
    }
}
