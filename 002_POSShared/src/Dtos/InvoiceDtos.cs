/*
 * Shapes for creating an invoice, collecting a payment against it, quoting a counter checkout,
 * listing invoices and showing one invoice in detail with its items and payments. The detail type
 * flattens customer, place-of-supply, tax-split, payment and sales-return fields onto one object
 * rather than nesting them.
 */
using System;
using System.Collections.Generic;
using POS.Shared.Enums;

namespace POS.Shared.Dtos;

public class CreateInvoiceDto
{
    /// <summary>
    /// Guid.NewGuid() runs for each instance, so a retry must reuse the same object, or copy its
    /// CommandId, to keep the same id; a newly built request gets a different one.
    /// </summary>
    public Guid CommandId { get; set; } = Guid.NewGuid();
    public int OutletId { get; set; }
    public DateTime InvoiceDate { get; set; }
}

public class CollectInvoicePaymentDto
{
    public Guid CommandId { get; set; } = Guid.NewGuid();
    /// <summary>
    /// Defaults to Cash, so an instance that never sets Method reports a cash payment.
    /// </summary>
    public PaymentMethod Method { get; set; } = PaymentMethod.Cash;
    public decimal Amount { get; set; }
    public string ReferenceNumber { get; set; } = string.Empty;
}

public class CounterCheckoutQuoteRequest
{
    public int OutletId { get; set; }
    public string CouponCode { get; set; } = string.Empty;
}

public class CounterCheckoutQuote
{
    public decimal SubTotal { get; set; }
    public decimal Discount { get; set; }
    public decimal Tax { get; set; }
    public decimal GrandTotal { get; set; }
}

public class InvoiceAccountingReadinessDto
{
}

public class InvoiceListDto
{
    public int Id { get; set; }
    public string InvoiceNumber { get; set; } = string.Empty;
    public DateTime InvoiceDate { get; set; }
    public string CustomerName { get; set; } = string.Empty;
    public decimal GrandTotal { get; set; }
    /// <summary>
    /// Defaults to Pending, so a list row that never sets PaymentStatus shows as pending.
    /// </summary>
    public PaymentStatus PaymentStatus { get; set; } = PaymentStatus.Pending;
}

public class InvoiceDetailDto
{
    public int Id { get; set; }
    public string InvoiceNumber { get; set; } = string.Empty;
    public DateTime InvoiceDate { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string ServiceMode { get; set; } = string.Empty;
    /// <summary>
    /// ItemCount is its own field and is not derived from Items.Count within this type.
    /// </summary>
    public int ItemCount { get; set; }
    /// <summary>
    /// Both lists start empty, so an invoice with no items or payments yields empty collections,
    /// not null.
    /// </summary>
    public List<InvoiceItemDto> Items { get; set; } = new();
    public List<InvoicePaymentDto> Payments { get; set; } = new();

    public string CustomerName { get; set; } = string.Empty;
    public string CustomerLegalName { get; set; } = string.Empty;
    public string CustomerCode { get; set; } = string.Empty;
    public string CustomerType { get; set; } = string.Empty;
    public string CustomerGstin { get; set; } = string.Empty;
    public string CustomerPhoneNumber { get; set; } = string.Empty;
    public string CustomerAlternatePhoneNumber { get; set; } = string.Empty;
    public string CustomerContactPerson { get; set; } = string.Empty;
    public string CustomerEmail { get; set; } = string.Empty;
    public string CustomerVehicleNumber { get; set; } = string.Empty;
    public string CustomerAddress { get; set; } = string.Empty;
    public string CustomerBillingAddressLine2 { get; set; } = string.Empty;
    public string CustomerBillingCity { get; set; } = string.Empty;
    public string CustomerBillingState { get; set; } = string.Empty;
    public string CustomerBillingPostalCode { get; set; } = string.Empty;
    public string CustomerBillingCountry { get; set; } = string.Empty;
    public string CustomerShippingAddress { get; set; } = string.Empty;
    public string CustomerShippingCity { get; set; } = string.Empty;
    public string CustomerShippingState { get; set; } = string.Empty;
    public string CustomerShippingPostalCode { get; set; } = string.Empty;

    public string GstDocumentType { get; set; } = string.Empty;
    public string GstSupplyType { get; set; } = string.Empty;
    public int GstSchemaVersion { get; set; }
    public string PlaceOfSupply { get; set; } = string.Empty;
    public string PlaceOfSupplyStateCode { get; set; } = string.Empty;

    public decimal SubTotal { get; set; }
    public decimal Discount { get; set; }
    /// <summary>
    /// CouponCode is nullable while CouponName starts empty, so when no coupon is set, the code
    /// reads null and the name reads empty.
    /// </summary>
    public string? CouponCode { get; set; }
    public string CouponName { get; set; } = string.Empty;
    /// <summary>
    /// The component tax amounts and Tax are independent fields; this type does not tie them
    /// together or check that they add up.
    /// </summary>
    public decimal CgstAmount { get; set; }
    public decimal SgstAmount { get; set; }
    public decimal UtgstAmount { get; set; }
    public decimal IgstAmount { get; set; }
    public decimal CessAmount { get; set; }
    public decimal Tax { get; set; }
    public decimal GrandTotal { get; set; }
    public decimal PaidAmount { get; set; }
    /// <summary>
    /// BalanceDue and PaidAmount are stored values, not computed from GrandTotal here; for example,
    /// GrandTotal 500 with PaidAmount 200 reads BalanceDue 300 only if the sender set it so.
    /// </summary>
    public decimal BalanceDue { get; set; }
    public PaymentStatus PaymentStatus { get; set; } = PaymentStatus.Pending;

    /// <summary>
    /// The refund fields after this flag are nullable or start at zero or empty, so an ordinary
    /// sale can leave them unset.
    /// </summary>
    public bool IsSalesReturn { get; set; }
    public string? OriginalInvoiceNumber { get; set; }
    public decimal RefundAmount { get; set; }
    public PaymentMethod? RefundMethod { get; set; }
    public string RefundStatus { get; set; } = string.Empty;
}

public class InvoiceItemDto
{
    public string ProductCode { get; set; } = string.Empty;
    public string ProductName { get; set; } = string.Empty;
    public string VariantName { get; set; } = string.Empty;
    public string ReceiptItemName { get; set; } = string.Empty;
    public string HsnCode { get; set; } = string.Empty;
    /// <summary>
    /// An int, so a line cannot carry a fractional quantity.
    /// </summary>
    public int Quantity { get; set; }
    public string Uom { get; set; } = string.Empty;
    public decimal UnitPrice { get; set; }
    public decimal Discount { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal LineTotal { get; set; }
    /// <summary>
    /// GstType is nullable, unlike the rate and amount fields, which read 0 when unset.
    /// </summary>
    public string? GstType { get; set; }
    public decimal TaxRate { get; set; }
    public decimal TaxAmount { get; set; }
    public decimal CgstRate { get; set; }
    public decimal CgstAmount { get; set; }
    public decimal SgstRate { get; set; }
    public decimal SgstAmount { get; set; }
    public decimal UtgstRate { get; set; }
    public decimal UtgstAmount { get; set; }
    public decimal IgstRate { get; set; }
    public decimal IgstAmount { get; set; }
    public decimal CessRate { get; set; }
    public decimal CessAmount { get; set; }
}

public class InvoicePaymentDto
{
    /// <summary>
    /// Defaults to Cash, like CollectInvoicePaymentDto.Method.
    /// </summary>
    public PaymentMethod Method { get; set; } = PaymentMethod.Cash;
    public decimal Amount { get; set; }
    public string ReferenceNumber { get; set; } = string.Empty;
}
