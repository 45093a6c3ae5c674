/*
 * Registers a single admin menu entry, "Flexible Content Approval", that opens
 * /ContentApproval/Index. It is shown only to users who satisfy the episerver:cmsadmin policy.
 */
using EPiServer.Shell.Navigation;

namespace Ralmevan.Content.Approval.Plugin.Business.Admin;

[MenuProvider]
public class ContentApprovalPluginMenuProvider : IMenuProvider
{
    public IEnumerable<MenuItem> GetMenuItems()
    {
        var urlMenuItem = new UrlMenuItem("Flexible Content Approval", "/global/cms/admin/contentapproval",
            "/ContentApproval/Index")
        {
            IsAvailable = context => { return true; }, SortIndex = 1000,
            AuthorizationPolicy = "episerver:cmsadmin"
        };
        return new List<MenuItem>(3) { urlMenuItem };
    }
}
