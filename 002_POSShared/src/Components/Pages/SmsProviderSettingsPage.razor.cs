/*
 * Renders an administration page where the SMS provider connection and the per-notification
 * template mappings are edited and saved through SmsApiClient. On initialization the page loads
 * the setup first. It loads the provider configuration into _provider only when that setup allows
 * registration management. The render tree binds form controls directly to _provider and its
 * Routes, so every edit stays in memory until Save posts the whole object and reloads it.
 * SelectProvider and PrepareApprovedMappings also change _provider in place, and _message carries
 * the latest status or error into an alert at the top.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using POS.Shared.Dtos;
using POS.Shared.Utilities;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

/// <summary>
/// The role check here gates the route itself, while the render tree also checks the
/// server-supplied CanManageRegistration flag before showing any form.
/// </summary>
[Authorize(Roles = "SuperAdmin")]
[Layout(typeof(Layout.PosMainLayout))]
[Route("/integrations/sms")]
public class SmsProviderSettingsPage : ComponentBase
{
    /// <summary>
    /// Markup handed to the MudIcon in the provider heading; it is not interpreted anywhere else in
    /// this class.
    /// </summary>
    private const string ChatIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 2H4c-1.1 0-1.99.9-1.99 2L2 22l4-4h14c1.1 0 2-.9 2-2V4c0-1.1-.9-2-2-2zM9 11H7V9h2v2zm4 0h-2V9h2v2zm4 0h-2V9h2v2z\"/>";

    /// <summary>
    /// Setup data from the first API call; while it is null the page shows only a loading or
    /// unavailable line.
    /// </summary>
    private SmsSetupDto? _setup;
    /// <summary>
    /// Editable provider configuration that all form fields mutate directly; it is replaced with
    /// server data after a successful save.
    /// </summary>
    private SmsProviderConfigDto? _provider;
    /// <summary>
    /// True while Save is awaiting the API, and used to disable every save and prepare button so a
    /// second click cannot start an overlapping save.
    /// </summary>
    private bool _saving;
    /// <summary>
    /// Code of the notification currently picked in the mapping selector; while it is empty the
    /// mapping editor is hidden.
    /// </summary>
    private string _code = "";
    /// <summary>
    /// Latest status or error text, shown in an Info alert whenever it is non-empty, whatever kind
    /// of message it is.
    /// </summary>
    private string _message = "";
    /// <summary>
    /// Starts true so the first render, before OnInitializedAsync finishes, reads as loading rather
    /// than unavailable.
    /// </summary>
    private bool _loading = true;
    [Inject] private SmsApiClient Api { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are fixed per source position, as Blazor's diffing expects; elements
    /// emitted inside loops reuse the same numbers for each item.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "SMS provider | Galdano")));
        builder.CloseComponent();

        builder.OpenElement(3, "section");
        builder.AddAttribute(4, "class", "provider-settings");
        builder.AddMarkupContent(5, "<header><span>GALDANO · PLATFORM INTEGRATIONS</span><h1>SMS provider</h1><p>One connection for every client and outlet.</p></header>");

        if (!string.IsNullOrEmpty(_message))
        {
            builder.OpenComponent<MudAlert>(6);
            builder.AddComponentParameter(7, "Severity", Severity.Info);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(alert => alert.AddContent(9, _message)));
            builder.CloseComponent();
        }

        // When _setup is null, the _loading flag tells apart a fetch still in progress from a
        // fetch that finished without data.
        if (_setup == null)
        {
            builder.OpenElement(10, "p");
            builder.AddContent(11, _loading ? "Loading provider settings…" : "Provider settings are unavailable.");
            builder.CloseElement();
        }
        else if (!_setup.CanManageRegistration)
        {
            builder.OpenComponent<MudAlert>(12);
            builder.AddComponentParameter(13, "Severity", Severity.Warning);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(alert => alert.AddContent(15, "Only the superadmin can manage the SMS provider.")));
            builder.CloseComponent();
        }
        else if (_provider != null)
        {
            // The non-null local is what the ValueChanged lambdas capture, so their edits land on
            // the object that was rendered.
            var config = _provider;

            builder.OpenElement(16, "article");
            builder.AddAttribute(17, "class", "provider-card");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "provider-heading");
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "provider-icon-box");
            builder.AddAttribute(22, "aria-hidden", "true");
            builder.OpenComponent<MudIcon>(23);
            builder.AddComponentParameter(24, "Icon", ChatIcon);
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(25, "div");
            builder.AddMarkupContent(26, "<h2>MSG91</h2>");
            builder.OpenElement(27, "p");
            builder.AddContent(28, config.LocalOverride
                ? "Local testing is active. No messages will be sent to MSG91, even if this connection is enabled."
                : config.Enabled
                    ? "Configured for sending. Use a client test to verify delivery."
                    : "Connect MSG91 once for all eligible clients and outlets.");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<MudSelect<string>>(29);
            builder.AddComponentParameter(30, "Value", config.Provider);
            // Switching provider goes through SelectProvider, which resets the key and mappings
            // instead of only changing the name.
            builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, SelectProvider));
            builder.AddComponentParameter(32, "Label", "SMS provider");
            builder.AddComponentParameter(33, "Variant", Variant.Outlined);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(select =>
            {
                foreach (var provider in config.AvailableProviders)
                {
                    select.OpenComponent<MudSelectItem<string>>(35);
                    select.AddComponentParameter(36, "Value", provider);
                    select.AddAttribute(37, "ChildContent", (RenderFragment)(item => item.AddContent(38, provider)));
                    select.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(39);
            builder.AddComponentParameter(40, "InputType", InputType.Password);
            builder.AddComponentParameter(41, "Label", "MSG91 authentication key");
            // The helper text depends on HasApiKey, not on ApiKey, so the field can stay empty
            // while a stored key is still reported.
            builder.AddComponentParameter(42, "HelperText", config.HasApiKey
                ? "A key is saved securely. Leave blank to keep it, or enter a replacement."
                : "Enter the authkey from your MSG91 account.");
            builder.AddComponentParameter(43, "Variant", Variant.Outlined);
            builder.AddComponentParameter(44, "Value", config.ApiKey);
            // Typing writes straight into _provider.ApiKey; nothing is sent until Save runs.
            builder.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<string>(this, value => config.ApiKey = value));
            builder.CloseComponent();

            builder.OpenComponent<MudSwitch<bool>>(46);
            builder.AddComponentParameter(47, "Label", "Enable provider delivery");
            builder.AddComponentParameter(48, "Color", Color.Primary);
            builder.AddComponentParameter(49, "Value", config.Enabled);
            builder.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => config.Enabled = value));
            builder.CloseComponent();

            builder.OpenElement(51, "dl");
            builder.AddMarkupContent(52, "<dt>Sender</dt>");
            builder.OpenElement(53, "dd");
            builder.AddContent(54, _setup.Header);
            builder.AddMarkupContent(55, " · configure this in MSG91");
            builder.CloseElement();
            builder.AddMarkupContent(56, "<dt>Customer website</dt>");
            builder.OpenElement(57, "dd");
            builder.AddContent(58, string.IsNullOrWhiteSpace(_setup.PublicBaseUrl) ? "Not configured" : _setup.PublicBaseUrl);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(59, "<p>Client subscriptions, module access and outlet choices are independent of the provider connection.</p>");

            builder.OpenComponent<MudButton>(60);
            // This button and "Save mapping" both call Save, which sends the whole provider
            // object, including every route, not just the visible section.
            builder.AddComponentParameter(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddComponentParameter(62, "Disabled", _saving);
            builder.AddComponentParameter(63, "Color", Color.Primary);
            builder.AddComponentParameter(64, "Variant", Variant.Filled);
            builder.AddAttribute(65, "ChildContent", (RenderFragment)(button => button.AddContent(66, "Save provider connection")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(67);
            builder.AddComponentParameter(68, "Href", "/notifications/sms");
            builder.AddComponentParameter(69, "Color", Color.Primary);
            builder.AddComponentParameter(70, "Variant", Variant.Text);
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(button => button.AddContent(72, "Manage client SMS service")));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(73, "details");
            builder.AddAttribute(74, "class", "provider-card");
            builder.AddMarkupContent(75, "<summary>Connect notifications to MSG91</summary>");
            builder.AddMarkupContent(76, "<p>Keep your DLT ID, sender and approved content in MSG91. Here, choose which MSG91 template sends each notification. This setup is shared by every client.</p>");

            // The comparison is an exact, case-sensitive string match, so the prepare button
            // appears only for that provider value.
            if (config.Provider == "MSG91")
            {
                builder.OpenComponent<MudButton>(77);
                builder.AddComponentParameter(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PrepareApprovedMappings));
                builder.AddComponentParameter(79, "Disabled", _saving);
                builder.AddComponentParameter(80, "Variant", Variant.Outlined);
                builder.AddComponentParameter(81, "Color", Color.Primary);
                builder.AddAttribute(82, "ChildContent", (RenderFragment)(button => button.AddContent(83, "Prepare approved GaldaNo mappings")));
                builder.CloseComponent();
                builder.AddMarkupContent(84, "<p>Fills missing template IDs and variable names. Existing mappings stay intact. Review, enable and save each required mapping before sending.</p>");
            }

            // The options come from SmsTemplateCatalog.All, while the edited settings come from
            // config.Routes, so the two are joined by Code further down.
            builder.OpenComponent<MudSelect<string>>(85);
            builder.AddComponentParameter(86, "Label", "Notification");
            builder.AddComponentParameter(87, "Variant", Variant.Outlined);
            builder.AddComponentParameter(88, "Value", _code);
            builder.AddComponentParameter(89, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _code = value));
            builder.AddAttribute(90, "ChildContent", (RenderFragment)(select =>
            {
                foreach (var definition in SmsTemplateCatalog.All)
                {
                    select.OpenComponent<MudSelectItem<string>>(91);
                    select.AddComponentParameter(92, "Value", definition.Code);
                    select.AddAttribute(93, "ChildContent", (RenderFragment)(item => item.AddContent(94, definition.Name)));
                    select.CloseComponent();
                }
            }));
            builder.CloseComponent();

            if (!string.IsNullOrEmpty(_code))
            {
                var template = SmsTemplateCatalog.Get(_code);
                // Expects Routes to hold an entry for every code offered by the catalog; the entry
                // found here is edited in place by the fields below.
                var setting = config.Routes.First(x => x.Code == _code);

                builder.OpenElement(95, "p");
                builder.AddAttribute(96, "class", "message-preview");
                builder.AddContent(97, template.Content);
                builder.CloseElement();

                builder.OpenComponent<MudTextField<string>>(98);
                builder.AddComponentParameter(99, "Label", "MSG91 template / flow ID");
                builder.AddComponentParameter(100, "HelperText", "Copy the reference from the SMS template in MSG91.");
                builder.AddComponentParameter(101, "Variant", Variant.Outlined);
                builder.AddComponentParameter(102, "Value", setting.ProviderTemplateId);
                builder.AddComponentParameter(103, "ValueChanged", EventCallback.Factory.Create<string>(this, value => setting.ProviderTemplateId = value));
                builder.CloseComponent();

                // The loop length comes from the route's VariableNames, while labels index
                // template.Variables at the same position, so the catalog variable list must be at
                // least as long.
                for (var index = 0; index < setting.VariableNames.Length; index++)
                {
                    // Copies the loop counter so each lambda keeps its own index; capturing index
                    // directly would leave every callback using the final value, which equals
                    // Length and is out of range.
                    var i = index;
                    builder.OpenComponent<MudTextField<string>>(104);
                    builder.AddComponentParameter(105, "Label", "MSG91 variable for " + template.Variables[i]);
                    builder.AddComponentParameter(106, "HelperText", "Match the variable name in MSG91 exactly, without the ## markers.");
                    builder.AddComponentParameter(107, "Variant", Variant.Outlined);
                    builder.AddComponentParameter(108, "Value", setting.VariableNames[i]);
                    builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<string>(this, value => setting.VariableNames[i] = value));
                    builder.CloseComponent();
                }

                builder.OpenComponent<MudCheckBox<bool>>(110);
                builder.AddComponentParameter(111, "Label", "Mapping ready for sending");
                builder.AddComponentParameter(112, "Value", setting.Enabled);
                builder.AddComponentParameter(113, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => setting.Enabled = value));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(114);
                builder.AddComponentParameter(115, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                builder.AddComponentParameter(116, "Disabled", _saving);
                builder.AddComponentParameter(117, "Variant", Variant.Filled);
                builder.AddComponentParameter(118, "Color", Color.Primary);
                builder.AddAttribute(119, "ChildContent", (RenderFragment)(button => button.AddContent(120, "Save mapping")));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Fills gaps in _provider from the approved mapping set and reports the count; the event
    /// callback triggers a re-render afterwards, so the message appears without extra code.
    /// </summary>
    private void PrepareApprovedMappings()
    {
        if (_provider == null) return;
        var prepared = Msg91ApprovedMappings.Prepare(_provider);
        // Nothing is persisted here; the prepared values are lost unless the user runs Save before
        // leaving the page.
        _message = $"Prepared {prepared} missing mappings from the verified GaldaNo templates. Changes are not saved yet; review and enable the required notifications, then save.";
    }

    /// <summary>
    /// Reselecting the current provider returns early, so the stored key and mappings are not wiped
    /// by a no-op change.
    /// </summary>
    private void SelectProvider(string provider)
    {
        if (_provider == null || _provider.Provider == provider) return;
        _provider.Provider = provider;
        _provider.Enabled = false;
        // Clearing both ApiKey and HasApiKey makes the form treat the new provider as having no
        // saved key.
        _provider.ApiKey = "";
        _provider.HasApiKey = false;
        // Template IDs and route enablement are reset because they belonged to the previous
        // provider. VariableNames are left as they were.
        foreach (var route in _provider.Routes)
        {
            route.ProviderTemplateId = "";
            route.Enabled = false;
        }
    }
    /// <summary>
    /// The provider call depends on the first result, so the two requests run one after the other
    /// rather than in parallel.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            var setup = await Api.GetAsync();
            _setup = setup.Data;
            _message = setup.ErrorMessage ?? "";
            // The comparison with true also covers a null _setup, so no provider request is made
            // when the setup failed to load.
            if (_setup?.CanManageRegistration == true)
            {
                var provider = await Api.GetProviderAsync();
                _provider = provider.Data;
                // A provider error replaces the setup message only when it is non-null; otherwise
                // any earlier setup error stays visible.
                _message = provider.ErrorMessage ?? _message;
            }
        }
        finally { _loading = false; }
    }
    /// <summary>
    /// Returns at once when no provider is loaded, so _saving is never set in that case.
    /// </summary>
    private async Task Save()
    {
        if (_provider == null) return;
        _saving = true;
        try
        {
            var saved = await Api.SaveProviderAsync(_provider);
            // On success the provider is reloaded, so the form shows server state afterwards. If
            // the reload returns no data, _provider becomes null and the provider card is no
            // longer rendered.
            if (saved.IsSuccess) _provider = (await Api.GetProviderAsync()).Data;
            // A failed save keeps the user's unsaved edits in _provider and shows the server's
            // error, or a generic fallback when none is given.
            _message = saved.IsSuccess ? "MSG91 settings saved." : saved.ErrorMessage ?? "Unable to save provider settings.";
        }
        finally { _saving = false; }
    }
}
