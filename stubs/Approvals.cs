/*
 * Stand-in of the CMS host's approval API: approval definitions with their steps and reviewers,
 * kept in memory per content item.
 */
using System.Globalization;
using EPiServer.Approvals.ContentApprovals;
using EPiServer.Core;

namespace EPiServer.Approvals
{
    public enum ApprovalDefinitionReviewerType
    {
        User,
        Role
    }

    public class ApprovalDefinitionReviewer
    {
        public ApprovalDefinitionReviewer(string name, IEnumerable<CultureInfo> languages, ApprovalDefinitionReviewerType type)
        {
            Name = name;
            Languages = languages.ToList();
            Type = type;
        }

        public string Name { get; }

        public IList<CultureInfo> Languages { get; }

        public ApprovalDefinitionReviewerType Type { get; }
    }

    public class ApprovalDefinitionStep
    {
        public string Name { get; set; }

        public IList<ApprovalDefinitionReviewer> Reviewers { get; set; } = new List<ApprovalDefinitionReviewer>();
    }

    public interface IApprovalDefinitionRepository
    {
        /// <summary>The definition saved for exactly that content, or null.</summary>
        Task<ContentApprovalDefinition> GetAsync(ContentReference contentLink);

        Task SaveAsync(ContentApprovalDefinition definition);

        Task DeleteAsync(int id);
    }

    /// <summary>Approval instances; the host runs none, it is only resolved at start-up.</summary>
    public interface IApprovalRepository
    {
    }

    /// <summary>The engine that moves approvals through their steps; only resolved at start-up.</summary>
    public interface IApprovalEngine
    {
    }

    public class InMemoryApprovalDefinitionRepository : IApprovalDefinitionRepository, IApprovalRepository, IApprovalEngine
    {
        private readonly Dictionary<int, ContentApprovalDefinition> definitions = new Dictionary<int, ContentApprovalDefinition>();
        private int lastId;

        public Task<ContentApprovalDefinition> GetAsync(ContentReference contentLink)
        {
            lock (definitions)
            {
                return Task.FromResult(definitions.Values.FirstOrDefault(d => Equals(d.ContentLink, contentLink)));
            }
        }

        /// <summary>A definition with no ID gets the next one; one with an ID replaces that definition.</summary>
        public Task SaveAsync(ContentApprovalDefinition definition)
        {
            lock (definitions)
            {
                if (definition.ID == 0)
                {
                    definition.ID = ++lastId;
                }

                definitions[definition.ID] = definition;
            }

            return Task.CompletedTask;
        }

        public Task DeleteAsync(int id)
        {
            lock (definitions)
            {
                definitions.Remove(id);
            }

            return Task.CompletedTask;
        }
    }
}

namespace EPiServer.Approvals.ContentApprovals
{
    public class ContentApprovalDefinition
    {
        public int ID { get; set; }

        public ContentReference ContentLink { get; set; }

        public List<ApprovalDefinitionStep> Steps { get; set; } = new List<ApprovalDefinitionStep>();

        public bool RequireCommentOnApprove { get; set; }

        public bool RequireCommentOnReject { get; set; }

        public bool IsEnabled { get; set; }
    }
}
