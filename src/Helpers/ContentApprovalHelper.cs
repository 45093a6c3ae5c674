/*
 * Builds and removes content approval definitions for a content item through the approval
 * definition repository. CreateContentApproval first looks up any definition already stored for
 * the link and returns without change if one exists. Otherwise it turns the stored definition data
 * into steps with GenerateApprovalDefinitionSteps and saves an enabled definition that requires a
 * comment on both approve and reject. DeleteContentApproval removes an existing definition by its
 * ID. Every repository call blocks on its task with Result or Wait, so a faulted task surfaces
 * here as an AggregateException.
 */
using EPiServer.Approvals;
using EPiServer.Approvals.ContentApprovals;
using EPiServer.Core;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using System.Collections.Generic;
using System.Globalization;
using Ralmevan.Content.Approval.Plugin.Data;
using Ralmevan.Content.Approval.Plugin.Models.DDS;
using Ralmevan.Content.Approval.Plugin.Models.Entities;

namespace Ralmevan.Content.Approval.Plugin.Helpers
{
    internal class ContentApprovalHelper
    {
        private static readonly ILogger Logger = LogManager.GetLogger();

        public static void CreateContentApproval(ContentReference contentLink, ApprovalDefinitionData approvalDefinition)
        {
            Logger.Debug($"Begin CreateContentApproval({contentLink})");

            var approvalDefinitionRepository = ServiceLocator.Current.GetInstance<IApprovalDefinitionRepository>();
            var existingApprovalDefinition = approvalDefinitionRepository.GetAsync(contentLink).Result;

            // An existing definition is left untouched, so calling this twice for the same link
            // saves only once.
            if (existingApprovalDefinition != null)
            {
                Logger.Debug($"ContentApprovalDefinition is not null for {contentLink}. Definition value: {existingApprovalDefinition.ContentLink}");
                return;
            }

            var approvalDefinitionSteps = GenerateApprovalDefinitionSteps(contentLink, approvalDefinition);

            var contentApprovalDefinition = new ContentApprovalDefinition
            {
                ContentLink = contentLink,
                Steps = approvalDefinitionSteps,
                RequireCommentOnApprove = true,
                RequireCommentOnReject = true,
                IsEnabled = true
            };
            // Wait blocks until the save finishes, so the definition is stored when this method
            // returns.
            approvalDefinitionRepository.SaveAsync(contentApprovalDefinition).Wait();
            Logger.Debug($"End CreateContentApproval({contentLink})");
        }

        public static void DeleteContentApproval(ContentReference contentLink)
        {
            Logger.Debug($"Begin DeleteContentApproval({contentLink})");
            var approvalDefinitionRepository = ServiceLocator.Current.GetInstance<IApprovalDefinitionRepository>();
            var existingApprovalDefinition = approvalDefinitionRepository.GetAsync(contentLink).Result;

            if (existingApprovalDefinition != null)
            {
                // Deletion goes by the stored definition's ID rather than by the content link;
                // when no definition exists nothing is deleted.
                approvalDefinitionRepository.DeleteAsync(existingApprovalDefinition.ID).Wait();
            }
            Logger.Debug($"End DeleteContentApproval({contentLink})");
        }

        /// <summary>
        /// Steps keep the order of ApprovalDefinitionStepsData, and reviewers keep the order they
        /// have inside each step. A null step list or reviewer list makes the foreach throw a
        /// NullReferenceException.
        /// </summary>
        public static List<ApprovalDefinitionStep> GenerateApprovalDefinitionSteps(ContentReference contentLink, ApprovalDefinitionData approvalDefinition)
        {
            Logger.Debug($"Begin GenerateApprovalDefinitionSteps({contentLink})");
            // One array holding only the invariant culture is shared by every reviewer built
            // below.
            var languages = new CultureInfo[]
            {
                CultureInfo.InvariantCulture
            };
            var approvalDefinitionSteps = new List<ApprovalDefinitionStep>();
            foreach (var step in approvalDefinition.ApprovalDefinitionStepsData)
            {
                var approvalDefinitionStep = new ApprovalDefinitionStep()
                {
                    Name = step.Name,
                    Reviewers = new List<ApprovalDefinitionReviewer>()
                };

                foreach (var reviewer in step.ApprovalDefinitionReviewersData)
                {
                    // ReviewerType becomes Role only when it equals ContentApprovalConstants.Role
                    // and User for any other value. For example, reviewers typed Role and
                    // something else map to Role and User.
                    var approvalDefinitionReviewer = new ApprovalDefinitionReviewer(
                        reviewer.UserOrRolName,
                        languages,
                        reviewer.ReviewerType == ContentApprovalConstants.Role ? ApprovalDefinitionReviewerType.Role : ApprovalDefinitionReviewerType.User);

                    approvalDefinitionStep.Reviewers.Add(approvalDefinitionReviewer);
                }

                approvalDefinitionSteps.Add(approvalDefinitionStep);
            }
            Logger.Debug($"End GenerateApprovalDefinitionSteps({contentLink})");
            return approvalDefinitionSteps;
        }
    }
}
