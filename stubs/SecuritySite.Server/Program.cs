// Replaces the security site's server: hosts the client, answers authentication/me from its
// settings, and puts each request mail into an outbox folder, the stand-in for the mail server.
using System.Text.Json;
using Dallatix.Backoffice.SecuritySite.Shared;

var builder = WebApplication.CreateBuilder(args);
// Serves the client's files from the build output whatever the environment.
builder.WebHost.UseStaticWebAssets();
var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();

app.MapGet("authentication/me", (IConfiguration configuration) => new Me
{
    Name = configuration["SignedInUser:Name"] ?? string.Empty,
    EmailAddress = configuration["SignedInUser:EmailAddress"] ?? string.Empty
});

app.MapPost("SensitiveMaterialsAccess/SendRequestMail", async (HttpRequest request, IConfiguration configuration) =>
{
    using var reader = new StreamReader(request.Body);
    var body = await reader.ReadToEndAsync();
    var parameters = JsonSerializer.Deserialize<SensitiveMaterialsAccessRequestFormParameters>(body);
    if (parameters?.IsValid() != true)
    {
        return Results.Text("The request is incomplete or its dates are out of order.", statusCode: 400);
    }

    try
    {
        var outbox = Path.Combine(app.Environment.ContentRootPath, configuration["Outbox"] ?? "outbox");
        Directory.CreateDirectory(outbox);
        await File.WriteAllTextAsync(Path.Combine(outbox, $"{DateTime.UtcNow:yyyyMMdd-HHmmssfff}-{Guid.NewGuid():N}.json"), body);
        return Results.Ok();
    }
    catch (Exception exception)
    {
        return Results.Text(exception.Message, statusCode: 500);
    }
});

app.MapFallbackToFile("index.html");

app.Run();
