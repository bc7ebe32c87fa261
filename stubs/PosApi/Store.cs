// Stands in for the cloud POS API for running and testing the app on this machine.
// This file holds the seed model (the shape of seed.json), the in-memory store built from it, and
// the computations the endpoints answer with. Reads are computed from the store; writes change it.
// To add a collection: add a list to SeedData, its entries to seed.json, and its reads and writes
// to Store (inside Read/Write so they share the one lock).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using POS.Shared.Dtos;

namespace PosApi;

// ---------------------------------------------------------------------------------------------
// Seed model. Where a DTO already carries everything the store needs it is used as is; the
// *Record types add what only the store knows (passwords, tenant of a tax rule, relative dates).
// ---------------------------------------------------------------------------------------------

public sealed partial class SeedData
{
    public List<ClientTenantDto> Clients { get; set; } = [];
    public List<OutletDto> Outlets { get; set; } = [];
    public List<UserRecord> Users { get; set; } = [];
    public List<TaxRuleRecord> TaxRules { get; set; } = [];
    /// <summary>Currencies a client may choose.</summary>
    public List<CurrencySettingsDto> Currencies { get; set; } = [];
    /// <summary>Used for a client with no entry in ClientCurrencies, and for a SuperAdmin.</summary>
    public string DefaultCurrencyCode { get; set; } = "INR";
    /// <summary>Client tenant id → currency code.</summary>
    public Dictionary<int, string> ClientCurrencies { get; set; } = [];
    public List<SubscriptionPlanDto> SubscriptionPlans { get; set; } = [];
    public List<CountryRecord> Countries { get; set; } = [];
    public List<InvoiceRecord> Invoices { get; set; } = [];
    public MaintenanceRecord Maintenance { get; set; } = new();
}

public sealed class UserRecord
{
    public int Id { get; set; }
    public string UserName { get; set; } = string.Empty;
    /// <summary>Plain text: this is a test double with made-up users.</summary>
    public string Password { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    /// <summary>"SuperAdmin" or "ClientUser".</summary>
    public string UserType { get; set; } = "ClientUser";
    public int? ClientTenantId { get; set; }
    public string RoleCode { get; set; } = string.Empty;
    public string RoleName { get; set; } = string.Empty;
    public List<string> PermissionCodes { get; set; } = [];
    /// <summary>Ignored for an OWNER, who gets every outlet of the tenant.</summary>
    public List<int> OutletIds { get; set; } = [];

    [JsonIgnore] public bool IsSuperAdmin => UserType.Equals("SuperAdmin", StringComparison.OrdinalIgnoreCase);
    [JsonIgnore] public bool IsOwner => RoleCode.Equals("OWNER", StringComparison.OrdinalIgnoreCase);
}

public sealed class TaxRuleRecord
{
    public int ClientTenantId { get; set; }
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string GstType { get; set; } = string.Empty;
    public decimal GstPercent { get; set; }
    public decimal CessPercent { get; set; }
    public bool IsActive { get; set; } = true;

    public TaxRuleDto ToDto() => new()
    {
        Id = Id, Name = Name, GstType = GstType, GstPercent = GstPercent, CessPercent = CessPercent, IsActive = IsActive
    };
}

public sealed class CountryRecord
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public List<StateRecord> States { get; set; } = [];
}

public sealed class StateRecord
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public List<string> Cities { get; set; } = [];
}

public sealed partial class InvoiceRecord
{
    public int Id { get; set; }
    public string InvoiceNumber { get; set; } = string.Empty;
    public int OutletId { get; set; }
    /// <summary>Seed only: days before today (0 = today). Resolved into InvoiceDate at load.</summary>
    public int DaysAgo { get; set; }
    /// <summary>Seed only: local time of day, "HH:mm". A time later than now today becomes now.</summary>
    public string Time { get; set; } = "10:00";
    public string CustomerName { get; set; } = string.Empty;
    public decimal SubTotal { get; set; }
    public decimal Tax { get; set; }
    public decimal GrandTotal { get; set; }
    public decimal PaidAmount { get; set; }

    /// <summary>Local date and time of the invoice.</summary>
    [JsonIgnore] public DateTime InvoiceDate { get; set; }
    [JsonIgnore] public decimal BalanceDue => Math.Max(0, GrandTotal - PaidAmount);
}

/// <summary>Platform maintenance notice. Start and end are given in minutes from the time of load.</summary>
public sealed class MaintenanceRecord
{
    public bool IsEnabled { get; set; }
    public int? StartsInMinutes { get; set; }
    public int? EndsInMinutes { get; set; }
    public int AdvanceNoticeMinutes { get; set; } = 60;
    public bool NotifyImmediately { get; set; }
    public string ScheduleTimeZone { get; set; } = "Asia/Kolkata";
    public string Message { get; set; } = string.Empty;

    [JsonIgnore] public DateTime? StartsAtUtc { get; set; }
    [JsonIgnore] public DateTime? EndsAtUtc { get; set; }
    [JsonIgnore] public DateTime UpdatedAtUtc { get; set; }
}

/// <summary>A signed-in session: the token the client sends as Bearer, and whose it is.</summary>
public sealed record Session(string Token, int UserId, DateTime ExpiresAtUtc);

// ---------------------------------------------------------------------------------------------
// The store.
// ---------------------------------------------------------------------------------------------

public sealed partial class Store
{
    public static readonly JsonSerializerOptions SeedJson = new(JsonSerializerDefaults.Web)
    {
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
    };

    public static readonly TimeSpan SessionLifetime = TimeSpan.FromHours(12);

    private const string DefaultMaintenanceMessage =
        "The cloud POS service will be temporarily unavailable while scheduled maintenance is completed.";

    private readonly object _gate = new();
    private readonly SeedData _data;
    private readonly TimeProvider _clock;
    private readonly ConcurrentDictionary<string, Session> _sessions = new(StringComparer.Ordinal);

    public Store(SeedData data, TimeProvider? clock = null)
    {
        _data = data;
        _clock = clock ?? TimeProvider.System;
        ResolveRelativeTimes();
    }

    public static Store Load(string seedPath, TimeProvider? clock = null)
    {
        if (!File.Exists(seedPath))
            throw new FileNotFoundException($"The seed file was not found: {seedPath}", seedPath);
        using var stream = File.OpenRead(seedPath);
        var data = JsonSerializer.Deserialize<SeedData>(stream, SeedJson)
                   ?? throw new InvalidDataException($"The seed file is empty: {seedPath}");
        return new Store(data, clock);
    }

    private DateTime UtcNow => _clock.GetUtcNow().UtcDateTime;
    private DateTime LocalNow => _clock.GetLocalNow().DateTime;

    /// <summary>Turns the seed's "days ago" and "minutes from now" into instants.</summary>
    private void ResolveRelativeTimes()
    {
        var now = LocalNow;
        foreach (var invoice in _data.Invoices)
        {
            var time = TimeSpan.TryParse(invoice.Time, out var t) ? t : TimeSpan.FromHours(10);
            var date = now.Date.AddDays(-invoice.DaysAgo).Add(time);
            invoice.InvoiceDate = date > now ? now : date;
        }

        var utcNow = UtcNow;
        var m = _data.Maintenance;
        m.StartsAtUtc = m.StartsInMinutes is { } start ? utcNow.AddMinutes(start) : null;
        m.EndsAtUtc = m.EndsInMinutes is { } end ? utcNow.AddMinutes(end) : null;
        m.UpdatedAtUtc = utcNow;
    }

    internal T Read<T>(Func<SeedData, T> read) { lock (_gate) return read(_data); }
    internal T Write<T>(Func<SeedData, T> write) { lock (_gate) return write(_data); }

    // --- Sign-in -------------------------------------------------------------------------------

    /// <summary>Null when the user name or password does not match.</summary>
    public LoginResultDto? SignIn(string userName, string password)
    {
        var user = Read(d => d.Users.FirstOrDefault(u =>
            u.UserName.Equals(userName.Trim(), StringComparison.OrdinalIgnoreCase)));
        if (user is null || !string.Equals(user.Password, password, StringComparison.Ordinal)) return null;

        var session = new Session(Convert.ToHexString(RandomNumberGenerator.GetBytes(32)), user.Id,
            UtcNow.Add(SessionLifetime));
        _sessions[session.Token] = session;
        return new LoginResultDto
        {
            IsSuccess = true,
            Message = "Signed in.",
            SessionToken = session.Token,
            User = ToAuthUser(user),
            ExpiresAt = session.ExpiresAtUtc,
        };
    }

    /// <summary>The user of a live session, or null for a missing, unknown or expired token.</summary>
    public UserRecord? FindSessionUser(string? token)
    {
        if (string.IsNullOrWhiteSpace(token) || !_sessions.TryGetValue(token, out var session)) return null;
        if (session.ExpiresAtUtc <= UtcNow)
        {
            _sessions.TryRemove(token, out _);
            return null;
        }
        return Read(d => d.Users.FirstOrDefault(u => u.Id == session.UserId));
    }

    public void SignOut(string? token)
    {
        if (!string.IsNullOrWhiteSpace(token)) _sessions.TryRemove(token, out _);
    }

    public AuthUserDto ToAuthUser(UserRecord user) => Read(d => new AuthUserDto
    {
        UserId = user.Id,
        DisplayName = user.DisplayName,
        UserType = user.UserType,
        ClientTenantId = user.IsSuperAdmin ? null : user.ClientTenantId,
        ClientName = d.Clients.FirstOrDefault(c => c.Id == user.ClientTenantId)?.Name ?? string.Empty,
        RoleCode = user.RoleCode,
        RoleName = user.RoleName,
        PermissionCodes = [.. user.PermissionCodes],
        OutletIds = user.IsSuperAdmin ? [] : OutletsOf(d, user).Select(o => o.Id).ToList(),
    });

    // --- Scope: what a user may see --------------------------------------------------------------

    /// <summary>
    /// SuperAdmin: every outlet. ClientUser: its tenant's outlets; only its own OutletIds unless it
    /// is the OWNER.
    /// </summary>
    private static IEnumerable<OutletDto> OutletsOf(SeedData d, UserRecord user)
    {
        if (user.IsSuperAdmin) return d.Outlets;
        var tenantOutlets = d.Outlets.Where(o => o.ClientTenantId == user.ClientTenantId);
        return user.IsOwner ? tenantOutlets : tenantOutlets.Where(o => user.OutletIds.Contains(o.Id));
    }

    public bool CanSeeClient(UserRecord user, int clientId) => user.IsSuperAdmin || user.ClientTenantId == clientId;

    // --- Owner-admin reads -----------------------------------------------------------------------

    public List<OutletDto> Outlets(UserRecord user) => Read(d => OutletsOf(d, user).ToList());

    public List<ClientTenantDto> Clients(UserRecord user)
        => Read(d => d.Clients.Where(c => CanSeeClient(user, c.Id)).ToList());

    /// <summary>A ClientUser always gets its own tenant's rules; a SuperAdmin gets one client's or all.</summary>
    public List<TaxRuleDto> TaxRules(UserRecord user, int? clientId)
    {
        var tenantId = user.IsSuperAdmin ? clientId : user.ClientTenantId;
        return Read(d => d.TaxRules
            .Where(r => tenantId is null || r.ClientTenantId == tenantId)
            .Select(r => r.ToDto())
            .ToList());
    }

    public List<LocationStateDto> States(string countryCode) => Read(d => d.Countries
        .Where(c => c.Code.Equals(countryCode, StringComparison.OrdinalIgnoreCase))
        .SelectMany(c => c.States)
        .Select(s => new LocationStateDto { Code = s.Code, Name = s.Name })
        .OrderBy(s => s.Name)
        .ToList());

    public List<LocationCityDto> Cities(string stateCode) => Read(d => d.Countries
        .SelectMany(c => c.States)
        .Where(s => s.Code.Equals(stateCode, StringComparison.OrdinalIgnoreCase))
        .SelectMany(s => s.Cities)
        .Order()
        .Select(name => new LocationCityDto { Name = name })
        .ToList());

    public List<SubscriptionPlanDto> SubscriptionPlans()
        => Read(d => d.SubscriptionPlans.OrderBy(p => p.DisplayOrder).ToList());

    // --- Currency ------------------------------------------------------------------------------

    public CurrencySettingsDto Currency(UserRecord user) => Read(d =>
    {
        var code = user.ClientTenantId is { } tenant && !user.IsSuperAdmin
                   && d.ClientCurrencies.TryGetValue(tenant, out var own)
            ? own
            : d.DefaultCurrencyCode;
        return FindCurrency(d, code) ?? new CurrencySettingsDto { CurrencyCode = code };
    });

    /// <summary>
    /// Sets the tenant's currency (a SuperAdmin sets the default). Null when the code is not one of
    /// the supported currencies.
    /// </summary>
    public CurrencySettingsDto? SetCurrency(UserRecord user, string currencyCode) => Write(d =>
    {
        var currency = FindCurrency(d, currencyCode.Trim());
        if (currency is null) return null;
        if (user.IsSuperAdmin || user.ClientTenantId is null) d.DefaultCurrencyCode = currency.CurrencyCode;
        else d.ClientCurrencies[user.ClientTenantId.Value] = currency.CurrencyCode;
        return currency;
    });

    private static CurrencySettingsDto? FindCurrency(SeedData d, string code)
        => d.Currencies.FirstOrDefault(c => c.CurrencyCode.Equals(code, StringComparison.OrdinalIgnoreCase));

    // --- Dashboard -------------------------------------------------------------------------------

    /// <summary>
    /// Today's sales and invoice count in the user's outlets, open orders (invoices with a balance
    /// due, any date) and the user's active outlets.
    /// </summary>
    public DashboardSummaryDto Dashboard(UserRecord user) => Read(d =>
    {
        var outlets = OutletsOf(d, user).ToList();
        var outletIds = outlets.Select(o => o.Id).ToHashSet();
        var invoices = d.Invoices.Where(i => outletIds.Contains(i.OutletId)).ToList();
        var today = invoices.Where(i => i.InvoiceDate.Date == LocalNow.Date).ToList();
        return new DashboardSummaryDto
        {
            TodaySales = today.Sum(i => i.GrandTotal),
            TodayInvoices = today.Count,
            OpenOrders = invoices.Count(i => i.BalanceDue > 0),
            ActiveOutlets = outlets.Count(o => o.IsActive),
        };
    });

    // --- Platform maintenance --------------------------------------------------------------------

    public PlatformMaintenanceStatusDto MaintenanceStatus() => Read(d =>
    {
        var m = d.Maintenance;
        var now = UtcNow;
        var enabled = m.IsEnabled && m.StartsAtUtc is not null;
        var start = m.StartsAtUtc;
        var end = m.EndsAtUtc;
        var warningStart = start?.AddMinutes(-m.AdvanceNoticeMinutes);

        var isScheduled = enabled && now < start;
        var isActive = enabled && start <= now && (end is null || now < end);
        var isWarningActive = enabled && warningStart <= now && now < start;
        return new PlatformMaintenanceStatusDto
        {
            IsEnabled = m.IsEnabled,
            IsScheduled = isScheduled,
            IsActive = isActive,
            IsWarningActive = isWarningActive,
            StartsAtUtc = start,
            EndsAtUtc = end,
            WarningStartsAtUtc = warningStart,
            NotifyImmediately = m.NotifyImmediately,
            AdvanceNoticeMinutes = m.AdvanceNoticeMinutes,
            UpdatedAtUtc = m.UpdatedAtUtc,
            SecondsUntilStart = isScheduled ? SecondsBetween(now, start!.Value) : 0,
            SecondsUntilEnd = enabled && end > now ? SecondsBetween(now, end.Value) : 0,
            ShouldNotify = isActive || isWarningActive || (isScheduled && m.NotifyImmediately),
            ScheduleTimeZone = m.ScheduleTimeZone,
            Message = string.IsNullOrWhiteSpace(m.Message) ? DefaultMaintenanceMessage : m.Message,
        };
    });

    private static long SecondsBetween(DateTime from, DateTime to) => (long)Math.Ceiling((to - from).TotalSeconds);
}
