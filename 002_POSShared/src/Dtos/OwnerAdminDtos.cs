/*
 * Shapes for administration: client tenants, a client tax profile, tax rules with GST and cess
 * percentages, currency settings and the code used to change them, country, state and city
 * lookups, and staff users with the outlets they are linked to.
 */
namespace POS.Shared.Dtos;

public class ClientTenantDto
{
    public int Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string BusinessProfileCode { get; set; } = string.Empty;
    public string ContactName { get; set; } = string.Empty;
    public string OwnerDisplayName { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}

public class ClientTaxProfileDto
{
    public string ClientName { get; set; } = string.Empty;
    public string LegalName { get; set; } = string.Empty;
    public bool IsGstRegistered { get; set; }
}

public class TaxRuleDto
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string GstType { get; set; } = string.Empty;
    public decimal GstPercent { get; set; }
    public decimal CessPercent { get; set; }
    public bool IsActive { get; set; }
}

public class CurrencySettingsDto
{
    public string CurrencyCode { get; set; } = string.Empty;
    public string CurrencySymbol { get; set; } = string.Empty;
    public string CurrencyName { get; set; } = string.Empty;
}

public class CurrencySettingsUpsertDto
{
    /// <summary>
    /// Carries only the code; CurrencySymbol and CurrencyName appear on the read type but are not
    /// sent here.
    /// </summary>
    public string CurrencyCode { get; set; } = string.Empty;
}

public class LocationCountryDto
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}

public class LocationStateDto
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}

public class LocationCityDto
{
    /// <summary>
    /// Cities carry only a Name, with no Code, unlike countries and states.
    /// </summary>
    public string Name { get; set; } = string.Empty;
}

public class StaffUserDto
{
    public int Id { get; set; }
    public string FullName { get; set; } = string.Empty;
    public string RoleName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string PhoneNumber { get; set; } = string.Empty;
    /// <summary>
    /// Holds outlet ids only and starts as an empty list, so a user with no outlets has an empty
    /// list, not null.
    /// </summary>
    public List<int> OutletIds { get; set; } = [];
    public bool IsActive { get; set; }
}
