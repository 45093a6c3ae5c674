/*
 * Holds the module name and the authorization policy name that the controller requires.
 */
namespace Ralmevan.Content.Approval.Plugin;

public static class Constants
{
    public const string ModuleName = "Ralmevan.Content.Approval.Plugin";
    public const string AuthorizationPolicyName = "ContentApproval";
}
