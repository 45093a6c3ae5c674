using EPiServer.Shell;

namespace Ralmevan.Content.Approval.Plugin.Data
{
    /// <summary>
    /// Paths to the plugin's files under the protected root path.
    /// </summary>
    public class ContentApprovalConstants
    {
		/// <summary>
		/// Possible value for ApprovalDefinitionReviewerData.ReviewerType.
		/// </summary>
		public const string Role = "ROLE";

		public static string BaseFolderPath = $"{Paths.ProtectedRootPath}Ralmevan.Content.Approval.Plugin/";

		public static string ViewsPath = $"{BaseFolderPath}Views/Plugins/ContentApprovalWorkFlowPlugin/";

		public static string StylesPath = $"{BaseFolderPath}Styles/";

		public static string ScriptsPath = $"{BaseFolderPath}Scripts/";
	}
}
