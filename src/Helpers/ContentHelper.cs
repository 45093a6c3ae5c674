/*
 * Finds pages of one content type. It resolves the type name to its ID through the content type
 * repository, then runs a criteria query from the root page that matches PageTypeID equal to that
 * ID.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.ServiceLocation;

namespace Ralmevan.Content.Approval.Plugin.Helpers
{
    internal class ContentHelper
    {
        public static PageDataCollection FindPagesByType(string type)
        {
            var contentTypeRepository = ServiceLocator.Current.GetInstance<IContentTypeRepository>();
            var searchPageCriteria = new PropertyCriteriaCollection();
            var searchCriteria = new PropertyCriteria
            {
                Name = "PageTypeID",
                Type = PropertyDataType.PageType,
                Condition = CompareCondition.Equal,
                Value = contentTypeRepository.Load(type).ID.ToString()
            };
            searchPageCriteria.Add(searchCriteria);

            var pageTypeResult = ServiceLocator.Current.GetInstance<IPageCriteriaQueryService>()
                .FindPagesWithCriteria(ContentReference.RootPage, searchPageCriteria);

            return pageTypeResult;
        }
    }
}
