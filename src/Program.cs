/*
 * Starts the WebAssembly client. It mounts App into the #app element and serves a named HttpClient
 * aimed at the host's base address. It also registers an authentication state provider whose state
 * cascades to components.
 */
using Dallatix.Backoffice.SecuritySite.Client;
using Dallatix.Backoffice.SecuritySite.Client.Constants;
using Dallatix.Backoffice.SecuritySite.Client.SignIn;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

builder.Services.AddHttpClient(ServerConstants.CLIENT_NAME, client => client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress));
// Any component that injects HttpClient gets this named client.
builder.Services.AddScoped(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient(ServerConstants.CLIENT_NAME));

builder.Services.AddAuthorizationCore();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddScoped<AuthenticationStateProvider, SignedInAuthenticationStateProvider>();

await builder.Build().RunAsync();
