/*
 * Holds mobile announcements under one setting key and provides the rules to pick the visible ones
 * and to accept an edited list. Active filters and orders the items at a given moment, and
 * Validate throws on the first rule that is broken.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace POS.Shared.Dtos;
public sealed record MobileAnnouncementDto(Guid Id, string Title, string Body, string Kind, DateTimeOffset PublishAtUtc, DateTimeOffset? ExpiresAtUtc, bool Enabled = true);
public sealed class MobileAnnouncementConfiguration { public Guid Revision { get; set; } public List<MobileAnnouncementDto> Items { get; set; } = []; }
public static class MobileAnnouncementPolicy
{
    public const string SettingKey = "Platform.MobileAnnouncements.v1";
    /// <summary>
    /// Expiry is exclusive and publish time is inclusive. An item published at 10:00 that expires
    /// at 12:00 is shown from 10:00 and is gone at 12:00. The newest item comes first, and Id
    /// settles ties.
    /// </summary>
    public static List<MobileAnnouncementDto> Active(IEnumerable<MobileAnnouncementDto> items, DateTimeOffset now) => items.Where(x => x.Enabled && x.PublishAtUtc <= now && (x.ExpiresAtUtc == null || x.ExpiresAtUtc > now)).OrderByDescending(x => x.PublishAtUtc).ThenBy(x => x.Id).ToList();
    public static void Validate(IReadOnlyCollection<MobileAnnouncementDto> items)
    {
        if (items.Count > 50 || items.Select(x => x.Id).Distinct().Count() != items.Count) throw new ArgumentException("Keep at most 50 announcements, each with a unique identity.");
        // When ExpiresAtUtc is null, the lifted comparison returns false, so an open-ended item
        // passes. An unset PublishAtUtc equals default and is rejected.
        foreach (var item in items) if (item.Id == Guid.Empty || string.IsNullOrWhiteSpace(item.Title) || item.Title.Length > 80 || string.IsNullOrWhiteSpace(item.Body) || item.Body.Length > 1000 || item.Kind is not ("News" or "Offer") || item.PublishAtUtc == default || item.ExpiresAtUtc <= item.PublishAtUtc) throw new ArgumentException("Enter a title (80 characters), message (1000 characters), News/Offer type and valid publication/expiry dates.");
    }
}
