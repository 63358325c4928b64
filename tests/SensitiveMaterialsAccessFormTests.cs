/*
 * Drives the access request page in bUnit with the always-signed-in provider and an HttpClient
 * whose handler plays the server. Each test waits for loading to finish, fills fields by name or
 * id, and clicks submit. It then checks the snackbar text, what the handler recorded as posted,
 * and whether the loader, the locked fields and the button remain.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using Bunit;
using Dallatix.Backoffice.SecuritySite.Client.Pages;
using Dallatix.Backoffice.SecuritySite.Client.SignIn;
using Dallatix.Backoffice.SecuritySite.Shared;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Dallatix.Backoffice.SecuritySite.Client.Tests;

/// <summary>
/// The page through its own components, shared model and HTTP helpers; only the server is played.
/// </summary>
public class SensitiveMaterialsAccessFormTests : BunitContext
{
    /// <summary>
    /// Shared by the HttpClient and the assertions, so a test can set the send answer beforehand
    /// and read the posted bodies afterwards.
    /// </summary>
    private readonly ServerHandler server = new();

    public SensitiveMaterialsAccessFormTests()
    {
        Services.AddSingleton<AuthenticationStateProvider, SignedInAuthenticationStateProvider>();
        // The base address lets the page's relative paths resolve to the absolute paths the
        // handler switches on.
        Services.AddSingleton(new HttpClient(server) { BaseAddress = new Uri("http://localhost/") });
    }

    [Fact]
    public void LoadShowsTheSignedInUserAndHidesTheLoader()
    {
        var cut = RenderLoaded();

        // Name and email come from the authentication/me answer that the handler gives.
        Assert.Equal("Jane Doe", cut.Find("input[name=full-name]").GetAttribute("value"));
        Assert.Equal("jane@example.com", cut.Find("input[name=email]").GetAttribute("value"));
    }

    /// <summary>
    /// Materials and purpose stay blank in every case. The expected message shows which mistake is
    /// reported: a missing delivery form first, then a missing file once Yes is picked, otherwise
    /// the general message.
    /// </summary>
    [Theory]
    [InlineData(false, false, "Please select at least one form in which the materials should be provided")]
    [InlineData(true, true, "Please upload at least one file")]
    [InlineData(true, false, "Please fill in every field")]
    public void SubmitWithMistakesPostsNothingAndNamesTheMostSpecificOne(bool chooseForm, bool consent, string message)
    {
        var cut = RenderLoaded();
        if (chooseForm)
            cut.Find("#download-dataset").Change(true);
        if (consent)
            cut.Find("#consent-radio-true").Change("true");

        cut.Find("button.submit-button").Click();

        // The handler yields before answering, so results arrive after the click returns and must
        // be awaited by retrying.
        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find("#snackbar").TextContent.Trim()));
        Assert.Empty(server.Posted);
        Assert.Empty(cut.FindAll(".fullscreen-loader"));
    }

    [Fact]
    public void ValidRequestIsPostedWithItsFileAndLocksTheForm()
    {
        var cut = RenderLoaded();
        FillValid(cut, consent: true);
        // Three bytes uploaded as the only consent file. They must come back byte for byte in the
        // posted JSON.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[] { 1, 2, 3 }, "consent.pdf"));

        cut.Find("button.submit-button").Click();

        cut.WaitForAssertion(() => Assert.Equal("Request sent successfully! :)", cut.Find("#snackbar").TextContent.Trim()));
        // Default options match property names case-sensitively, so this only passes if the page
        // posts PascalCase names.
        var posted = JsonSerializer.Deserialize<SensitiveMaterialsAccessRequestFormParameters>(Assert.Single(server.Posted))!;
        Assert.Equal(("Jane Doe", "Customer database", true, "Audit"),
            (posted.FullName, posted.RequestedMaterials, posted.DownloadDatasetRequested, posted.StatedPurpose));
        var file = Assert.Single(posted.ProofOfConsentFiles);
        Assert.Equal("consent.pdf", file.Name);
        Assert.Equal(new byte[] { 1, 2, 3 }, file.Content);
        // A success locks the form: fields are disabled and the submit button is removed.
        Assert.True(cut.Find("textarea[name=requested-materials]").HasAttribute("disabled"));
        Assert.Empty(cut.FindAll("button.submit-button"));
    }

    [Fact]
    public void FileOver500KBIsNotSentAndTheFormStaysOpen()
    {
        var cut = RenderLoaded();
        FillValid(cut, consent: true);
        // 512001 bytes is one byte over 500 × 1024 = 512000.
        cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[512001], "consent.pdf"));

        cut.Find("button.submit-button").Click();

        cut.WaitForAssertion(() => Assert.StartsWith("Something went wrong: ", cut.Find("#snackbar").TextContent.Trim()));
        // Nothing was posted, so the size failure arises before any request is sent.
        Assert.Empty(server.Posted);
        Assert.Empty(cut.FindAll(".fullscreen-loader"));
    }

    [Fact]
    public void RefusalShowsTheServersMessageCutTo80Characters()
    {
        // A 200-character refusal of 80 x's then 120 y's. Any y in the snackbar would mean more
        // than 80 characters were shown.
        server.SendStatus = HttpStatusCode.InternalServerError;
        server.SendAnswer = new string('x', 80) + new string('y', 120);
        var cut = RenderLoaded();
        FillValid(cut, consent: false);
        // With consent set to No, reasoning takes the place of files, so the request is valid and
        // is posted.
        cut.Find("textarea[name=consent-not-required-reasoning]").Change("Anonymised data");

        cut.Find("button.submit-button").Click();

        cut.WaitForAssertion(() => Assert.Equal("Something went wrong: " + new string('x', 80), cut.Find("#snackbar").TextContent.Trim()));
        // After a refusal the button stays, so the request can be sent again.
        Assert.NotEmpty(cut.FindAll("button.submit-button"));
    }

    [Fact]
    public void ClickOnTheSnackbarHidesIt()
    {
        var cut = RenderLoaded();
        // Submitting the empty form is only a way to make the snackbar appear.
        cut.Find("button.submit-button").Click();
        cut.WaitForAssertion(() => Assert.Contains("show", cut.Find("#snackbar").ClassList));

        cut.Find("#snackbar").Click();

        // This is checked without waiting, so the hide must happen during the click itself.
        Assert.DoesNotContain("show", cut.Find("#snackbar").ClassList);
    }

    private IRenderedComponent<SensitiveMaterialsAccessForm> RenderLoaded()
    {
        var cut = Render<SensitiveMaterialsAccessForm>();
        // Loading counts as finished once no loader is rendered.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".fullscreen-loader")));
        return cut;
    }

    /// <summary>
    /// Fills every field IsValid needs except proof of consent. With Yes a file must still be
    /// uploaded, and with No the reasoning must be typed. The end date is a week after today.
    /// </summary>
    private static void FillValid(IRenderedComponent<SensitiveMaterialsAccessForm> cut, bool consent)
    {
        cut.Find("textarea[name=requested-materials]").Change("Customer database");
        cut.Find("#download-dataset").Change(true);
        cut.Find("textarea[name=stated-purpose]").Change("Audit");
        // Both the radio id and its value use the lower-cased bool, since ToString gives True or
        // False.
        cut.Find($"#consent-radio-{consent.ToString().ToLowerInvariant()}").Change(consent.ToString().ToLowerInvariant());
        cut.Find("input[name=end-date]").Change(DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"));
    }

    /// <summary>
    /// Plays the server: answers authentication/me and records each request mail posted.
    /// </summary>
    private sealed class ServerHandler : HttpMessageHandler
    {
        public HttpStatusCode SendStatus { get; set; } = HttpStatusCode.OK;

        public string SendAnswer { get; set; } = string.Empty;

        public List<string> Posted { get; } = new();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Answers later, as over a network.
            await Task.Yield();
            // Only the path is matched, and any other path gets a 404.
            switch (request.RequestUri!.AbsolutePath)
            {
                case "/authentication/me":
                    // The camelCase names are mapped onto Me by the web defaults the JSON reader
                    // uses.
                    return new HttpResponseMessage(HttpStatusCode.OK)
                    {
                        Content = new StringContent("{\"name\":\"Jane Doe\",\"emailAddress\":\"jane@example.com\"}", Encoding.UTF8, "application/json")
                    };
                case "/SensitiveMaterialsAccess/SendRequestMail":
                    // The body is recorded before the answer, so a refused send still appears in
                    // Posted.
                    Posted.Add(await request.Content!.ReadAsStringAsync(cancellationToken));
                    return new HttpResponseMessage(SendStatus) { Content = new StringContent(SendAnswer) };
                default:
                    return new HttpResponseMessage(HttpStatusCode.NotFound);
            }
        }
    }
}
