/*
 * Stand-in of the CMS sign-in: every request is signed in as the user and roles in the host's
 * settings (SignIn:UserName, SignIn:Roles), which the X-User and X-Roles headers may override.
 * An empty user name leaves the request anonymous.
 */
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace Ralmevan.Content.Approval.Example;

public class StandInSignIn : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string SchemeName = "StandIn";

    private readonly IConfiguration configuration;

    public StandInSignIn(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
        : base(options, logger, encoder)
    {
        this.configuration = configuration;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var userName = Request.Headers.TryGetValue("X-User", out var user) ? user.ToString() : configuration["SignIn:UserName"];
        var roles = Request.Headers.TryGetValue("X-Roles", out var role) ? role.ToString() : configuration["SignIn:Roles"];
        if (string.IsNullOrEmpty(userName))
        {
            return Task.FromResult(AuthenticateResult.NoResult());
        }

        var claims = new List<Claim> { new Claim(ClaimTypes.Name, userName) };
        claims.AddRange((roles ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(r => new Claim(ClaimTypes.Role, r)));
        var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
    }
}
