// Stand-in for the sign-in service, which is not rebuilt here: it always reports a signed-in user,
// so that [Authorize] pages open. Who that user is, the server answers at authentication/me.
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace Dallatix.Backoffice.SecuritySite.Client.SignIn;

public class SignedInAuthenticationStateProvider : AuthenticationStateProvider
{
    public override Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var identity = new ClaimsIdentity(authenticationType: "SignInStandIn");
        return Task.FromResult(new AuthenticationState(new ClaimsPrincipal(identity)));
    }
}
