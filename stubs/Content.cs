/*
 * Stand-in of the CMS host's content API: references, pages, blocks and folders kept in one
 * in-memory content tree, content types, page queries and the content creation event.
 */
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Filters;

namespace EPiServer.Core
{
    public class ContentReference
    {
        public ContentReference(int id)
        {
            ID = id;
        }

        public int ID { get; }

        public static ContentReference RootPage { get; set; } = new ContentReference(1);

        public static ContentReference GlobalBlockFolder { get; set; } = new ContentReference(2);

        /// <summary>
        /// Equality here compares only ID, unlike the CMS's ContentReference, which also compares
        /// WorkID and ProviderName.
        /// </summary>
        public override bool Equals(object obj) => obj is ContentReference other && other.ID == ID;

        public override int GetHashCode() => ID;

        public override string ToString() => ID.ToString();
    }

    public interface IContent
    {
        ContentReference ContentLink { get; set; }

        Guid ContentGuid { get; set; }

        string Name { get; set; }

        ContentReference ParentLink { get; set; }

        int ContentTypeID { get; set; }
    }

    public abstract class ContentBase : IContent
    {
        public ContentReference ContentLink { get; set; }

        public Guid ContentGuid { get; set; }

        public string Name { get; set; }

        public ContentReference ParentLink { get; set; }

        public int ContentTypeID { get; set; }
    }

    public class PageData : ContentBase
    {
        public string PageTypeName { get; set; }

        public int PageTypeID => ContentTypeID;
    }

    public class BlockData : ContentBase
    {
    }

    public class ContentFolder : ContentBase
    {
    }

    public class PageDataCollection : List<PageData>
    {
    }

    public enum PropertyDataType
    {
        Number,
        String,
        PageType
    }

    public class ContentEventArgs : EventArgs
    {
        public ContentEventArgs(ContentReference contentLink, IContent content)
        {
            ContentLink = contentLink;
            Content = content;
        }

        public ContentReference ContentLink { get; }

        public IContent Content { get; }
    }

    public static class TypeExtensions
    {
        /// <summary>The host creates no proxy types, so the original type is the object's own.</summary>
        public static Type GetOriginalType(this object value) => value.GetType();
    }
}

namespace EPiServer.DataAccess
{
    public enum SaveAction
    {
        Save,
        Publish
    }
}

namespace EPiServer.Filters
{
    public enum CompareCondition
    {
        Equal,
        NotEqual
    }

    public class PropertyCriteria
    {
        public string Name { get; set; }

        public PropertyDataType Type { get; set; }

        public CompareCondition Condition { get; set; }

        public string Value { get; set; }

        /// <summary>Compares the named property of the page, as text, with Value.</summary>
        public bool IsMatch(PageData page)
        {
            // Criteria are read from CLR properties by reflection and an unknown name throws,
            // unlike the CMS, which matches against the page's content properties.
            var property = page.GetType().GetProperty(Name) ?? throw new ArgumentException($"Unknown property {Name}");
            var equal = string.Equals(property.GetValue(page)?.ToString(), Value, StringComparison.Ordinal);
            return Condition == CompareCondition.Equal ? equal : !equal;
        }
    }

    public class PropertyCriteriaCollection : List<PropertyCriteria>
    {
    }
}

namespace EPiServer.DataAbstraction
{
    public class ContentType
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public Type ModelType { get; set; }

        public bool IsAvailable { get; set; }
    }

    public interface IContentTypeRepository
    {
        IEnumerable<ContentType> List();

        ContentType Load(string name);
    }

    public class InMemoryContentTypeRepository : IContentTypeRepository
    {
        private readonly List<ContentType> contentTypes;

        public InMemoryContentTypeRepository(IEnumerable<ContentType> contentTypes)
        {
            this.contentTypes = contentTypes.ToList();
        }

        public IEnumerable<ContentType> List() => contentTypes.ToList();

        /// <summary>The type with that name, or null.</summary>
        public ContentType Load(string name) => contentTypes.FirstOrDefault(t => t.Name == name);
    }
}

namespace EPiServer
{
    public interface IContentRepository
    {
        T Get<T>(ContentReference contentLink) where T : IContent;

        T Get<T>(Guid contentGuid) where T : IContent;

        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContent;

        IEnumerable<IContent> GetAncestors(ContentReference contentLink);

        ContentReference Save(IContent content, SaveAction action);
    }

    public interface IContentEvents
    {
        event EventHandler<ContentEventArgs> CreatedContent;
    }

    public interface IPageCriteriaQueryService
    {
        PageDataCollection FindPagesWithCriteria(ContentReference pageLink, PropertyCriteriaCollection criterias);
    }

    /// <summary>
    /// The content tree, kept in memory. Saving content that has no ContentLink yet creates it
    /// under its ParentLink and raises CreatedContent.
    /// </summary>
    public class InMemoryContentRepository : IContentRepository, IContentEvents, IPageCriteriaQueryService
    {
        private readonly Dictionary<int, IContent> contents = new Dictionary<int, IContent>();

        public event EventHandler<ContentEventArgs> CreatedContent;

        public T Get<T>(ContentReference contentLink) where T : IContent
        {
            lock (contents)
            {
                if (contentLink == null || !contents.TryGetValue(contentLink.ID, out var content))
                {
                    // A missing item throws KeyNotFoundException here, whereas the CMS throws
                    // ContentNotFoundException.
                    throw new KeyNotFoundException($"Content {contentLink} was not found");
                }

                return (T)content;
            }
        }

        public T Get<T>(Guid contentGuid) where T : IContent
        {
            lock (contents)
            {
                var content = contents.Values.FirstOrDefault(c => c.ContentGuid == contentGuid)
                    ?? throw new KeyNotFoundException($"Content {contentGuid} was not found");
                return (T)content;
            }
        }

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContent
        {
            lock (contents)
            {
                return contents.Values.Where(c => Equals(c.ParentLink, contentLink)).OfType<T>().ToList();
            }
        }

        /// <summary>From the parent up to the root of the tree.</summary>
        public IEnumerable<IContent> GetAncestors(ContentReference contentLink)
        {
            var ancestors = new List<IContent>();
            var parentLink = Get<IContent>(contentLink).ParentLink;
            while (parentLink != null)
            {
                var parent = Get<IContent>(parentLink);
                ancestors.Add(parent);
                parentLink = parent.ParentLink;
            }

            return ancestors;
        }

        public ContentReference Save(IContent content, SaveAction action)
        {
            var created = content.ContentLink == null;
            lock (contents)
            {
                if (created)
                {
                    if (content.ParentLink != null && !contents.ContainsKey(content.ParentLink.ID))
                    {
                        throw new KeyNotFoundException($"Parent {content.ParentLink} was not found");
                    }

                    // New IDs are the highest existing ID plus one, so with seeds 1 to 5 the next
                    // item gets 6; in the CMS the database assigns IDs.
                    content.ContentLink = new ContentReference(contents.Count == 0 ? 1 : contents.Keys.Max() + 1);
                }

                if (content.ContentGuid == Guid.Empty)
                {
                    content.ContentGuid = Guid.NewGuid();
                }

                contents[content.ContentLink.ID] = content;
            }

            if (created)
            {
                CreatedContent?.Invoke(this, new ContentEventArgs(content.ContentLink, content));
            }

            return content.ContentLink;
        }

        /// <summary>The pages below pageLink that meet every criterion.</summary>
        public PageDataCollection FindPagesWithCriteria(ContentReference pageLink, PropertyCriteriaCollection criterias)
        {
            var pages = new PageDataCollection();
            foreach (var page in GetChildren<IContent>(pageLink))
            {
                // No access-rights or publish-status filtering is applied here, unlike the CMS's
                // FindPagesWithCriteria, which filters by the current user's read access.
                if (page is PageData pageData && criterias.All(c => c.IsMatch(pageData)))
                {
                    pages.Add(pageData);
                }

                pages.AddRange(FindPagesWithCriteria(page.ContentLink, criterias));
            }

            return pages;
        }
    }
}
