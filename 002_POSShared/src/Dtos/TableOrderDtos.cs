/*
 * Defines the data shapes for table orders. They cover a table summary with its active order, the
 * full order, the write payload used to create or update an order, a queue entry for digital
 * orders, and order line items. The Upsert types carry only the values a caller sends. The read
 * types add identifiers, display names, outlet and table details, and timestamps. The types have
 * no behavior, just mutable properties. When a caller leaves a field unset, string defaults such
 * as "POS", "Dine In", "Counter Desk" and "Regular" fill it.
 */
using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

public class DiningTableDto
{
    public int Id { get; set; }
    /// <summary>
    /// Nullable, so a table can be represented without a linked order.
    /// </summary>
    public int? ActiveOrderId { get; set; }
    public int OutletId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Section { get; set; } = string.Empty;
    public POS.Shared.Enums.DiningTableStatus Status { get; set; }
    public int GuestCount { get; set; }
    /// <summary>
    /// Holds a precomputed whole-minute count, not a timestamp, so it is only as current as when it
    /// was filled.
    /// </summary>
    public int ElapsedMinutes { get; set; }
    public decimal Total { get; set; }
    public string? Token { get; set; }
    /// <summary>
    /// Defaults to "POS" here and on TableOrderDto, while DigitalOrderQueueItemDto defaults its
    /// source to "QR".
    /// </summary>
    public string OrderSource { get; set; } = "POS";
    /// <summary>
    /// Empty by default here, whereas the queue item starts at "New".
    /// </summary>
    public string ExternalOrderStatus { get; set; } = string.Empty;
    public bool HasQrOrder { get; set; }
    public DateTime? AcceptedAt { get; set; }
    public DateTime? RejectedAt { get; set; }
    /// <summary>
    /// Initialized to an empty list, so readers see no items rather than null unless a caller
    /// assigns null.
    /// </summary>
    public List<TableOrderItemDto> Items { get; set; } = new();
}

public class TableOrderDto
{
    public int Id { get; set; }
    public int DiningTableId { get; set; }
    public int OutletId { get; set; }
    public string OutletName { get; set; } = string.Empty;
    public string TableCode { get; set; } = string.Empty;
    public string TableSection { get; set; } = string.Empty;
    public int? CustomerId { get; set; }
    public string Token { get; set; } = string.Empty;
    public string ServiceMode { get; set; } = "Dine In";
    public int? AssignedStaffUserId { get; set; }
    public string? AssignedStaffName { get; set; }
    /// <summary>
    /// AssignedTo and AssignedRole both default to "Counter Desk" when no staff assignment is
    /// given.
    /// </summary>
    public string AssignedTo { get; set; } = "Counter Desk";
    public string AssignedRole { get; set; } = "Counter Desk";
    public decimal Discount { get; set; }
    public decimal Tax { get; set; }
    public decimal AmountPaid { get; set; }
    public bool IsSalesReturn { get; set; }
    public string OrderSource { get; set; } = "POS";
    public string ExternalOrderStatus { get; set; } = string.Empty;
    public DateTime? AcceptedAt { get; set; }
    public DateTime? RejectedAt { get; set; }
    public DateTime StartedAt { get; set; }
    public List<TableOrderItemDto> Items { get; set; } = new();
}

/// <summary>
/// Unlike TableOrderDto, this has no Id, table, outlet, token, order source or timestamps. It holds
/// only the order's customer, assignment, money fields, return flag and items.
/// </summary>
public class UpsertTableOrderDto
{
    public int? CustomerId { get; set; }
    public string ServiceMode { get; set; } = "Dine In";

    public int? AssignedStaffUserId { get; set; }
    public string? AssignedStaffName { get; set; }
    public string AssignedTo { get; set; } = "Counter Desk";
    public string AssignedRole { get; set; } = "Counter Desk";

    public decimal Discount { get; set; }
    public decimal Tax { get; set; }
    public decimal AmountPaid { get; set; }
    public bool IsSalesReturn { get; set; }
    public List<UpsertTableOrderItemDto> Items { get; set; } = new();
}

public class UpsertTableOrderItemDto
{
    /// <summary>
    /// SourceOrderId is nullable, and SourceToken and Source default to empty strings, so an item
    /// can be sent without any origin information.
    /// </summary>
    public int? SourceOrderId { get; set; }
    public string SourceToken { get; set; } = string.Empty;
    public string Source { get; set; } = string.Empty;
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    /// <summary>
    /// Quantity is an int, so fractional quantities cannot be expressed on an order line.
    /// </summary>
    public int Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    /// <summary>
    /// Defaults to "Regular" when the caller sends no note.
    /// </summary>
    public string Note { get; set; } = "Regular";
}

public class DigitalOrderQueueItemDto
{
    public int Id { get; set; }
    public int OutletId { get; set; }
    public string TableCode { get; set; } = string.Empty;
    public string TableSection { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public string OrderSource { get; set; } = "QR";
    public string ExternalOrderStatus { get; set; } = "New";
    public string AssignedTo { get; set; } = string.Empty;
    /// <summary>
    /// ItemCount and Total are stored values, not computed from Items. They keep whatever was set
    /// even if Items is left empty.
    /// </summary>
    public int ItemCount { get; set; }
    public decimal Total { get; set; }
    public DateTime StartedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public DateTime? AcceptedAt { get; set; }
    public DateTime? RejectedAt { get; set; }
    public DateTime? ClosedAt { get; set; }
    public List<TableOrderItemDto> Items { get; set; } = new();
}

/// <summary>
/// Read side of Entities.TableOrderItem, with display names and the Source fields of
/// UpsertTableOrderItemDto.
/// </summary>
public class TableOrderItemDto
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public string VariantName { get; set; } = string.Empty;
    public int Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    public string Note { get; set; } = "Regular";
    public string Source { get; set; } = string.Empty;
    public string SourceToken { get; set; } = string.Empty;
}
