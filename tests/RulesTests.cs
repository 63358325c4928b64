/*
 * Tests the request model's IsValid by starting from one passing baseline and changing one thing
 * per case. The inputs are rendered with bUnit to check three behaviours: text fields delay
 * validation until an edit, the date input ignores text it cannot parse, and radio buttons return
 * option values and label their inputs.
 */
using Bunit;
using Bunit.Rendering;
using Dallatix.Backoffice.SecuritySite.Client.Components;
using Dallatix.Backoffice.SecuritySite.Client.Components.Models;
using Dallatix.Backoffice.SecuritySite.Shared;
using Xunit;

namespace Dallatix.Backoffice.SecuritySite.Client.Tests;

/// <summary>
/// The rules the page rests on: the request's validity and the inputs' own behaviour.
/// </summary>
public class RulesTests : BunitContext
{
    /// <summary>
    /// Each case changes one field of the baseline below, or none, and states whether IsValid
    /// should then pass.
    /// </summary>
    [Theory]
    [InlineData("none", true)]
    [InlineData("only a filled Other", true)]
    [InlineData("blank requested materials", false)]
    [InlineData("blank stated purpose", false)]
    [InlineData("no delivery form", false)]
    [InlineData("blank Other ticked", false)]
    [InlineData("blank reasoning", false)]
    [InlineData("end on start", false)]
    public void IsValidFollowsTheFormsRules(string change, bool valid)
    {
        // The baseline has materials, a purpose, one delivery form, and reasoning in place of
        // files. StartDate keeps its default of today, so ending tomorrow satisfies EndDate >
        // StartDate.
        var parameters = new SensitiveMaterialsAccessRequestFormParameters
        {
            RequestedMaterials = "Customer database",
            StatedPurpose = "Audit",
            DownloadDatasetRequested = true,
            ProofOfConsentNotRequiredReasoning = "Anonymised data",
            EndDate = DateTime.Today.AddDays(1)
        };
        switch (change)
        {
            // A filled Other counts as a delivery form through otherRequestFilled, so dropping the
            // download still passes.
            case "only a filled Other":
                parameters.DownloadDatasetRequested = false;
                parameters.OtherRequestSelected = true;
                parameters.OtherRequest = "Read-only API key";
                break;
            // A single space is blank to IsNullOrWhiteSpace, so this fails.
            case "blank requested materials": parameters.RequestedMaterials = " "; break;
            case "blank stated purpose": parameters.StatedPurpose = ""; break;
            case "no delivery form": parameters.DownloadDatasetRequested = false; break;
            // The download still counts as a form, but a ticked Other with no text is refused on
            // its own.
            case "blank Other ticked": parameters.OtherRequestSelected = true; break;
            case "blank reasoning": parameters.ProofOfConsentNotRequiredReasoning = ""; break;
            // Equal dates fail, because EndDate must be strictly later.
            case "end on start": parameters.EndDate = parameters.StartDate; break;
        }

        Assert.Equal(valid, parameters.IsValid());
    }

    [Theory]
    [InlineData(typeof(TextArea), "textarea")]
    [InlineData(typeof(TextInput), "input")]
    public void TextFieldsMarkInvalidOnlyAfterAnEditOrWhenForced(Type component, string selector)
    {
        // The field is untouched and not forced, so the empty value is never checked and the class
        // stays plain.
        var untouched = RenderTextField(component, validateIfUnchanged: false);
        Assert.Equal("text-input", untouched.Find(selector).ClassName);

        // A whitespace edit starts validation and fails the non-blank validator.
        untouched.Find(selector).Change(" ");

        Assert.Equal("text-input text-input-invalid", untouched.Find(selector).ClassName);
        // Forcing validation marks a never-edited empty field invalid at once.
        Assert.Equal("text-input text-input-invalid", RenderTextField(component, validateIfUnchanged: true).Find(selector).ClassName);
    }

    [Fact]
    public void DateInputKeepsItsValueOnInputItCannotParse()
    {
        var raised = new List<DateTime>();
        var cut = Render<DateInput>(parameters => parameters
            .Add(x => x.Value, new DateTime(2030, 1, 1))
            .Add(x => x.Validator, _ => false)
            .Add(x => x.ValueChanged, (DateTime value) => raised.Add(value)));

        // Text that cannot parse raises nothing. The class also stays plain, even though the
        // validator rejects everything.
        cut.Find("input").Change("not a date");

        Assert.Empty(raised);
        Assert.Equal("date-input", cut.Find("input").ClassName);

        // A parseable date is raised exactly once, and only now does the rejection show.
        cut.Find("input").Change("2030-02-01");

        Assert.Equal(new DateTime(2030, 2, 1), Assert.Single(raised));
        Assert.Equal("date-input date-input-invalid", cut.Find("input").ClassName);
    }

    [Fact]
    public void RadioButtonsHandBackTheOptionsValueAndLabelTheirInputs()
    {
        bool? chosen = null;
        var cut = Render<RadioButtons<bool>>(parameters => parameters
            .Add(x => x.Name, "consent")
            .Add(x => x.Options, new[] { new RadioButtonOption<bool>("Yes", true), new RadioButtonOption<bool>("No", false) })
            .Add(x => x.ValueChanged, (bool value) => chosen = value));

        // Each label's for attribute must equal the id of the input inside the label's parent.
        Assert.All(cut.FindAll("label"), label => Assert.Equal(label.ParentElement!.QuerySelector("input")!.Id, label.GetAttribute("for")));

        // The Yes option's input is found by the id consent-true.
        cut.Find("#consent-true").Change("true");

        Assert.True(chosen);
    }

    /// <summary>
    /// Builds the component from its type so one theory covers both TextArea and TextInput. No
    /// Value is passed, so the field starts at its default.
    /// </summary>
    private IRenderedComponent<ContainerFragment> RenderTextField(Type component, bool validateIfUnchanged)
    {
        return Render(builder =>
        {
            builder.OpenComponent(0, component);
            builder.AddAttribute(1, "Validator", (Func<string, bool>)(x => !string.IsNullOrWhiteSpace(x)));
            builder.AddAttribute(2, "ValidateIfUnchanged", validateIfUnchanged);
            builder.CloseComponent();
        });
    }
}
