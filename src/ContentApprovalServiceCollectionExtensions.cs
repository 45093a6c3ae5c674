/*
 * Registers the add-on with its host at start-up: the authorization policy that the controller
 * requires, and the add-on's assembly as an MVC application part, so its controller and its
 * compiled views are found.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Ralmevan.Content.Approval.Plugin;

public static class ContentApprovalServiceCollectionExtensions
{
    public static IServiceCollection AddContentApproval(this IServiceCollection services)
    {
        services.AddAuthorization(options => options.AddPolicy(Constants.AuthorizationPolicyName,
            policy => policy.RequireAuthenticatedUser().RequireRole("CmsAdmins", "WebAdmins")));
        services.AddControllersWithViews().AddApplicationPart(typeof(Constants).Assembly);
        return services;
    }
}
