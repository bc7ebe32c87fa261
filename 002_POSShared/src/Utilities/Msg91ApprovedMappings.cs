/*
 * Holds a fixed list of MSG91 template routes and uses it to fill a provider configuration. Each
 * route pairs a ZB_ event code with a provider template ID and the variable names that template
 * expects. Prepare walks this list against the configuration's own routes. It copies the ID and
 * variable names only into routes that already exist there and still have no template ID, and it
 * leaves those routes disabled.
 */
using System.Collections.Generic;
using System.Linq;
using POS.Shared.Dtos;

namespace POS.Shared.Utilities;

/// <summary>The business-approved template mappings for MSG91.</summary>
public static class Msg91ApprovedMappings
{
    /// <summary>
    /// This property is expression-bodied, so each read builds a new list, new route objects and
    /// new variable arrays. Codes must stay unique here, because Prepare matches stored routes by
    /// code.
    /// </summary>
    public static IReadOnlyList<SmsProviderRouteDto> Routes =>
    [
        Route("ZB_ORDER_QUOTE", "6afa350fbe8f0898940ff6a3", "shop_name", "url"),
        Route("ZB_ORDER_CONFIRMED", "6afa353014e387cb7d0c4a83", "shop_name", "url"),
        Route("ZB_ORDER_PROOF", "6afa354d1ba35af240095022", "shop_name", "url"),
        Route("ZB_ORDER_READY", "6afa35793c22c6e8af0be3c2", "shop_name", "url"),
        Route("ZB_ORDER_DISPATCHED", "6afa35a431fd0038850951e4", "shop_name", "url"),
        Route("ZB_ORDER_COMPLETED", "6afa35cab86d67173d098ff2", "shop_name", "url"),
        Route("ZB_ORDER_CANCELLED", "6afa35edfa1d5d5e0e09e1b2", "shop_name", "url"),
        Route("ZB_ORDER_PAYMENT", "6afa360a4311ca8d230a6142", "shop_name", "url"),
        Route("ZB_DOCUMENT_ACCESS_OTP", "6afa3626c4f6763fa60af133", "otp"),
        Route("ZB_SMS_TEST", "6afa36435dcd6208ed0d5832", "shop_name"),
        Route("ZB_LOGIN_OTP", "6afa366084b3dca5c505e882", "otp"),
        Route("ZB_PASSWORD_RESET_OTP", "6a8a18763f64a6393a583740", "otp"),
        Route("ZB_PASSWORD_CHANGED", "6afe495806564800ca560856"),
        Route("ZB_DEVICE_RECEIVED", "6afa36bd7f2b997f7d068e42", "shop_name", "url"),
        Route("ZB_REPAIR_APPROVAL_REQUIRED", "6afa36dc48be2cb55d03e3a2", "shop_name", "url"),
        Route("ZB_REPAIR_READY", "6afa36fa172ad7b9a90a4862", "shop_name", "url"),
        Route("ZB_DEVICE_DELIVERED", "6afa371ed3f388a9e20e6b92", "shop_name", "url"),
        Route("ZB_REPAIR_CANCELLED", "6afa3740841e5725ea01be92", "shop_name", "url"),
        Route("ZB_SALE_INVOICE", "6afa3765959b5739df0537c2", "shop_name", "url"),
        Route("ZB_PAYMENT_RECEIVED", "6afa3787d69f9cfcc7015cb2", "shop_name", "url"),
        Route("ZB_PAYMENT_REMINDER", "6afa37a4d6eae3623c040922", "shop_name", "url"),
        Route("ZB_CREDIT_APPROVAL_AMOUNT_OTP", "6afa37c1753ee870a306fab4", "otp", "request_ref", "amount"),
        Route("ZB_REFUND_COMPLETED", "6afa37dcdb33daaaf00da8d2", "shop_name", "url"),
        Route("ZB_SUBSCRIPTION_EXPIRY", "6afa38007f2b997f7d068e44", "valid_until", "url"),
        Route("ZB_SUBSCRIPTION_RENEWED", "6afa2180c91b832ac203b393", "valid_until", "url")
    ];

    /// <summary>
    /// The params array becomes VariableNames as is, so a route given no names, such as
    /// ZB_PASSWORD_CHANGED, gets an empty array rather than null.
    /// </summary>
    private static SmsProviderRouteDto Route(string code, string id, params string[] variables) => new()
    {
        Code = code,
        ProviderTemplateId = id,
        VariableNames = variables
    };

    /// <summary>
    /// Returns how many stored routes were filled. For example, say the config holds ZB_LOGIN_OTP
    /// with a blank ID and ZB_SALE_INVOICE with an ID already set. Only ZB_LOGIN_OTP is filled, so
    /// the result is 1. Codes absent from config.Routes are never added.
    /// </summary>
    public static int Prepare(SmsProviderConfigDto config)
    {
        if (config.Provider != "MSG91") throw new System.InvalidOperationException("Select MSG91 before preparing its mappings.");
        var changed = 0;
        foreach (var approved in Routes)
        {
            // SingleOrDefault throws if config.Routes holds the same code twice.
            var stored = config.Routes.SingleOrDefault(x => x.Code == approved.Code);
            if (stored is null || !string.IsNullOrWhiteSpace(stored.ProviderTemplateId)) continue;
            stored.ProviderTemplateId = approved.ProviderTemplateId;
            stored.VariableNames = approved.VariableNames;
            // Filled routes are left disabled, so preparing mappings never switches sending on by
            // itself.
            stored.Enabled = false;
            changed++;
        }
        return changed;
    }
}
