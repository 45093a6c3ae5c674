/*
 * Shared names and paths for the add-on's views and assets. The styles and scripts paths are built
 * under the Shell protected root path.
 */
using EPiServer.Shell;

namespace Ralmevan.Content.Approval.Plugin.Data
{
    public class ContentApprovalConstants
    {
        /// <summary>
        /// Possible value for ApprovalDefinitionReviewerData.ReviewerType.
        /// </summary>
        public const string Role = "ROLE";
        public static string BaseFolderPath = $"{Paths.ProtectedRootPath}{Constants.ModuleName}/";

        public static string ViewsPath = "Ralmevan.Content.Approval.Plugin.Views/Views/ContentApproval/";
        public static string StylesPath = $"{BaseFolderPath}Styles/";
        public static string ScriptsPath = $"{BaseFolderPath}Scripts/";
    }
}
