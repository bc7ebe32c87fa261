// Stands in for the cloud POS API: the platform settings a SuperAdmin keeps, the SMS provider
// connection shared by every client and the news and offers shown in the mobile apps.
using System.Text.Json.Serialization;
using POS.Shared.Dtos;
using POS.Shared.Utilities;

namespace PosApi;

public sealed partial class SeedData
{
    public SmsPlatformRecord SmsPlatform { get; set; } = new();
    public MobileAnnouncementsRecord MobileAnnouncements { get; set; } = new();
}

public sealed class SmsPlatformRecord
{
    /// <summary>The sender the messages go out under.</summary>
    public string Header { get; set; } = string.Empty;
    /// <summary>The website customer links open on.</summary>
    public string PublicBaseUrl { get; set; } = string.Empty;
    public bool Enabled { get; set; }
    /// <summary>Local testing: nothing is sent while it is on.</summary>
    public bool LocalOverride { get; set; }
    /// <summary>Kept here and never sent back; HasApiKey tells whether there is one.</summary>
    public string ApiKey { get; set; } = string.Empty;
    /// <summary>One per notification of SmsTemplateCatalog; missing ones are added blank on first read.</summary>
    public List<SmsProviderRouteDto> Routes { get; set; } = [];
}

public sealed class MobileAnnouncementsRecord
{
    public Guid Revision { get; set; }
    public List<AnnouncementRecord> Items { get; set; } = [];
    /// <summary>The items as saved; built from the seed items on first read.</summary>
    [JsonIgnore] public List<MobileAnnouncementDto>? Saved { get; set; }
}

/// <summary>A seed announcement; its times are days from the first read.</summary>
public sealed class AnnouncementRecord
{
    public Guid Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public string Kind { get; set; } = "News";
    public int PublishDaysAgo { get; set; }
    public int? ExpiresInDays { get; set; }
    public bool Enabled { get; set; } = true;
}

public sealed partial class Store
{
    /// <summary>The one provider the app offers: the DTO's own default.</summary>
    private static readonly string SmsProviderName = new SmsProviderConfigDto().Provider;

    // --- SMS provider --------------------------------------------------------------------------

    public SmsSetupDto SmsSetup(UserRecord user) => Read(d => new SmsSetupDto
    {
        Header = d.SmsPlatform.Header,
        PublicBaseUrl = d.SmsPlatform.PublicBaseUrl,
        CanManageRegistration = user.IsSuperAdmin,
    });

    public SmsProviderConfigDto SmsProvider() => Read(d =>
    {
        var sms = SmsRoutes(d);
        return new SmsProviderConfigDto
        {
            Enabled = sms.Enabled,
            Provider = SmsProviderName,
            AvailableProviders = [SmsProviderName],
            HasApiKey = sms.ApiKey.Length > 0,
            LocalOverride = sms.LocalOverride,
            Routes = sms.Routes.Select(r => new SmsProviderRouteDto
            {
                Code = r.Code, ProviderTemplateId = r.ProviderTemplateId, Enabled = r.Enabled, VariableNames = [.. r.VariableNames]
            }).ToList(),
        };
    });

    /// <summary>Null when saved, else the reason it was refused. A blank key keeps the stored one.</summary>
    public string? SaveSmsProvider(SmsProviderConfigDto config) => Write(d =>
    {
        var sms = SmsRoutes(d);
        if (config.Provider != SmsProviderName) return "Choose a supported SMS provider.";
        var key = string.IsNullOrWhiteSpace(config.ApiKey) ? sms.ApiKey : config.ApiKey.Trim();
        if (config.Enabled && key.Length == 0) return "Enter the authentication key before enabling delivery.";
        if (config.Routes.FirstOrDefault(r => r.Enabled && string.IsNullOrWhiteSpace(r.ProviderTemplateId)) is { } blank)
            return $"Enter the template ID of '{SmsTemplateCatalog.Get(blank.Code).Name}' before marking it ready.";
        sms.Enabled = config.Enabled;
        sms.ApiKey = key;
        foreach (var route in config.Routes)
        {
            var stored = sms.Routes.FirstOrDefault(r => r.Code == route.Code);
            if (stored is null) continue;
            stored.ProviderTemplateId = route.ProviderTemplateId.Trim();
            stored.VariableNames = [.. route.VariableNames];
            stored.Enabled = route.Enabled;
        }
        return null;
    });

    /// <summary>True when a message of this notification would be sent now.</summary>
    private static bool SmsReady(SeedData d, string code)
    {
        var sms = SmsRoutes(d);
        return sms.Enabled && sms.ApiKey.Length > 0 && !sms.LocalOverride
               && sms.Routes.Any(r => r.Code == code && r.Enabled && r.ProviderTemplateId.Length > 0);
    }

    private static SmsPlatformRecord SmsRoutes(SeedData d)
    {
        foreach (var template in SmsTemplateCatalog.All.Where(t => d.SmsPlatform.Routes.All(r => r.Code != t.Code)))
            d.SmsPlatform.Routes.Add(new SmsProviderRouteDto { Code = template.Code });
        return d.SmsPlatform;
    }

    // --- Mobile announcements ------------------------------------------------------------------

    public MobileAnnouncementConfiguration Announcements() => Read(d => new MobileAnnouncementConfiguration
    {
        Revision = d.MobileAnnouncements.Revision,
        Items = [.. SavedAnnouncements(d)],
    });

    /// <summary>
    /// Saves the schedule when it was loaded at the current revision; the answer is the saved
    /// configuration with its new revision, or the status and reason it was refused.
    /// </summary>
    public (MobileAnnouncementConfiguration? Saved, int Status, string Error) SaveAnnouncements(MobileAnnouncementConfiguration request) => Write(d =>
    {
        if (request.Revision != d.MobileAnnouncements.Revision)
            return (null, StatusCodes.Status409Conflict, "The schedule was changed since it was loaded. Reload it before saving.");
        try { MobileAnnouncementPolicy.Validate(request.Items); }
        catch (ArgumentException ex) { return (null, StatusCodes.Status400BadRequest, ex.Message); }
        d.MobileAnnouncements.Saved = [.. request.Items];
        d.MobileAnnouncements.Revision = Guid.NewGuid();
        return (new MobileAnnouncementConfiguration { Revision = d.MobileAnnouncements.Revision, Items = [.. request.Items] }, 0, "");
    });

    private List<MobileAnnouncementDto> SavedAnnouncements(SeedData d)
    {
        var now = new DateTimeOffset(UtcNow);
        return d.MobileAnnouncements.Saved ??= d.MobileAnnouncements.Items.Select(a => new MobileAnnouncementDto(
            a.Id, a.Title, a.Body, a.Kind, now.AddDays(-a.PublishDaysAgo),
            a.ExpiresInDays is { } days ? now.AddDays(days) : null, a.Enabled)).ToList();
    }
}
