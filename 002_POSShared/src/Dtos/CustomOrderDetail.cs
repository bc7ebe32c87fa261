using System;
using System.Collections.Generic;

namespace POS.Shared.Dtos;

/// <summary>
/// Full details of a custom order, including its timeline, the customer's
/// reference photos and the payments recorded against it.
/// </summary>
public sealed record CustomOrderDetail(
    string Occasion, string Shape, string Finish, string DietaryNotes,
    string ColourPalette, string ProofStatus,
    string DeliveryAddress, string DeliveryRecipient, string DeliveryMobile,
    string Instructions, string InvoiceNumber,
    IReadOnlyList<CustomOrderTimelineItem> Timeline,
    DateTime UpdatedAtUtc = default,
    System.Guid CustomerToken = default,
    decimal Subtotal = 0m,
    decimal AdvanceRequired = 0m,
    decimal DeliveryFee = 0m,
    int? ProductId = null,
    string AssignedTo = "",
    string DeliveryPartner = "",
    string TrackingReference = "",
    string DeliveryWindow = "",
    IReadOnlyList<CustomOrderPhoto>? Photos = null,
    IReadOnlyList<CustomOrderReceipt>? Payments = null,
    int MaxPhotos = 4,
    int MaxOriginalPhotoMb = 3);
