/*
 * Renders a form in which a signed-in user asks for sensitive materials. The form fills in the
 * user's name and email from "authentication/me" and posts the answers as JSON to
 * "SensitiveMaterialsAccess/SendRequestMail". BuildRenderTree binds every input to a field of
 * formParameters through Value/ValueChanged pairs, so that object is the state shared between
 * rendering and OnSubmit. OnInitializedAsync hides the full-screen loader once the user lookup
 * finishes. OnSubmit validates the answers, reads any chosen consent files into memory and sends
 * the request. After a successful send, it locks the form so each page load sends at most one
 * request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Dallatix.Backoffice.SecuritySite.Shared;
using Dallatix.Backoffice.SecuritySite.Client.Enums;
using Dallatix.Backoffice.SecuritySite.Client.Components;
using Dallatix.Backoffice.SecuritySite.Client.Components.Models;
using Dallatix.Commons.HttpUtilities.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Dallatix.Backoffice.SecuritySite.Client.Pages
{
    /// <summary>
    /// Blazor's router applies this attribute, so the page at /SensitiveMaterialsAccessRequest
    /// renders only for a user who passes authorization.
    /// </summary>
    [Authorize]
    [Route("/SensitiveMaterialsAccessRequest")]
    public class SensitiveMaterialsAccessForm : ComponentBase
    {
        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it stays null until the first render
        /// has run.
        /// </summary>
        private Snackbar? snackbar;

        [Inject]
        AuthenticationStateProvider? AuthenticationStateProvider { get; set; }

        [Inject]
        NavigationManager? navigationManager { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// Turns true on the first submit attempt and is never reset. It feeds ValidateIfUnchanged,
        /// so fields the user never touched show their validation state after that attempt.
        /// </summary>
        private bool submitButtonClicked;
        private FullscreenLoader? fullscreenLoader;
        /// <summary>
        /// Turns true only after a successful send. It disables every editable input and hides the
        /// submit button.
        /// </summary>
        private bool disableForm;

        /// <summary>
        /// A single instance for the component's lifetime. Inputs write into it through their
        /// ValueChanged callbacks, and OnSubmit serializes it whole.
        /// </summary>
        private SensitiveMaterialsAccessRequestFormParameters formParameters = new SensitiveMaterialsAccessRequestFormParameters();
        /// <summary>
        /// Holds the last batch reported by the file input. A new pick replaces the list instead of
        /// adding to it, and the list stays empty until the user picks files.
        /// </summary>
        private IReadOnlyList<IBrowserFile> selectedFiles = Array.Empty<IBrowserFile>();

        /// <summary>
        /// Rebuilds the whole form on each render from formParameters, submitButtonClicked and
        /// disableForm. The two if/else blocks decide which optional inputs appear.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are literal and in source order, but for 117 and 118, added later.
            // Blazor diffs renders by these numbers, so a given element must keep the same number
            // across renders, including inside the conditional blocks.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form");

            builder.OpenComponent<Typography>(2);
            builder.AddAttribute(3, "Typo", ETypography.Heading1);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(5, "Sensitive Materials Access Request")));
            builder.CloseComponent();

            builder.OpenComponent<TextInput>(6);
            builder.AddAttribute(7, "LabelText", "Full Name:");
            builder.AddAttribute(8, "Name", "full-name");
            // Name and email are always read-only, because their values come from
            // OnInitializedAsync and not from the user.
            builder.AddAttribute(9, "Disabled", true);
            builder.AddAttribute(10, "ValidateIfUnchanged", submitButtonClicked);
            builder.AddAttribute(11, "Value", formParameters.FullName);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => formParameters.FullName = __value));
            builder.CloseComponent();

            builder.OpenComponent<TextInput>(13);
            builder.AddAttribute(14, "LabelText", "Email:");
            builder.AddAttribute(15, "Name", "email");
            builder.AddAttribute(16, "Disabled", true);
            builder.AddAttribute(17, "ValidateIfUnchanged", submitButtonClicked);
            builder.AddAttribute(18, "Value", formParameters.Email);
            builder.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => formParameters.Email = __value));
            builder.CloseComponent();

            builder.OpenComponent<TextArea>(20);
            builder.AddAttribute(21, "AreaText", "Requested Materials:");
            // Rejects empty and whitespace-only text, so "   " fails just as "" does.
            builder.AddAttribute(22, "Validator", (Func<string, bool>)(x => !string.IsNullOrWhiteSpace(x)));
            builder.AddAttribute(23, "TextAreaName", "requested-materials");
            builder.AddAttribute(24, "Disabled", disableForm);
            builder.AddAttribute(25, "ValidateIfUnchanged", submitButtonClicked);
            builder.AddAttribute(26, "Value", formParameters.RequestedMaterials);
            builder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => formParameters.RequestedMaterials = __value));
            builder.CloseComponent();

            builder.OpenComponent<Typography>(28);
            builder.AddAttribute(29, "Typo", ETypography.Body1);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(content => content.AddContent(31, "Access Request:")));
            builder.CloseComponent();

            builder.OpenComponent<CheckboxInput>(32);
            builder.AddAttribute(33, "Name", "database-connection-string");
            builder.AddAttribute(34, "LabelText", "Database Connection String");
            builder.AddAttribute(35, "Disabled", disableForm);
            builder.AddAttribute(36, "Value", formParameters.DatabaseConnectionStringRequested);
            builder.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => formParameters.DatabaseConnectionStringRequested = __value));
            builder.CloseComponent();

            builder.OpenComponent<CheckboxInput>(38);
            builder.AddAttribute(39, "Name", "blob-container-SAS-token");
            builder.AddAttribute(40, "LabelText", "Blob Container SAS Token");
            builder.AddAttribute(41, "Disabled", disableForm);
            builder.AddAttribute(42, "Value", formParameters.BlobContainerSASTokenRequested);
            builder.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => formParameters.BlobContainerSASTokenRequested = __value));
            builder.CloseComponent();

            builder.OpenComponent<CheckboxInput>(44);
            builder.AddAttribute(45, "Name", "download-dataset");
            builder.AddAttribute(46, "LabelText", "Download Dataset");
            builder.AddAttribute(47, "Disabled", disableForm);
            builder.AddAttribute(48, "Value", formParameters.DownloadDatasetRequested);
            builder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => formParameters.DownloadDatasetRequested = __value));
            builder.CloseComponent();

            builder.OpenComponent<CheckboxInput>(50);
            builder.AddAttribute(51, "Name", "other");
            builder.AddAttribute(52, "LabelText", "Other");
            builder.AddAttribute(53, "Disabled", disableForm);
            builder.AddAttribute(54, "Value", formParameters.OtherRequestSelected);
            builder.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => formParameters.OtherRequestSelected = __value));
            builder.CloseComponent();

            // The free-text box appears only while Other is ticked. Unticking hides it but keeps
            // any OtherRequest text already in formParameters.
            if (formParameters.OtherRequestSelected)
            {
                builder.OpenComponent<TextInput>(56);
                builder.AddAttribute(57, "Name", "other-input");
                builder.AddAttribute(58, "LabelText", "Please fill in:");
                builder.AddAttribute(59, "Validator", (Func<string, bool>)(x => !string.IsNullOrWhiteSpace(x)));
                builder.AddAttribute(60, "Disabled", disableForm);
                builder.AddAttribute(61, "ValidateIfUnchanged", submitButtonClicked);
                builder.AddAttribute(62, "Value", formParameters.OtherRequest);
                builder.AddAttribute(63, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => formParameters.OtherRequest = __value));
                builder.CloseComponent();
            }

            builder.OpenElement(64, "div");

            builder.OpenComponent<TextArea>(65);
            builder.AddAttribute(66, "AreaText", "Stated Purpose:");
            builder.AddAttribute(67, "TextAreaName", "stated-purpose");
            builder.AddAttribute(68, "Validator", (Func<string, bool>)(x => !string.IsNullOrWhiteSpace(x)));
            builder.AddAttribute(69, "Disabled", disableForm);
            builder.AddAttribute(70, "ValidateIfUnchanged", submitButtonClicked);
            builder.AddAttribute(71, "Value", formParameters.StatedPurpose);
            builder.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => formParameters.StatedPurpose = __value));
            builder.CloseComponent();

            builder.OpenComponent<Typography>(73);
            builder.AddAttribute(74, "Typo", ETypography.Body1);
            builder.AddAttribute(75, "ChildContent", (RenderFragment)(content => content.AddContent(76, "Did user provide consent?")));
            builder.CloseComponent();

            builder.OpenComponent<RadioButtons<bool>>(77);
            builder.AddAttribute(78, "Name", "consent-radio");
            // "Yes" maps to true and "Consent not required" maps to false, both written to
            // ProofOfConsentFilesProvided.
            builder.AddAttribute(79, "Options", new[] { new RadioButtonOption<bool>("Yes", true),
                new RadioButtonOption<bool>("Consent not required", false) });
            builder.AddAttribute(80, "Disabled", disableForm);
            builder.AddAttribute(81, "Value", formParameters.ProofOfConsentFilesProvided);
            builder.AddAttribute(82, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => formParameters.ProofOfConsentFilesProvided = __value));
            builder.CloseComponent();

            // True shows the file picker for consent proof. False shows a text area where the user
            // explains why consent is not needed.
            if (formParameters.ProofOfConsentFilesProvided)
            {
                builder.OpenComponent<CustomFileInput>(83);
                builder.AddAttribute(84, "Multiple", true);
                builder.AddAttribute(117, "Disabled", disableForm);
                // The callback only stores the chosen files. Their contents are read later, in
                // OnSubmit.
                builder.AddAttribute(85, "OnInputFilesChange", EventCallback.Factory.Create<IReadOnlyList<IBrowserFile>>(this, OnInputFileChange));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<TextArea>(86);
                builder.AddAttribute(87, "AreaText", "Why is consent not required?:");
                builder.AddAttribute(88, "TextAreaName", "consent-not-required-reasoning");
                builder.AddAttribute(89, "Validator", (Func<string, bool>)(x => !string.IsNullOrWhiteSpace(x)));
                builder.AddAttribute(118, "Disabled", disableForm);
                builder.AddAttribute(90, "ValidateIfUnchanged", submitButtonClicked);
                builder.AddAttribute(91, "Value", formParameters.ProofOfConsentNotRequiredReasoning);
                builder.AddAttribute(92, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => formParameters.ProofOfConsentNotRequiredReasoning = __value));
                builder.CloseComponent();
            }

            builder.CloseElement();

            builder.OpenComponent<DateInput>(93);
            builder.AddAttribute(94, "LabelText", "Start Date:");
            builder.AddAttribute(95, "Name", "start-date");
            // The start date cannot be earlier than the current local day.
            builder.AddAttribute(96, "Min", DateTime.Today);
            builder.AddAttribute(97, "Disabled", disableForm);
            builder.AddAttribute(98, "Value", formParameters.StartDate);
            builder.AddAttribute(99, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, __value => formParameters.StartDate = __value));
            builder.CloseComponent();

            builder.OpenComponent<DateInput>(100);
            builder.AddAttribute(101, "LabelText", "End Date:");
            builder.AddAttribute(102, "Name", "end-date");
            // Min follows whatever start date is currently chosen. The validator also demands a
            // strictly later day, so an end date equal to the start fails and the following day
            // passes.
            builder.AddAttribute(103, "Min", formParameters.StartDate);
            builder.AddAttribute(104, "Disabled", disableForm);
            builder.AddAttribute(105, "Validator", (Func<DateTime, bool>)(x => x > formParameters.StartDate));
            builder.AddAttribute(106, "ValidateIfUnchanged", submitButtonClicked);
            builder.AddAttribute(107, "Value", formParameters.EndDate);
            builder.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, __value => formParameters.EndDate = __value));
            builder.CloseComponent();

            builder.OpenComponent<SubmitButton>(109);
            // Clicking runs OnSubmit, which does its own validation before sending anything.
            builder.AddAttribute(110, "OnClick", EventCallback.Factory.Create(this, OnSubmit));
            builder.AddAttribute(111, "Hidden", disableForm);
            builder.CloseComponent();

            builder.CloseElement();

            // The snackbar and loader sit outside the form div. The captured references let
            // OnSubmit and OnInitializedAsync drive them directly.
            builder.OpenComponent<Snackbar>(112);
            builder.AddComponentReferenceCapture(113, reference => snackbar = (Snackbar)reference);
            builder.CloseComponent();

            builder.OpenComponent<FullscreenLoader>(114);
            // The loader is visible from the first render and covers the page until
            // OnInitializedAsync hides it.
            builder.AddAttribute(115, "IsVisible", true);
            builder.AddComponentReferenceCapture(116, reference => fullscreenLoader = (FullscreenLoader)reference);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Awaiting this call lets Blazor perform the first render, which normally captures
            // fullscreenLoader before Hide runs below. The null-conditional covers the case where
            // it was not captured.
            var response = await Http.GetReadAsJsonAsync<Me>("authentication/me");
            using(response)
            {
                // Checked before Content is read. If this throws, name and email stay unset and
                // the loader stays on screen.
                response.EnsureSuccessfulWithContent();

                formParameters.FullName = response.Content.Name;
                formParameters.Email = response.Content.EmailAddress;

                fullscreenLoader?.Hide();
            }
        }

        /// <summary>
        /// Stores the picked files for OnSubmit. It does not render or validate anything.
        /// </summary>
        private void OnInputFileChange(IReadOnlyList<IBrowserFile> newFiles)
        {
            selectedFiles = newFiles;
        }

        private async Task OnSubmit()
        {
            // Setting the flag and then calling StateHasChanged re-renders with validation shown
            // on every field and the loader visible, before any awaited work starts.
            submitButtonClicked = true;
            fullscreenLoader?.Show();
            StateHasChanged();

            if (!formParameters.IsValid())
            {
                // Messages are chosen in order. First comes the case where no delivery form is
                // chosen: none of the three boxes is ticked, and Other is either unticked or
                // blank, so ticking only Other with "   " lands here. Next comes "Yes" chosen with
                // no files. Every other failure gets the generic message.
                if((!formParameters.DatabaseConnectionStringRequested &&
                    !formParameters.BlobContainerSASTokenRequested &&
                    !formParameters.DownloadDatasetRequested) &&
                    (!formParameters.OtherRequestSelected ||
                    string.IsNullOrWhiteSpace(formParameters.OtherRequest)))
                {
                    snackbar.ShowSnackbar("Please select at least one form in which the materials should be provided", ESnackbarType.Error);
                }
                else if(formParameters.ProofOfConsentFilesProvided == true && selectedFiles.Any() == false)
                {
                    snackbar.ShowSnackbar("Please upload at least one file", ESnackbarType.Error);
                }
                else
                {
                    snackbar.ShowSnackbar("Please fill in every field", ESnackbarType.Error);
                }

                // The loader is hidden and nothing is sent. submitButtonClicked stays true, so
                // validation marks stay visible.
                fullscreenLoader?.Hide();
                return;
            }

            // Files are read only when consent proof was chosen. With "Consent not required",
            // whatever is in selectedFiles is ignored.
            if (formParameters.ProofOfConsentFilesProvided)
            {
                var fileDatas = new List<FileData>();
                try
                {
                    foreach (var file in selectedFiles)
                    {
                        using var ms = new MemoryStream();
                        // Each file is copied whole into memory, and its bytes travel inside
                        // FileData with the request.
                        await using var stream = file.OpenReadStream(maxAllowedSize: 512000); // 500kb
                        await stream.CopyToAsync(ms);

                        var fileData = new FileData
                        {
                            Name = file.Name,
                            Content = ms.ToArray()
                        };
                        fileDatas.Add(fileData);
                    }
                }
                catch (IOException exception)
                {
                    // A file over the limit stops the send: its message is shown and the form
                    // stays as it was, so another file can be chosen.
                    snackbar.ShowSnackbar($"Something went wrong: {exception.Message}", ESnackbarType.Error);
                    fullscreenLoader?.Hide();
                    return;
                }

                // Assigning a fresh list on each attempt means a retry after a failed send does
                // not duplicate files.
                formParameters.ProofOfConsentFiles = fileDatas;
            }

            // The whole formParameters object is serialized, file bytes included. System.Text.Json
            // writes byte arrays as base64 strings, so a 300 KB file grows by about a third in the
            // body.
            var jsonBody = JsonSerializer.Serialize(formParameters, new JsonSerializerOptions
            {
                WriteIndented = true
            });
            // The full body, file contents included, is written to the browser console.
            Console.WriteLine(jsonBody);
            using var content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
            // The request carries the JSON built above. The response is handled through
            // IsSuccessStatusCode and Error below.
            var response = await Http.PostReadAsStringAsync("SensitiveMaterialsAccess/SendRequestMail", content);
            using (response)
            {
                if (response.IsSuccessStatusCode)
                {
                    snackbar?.ShowSnackbar("Request sent successfully! :)", ESnackbarType.Success);
                    // The next render disables the inputs and hides the submit button, leaving the
                    // success message as the final state.
                    disableForm = true;
                }
                else
                {
                    // A missing error falls back to an empty message. Anything longer than 80
                    // characters is cut, so a 120-character message shows only its first 80.
                    var errorMessage = response.Error?.Message ?? string.Empty;
                    if (errorMessage.Length > 80)
                        errorMessage = errorMessage.Substring(0, 80);

                    snackbar.ShowSnackbar($"Something went wrong: {errorMessage}", ESnackbarType.Error);
                }

                // Runs after both the success and error branches, so the loader never stays up
                // after a completed send.
                fullscreenLoader?.Hide();
            }
        }
    }
}
