/*
 * Relative API paths for each server area, kept as compile-time string constants. Because none of
 * them starts with a slash, a path combined with a base address that ends in a slash is appended
 * to that base's path rather than replacing it.
 */
namespace POS.Shared.Constants;

public static class ApiRoutes
{
    public const string Dashboard = "api/dashboard";
    public const string Categories = "api/categories";
    public const string Customers = "api/customers";
    public const string Products = "api/products";
    public const string Invoices = "api/invoices";
    public const string ParkedBills = "api/parked-bills";
    public const string Shifts = "api/shifts";
    public const string Inventory = "api/inventory";
    public const string Grn = "api/grn";
    public const string PurchaseOrders = "api/purchase-orders";
    public const string TableOrders = "api/table-orders";
    public const string DigitalMenus = "api/digital-menus";
    public const string PrintJobs = "api/print-jobs";
    public const string OperatingExpenses = "api/operating-expenses";
    public const string Jobsheets = "api/jobsheets";
    public const string CustomOrders = "api/custom-orders";
    public const string FinancialAccounts = "api/financial-accounts";
    public const string PaymentProviders = "api/payment-providers";
    public const string OwnerAdmin = "api/owner-admin";
    public const string CaptainSync = "api/captain-sync";
    public const string SuperAdmin = "api/super-admin";
    public const string Auth = "api/auth";
    public const string Workspace = "api/workspace";
    public const string RetailInventory = "api/retail-inventory";
    public const string OutletHub = "api/outlet-hub";
    public const string OutletSync = "api/outlet-sync";
    /// <summary>
    /// This differs from OutletHub only by the trailing s, so the two must not be swapped.
    /// </summary>
    public const string OutletHubManagement = "api/outlet-hubs";
    public const string DeviceSessions = "api/device-sessions";
    public const string Subscriptions = "api/subscriptions";
    /// <summary>
    /// Unlike every other constant here, this one is a name and not a route, so it should never be
    /// joined to a base address.
    /// </summary>
    public const string HttpClientName = "POS.Api";
}
