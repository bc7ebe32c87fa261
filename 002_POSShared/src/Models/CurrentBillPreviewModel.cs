/*
 * Data shape for previewing the bill currently being built: header details, money totals and a
 * list of per-line entries. Header strings start with placeholder text or empty strings, so a
 * freshly created preview can be shown before every field is filled. The model computes and checks
 * nothing, so its totals are only as consistent as the code that sets them.
 */
namespace POS.Shared.Models;

public sealed class CurrentBillPreviewModel
{
    public string BrandName { get; set; } = "GaldaNo";

    public string OutletName { get; set; } = string.Empty;

    public string CustomerName { get; set; } = "Walk-in Customer";

    public string ServiceMode { get; set; } = string.Empty;

    public string TableCode { get; set; } = string.Empty;

    public string Token { get; set; } = "Pending";

    public string CounterName { get; set; } = string.Empty;

    public string PaymentMethod { get; set; } = string.Empty;

    /// <summary>
    /// Taken from the local clock when the object is constructed, so it records creation time
    /// unless reassigned.
    /// </summary>
    public DateTime PreviewedAt { get; set; } = DateTime.Now;

    public int ItemCount { get; set; }

    public int LineCount { get; set; }

    public decimal SubTotal { get; set; }

    public decimal Discount { get; set; }

    public decimal Tax { get; set; }

    public decimal GrandTotal { get; set; }

    public decimal AmountPaid { get; set; }

    public decimal BalanceDue { get; set; }

    public bool GstEnabled { get; set; }

    /// <summary>
    /// Starts as an empty list so lines can be added without a null check; ItemCount and LineCount
    /// are plain fields and do not follow this list.
    /// </summary>
    public List<CurrentBillPreviewItemModel> Items { get; set; } = [];
}

public sealed class CurrentBillPreviewItemModel
{
    public string Name { get; set; } = string.Empty;

    public string Note { get; set; } = string.Empty;

    public int Quantity { get; set; }

    public string Source { get; set; } = string.Empty;

    public decimal UnitPrice { get; set; }

    public decimal TaxRate { get; set; }

    public decimal TaxAmount { get; set; }

    public decimal LineTotal { get; set; }
}
