/*
 * Lets a SuperAdmin view and edit the mobile announcement schedule. On initialization, Load
 * fetches the configuration through the API client and copies its items into mutable Editor rows.
 * Save turns the rows back into DTOs and sends them with the stored revision. Both methods set
 * _loading for the duration of the call and report failures through _status.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

using POS.Shared.Dtos;
using POS.Shared.Services;

namespace POS.Shared.Components.Pages;

[Authorize(Roles = "SuperAdmin")]
[Route("/platform/mobile-announcements")]
public partial class MobileAnnouncementsPage
{
    [Inject] private MobileAnnouncementsApiClient Announcements { get; set; } = null!;

    /// <summary>
    /// Revision from the last successful load or save, sent back unchanged with the next save.
    /// </summary>
    private Guid _revision;
    private bool _loading;
    private string _status = "";
    private List<Editor> _items = [];
    protected override Task OnInitializedAsync() => Load();
    private void Add() => _items.Add(new Editor());

    private async Task Load()
    {
        _loading = true;
        try
        {
            ApiResult<MobileAnnouncementConfiguration> result = await Announcements.ConfigurationAsync();
            if (!result.IsSuccess || result.Data is null)
            {
                // On failure, the existing _items and _revision are left untouched, so earlier
                // edits stay on screen.
                _status = result.ErrorMessage ?? "Could not load announcements.";
                return;
            }
            _revision = result.Data.Revision;
            _items = result.Data.Items.Select(x => new Editor
            {
                Id = x.Id,
                Title = x.Title,
                Body = x.Body,
                Kind = x.Kind,
                Publish = x.PublishAtUtc.UtcDateTime,
                Expires = x.ExpiresAtUtc?.UtcDateTime,
                Enabled = x.Enabled
            }).ToList();
            _status = "";
        }
        finally { _loading = false; }
    }

    private async Task Save()
    {
        _loading = true;
        try
        {
            // Publish and Expires are marked as UTC without conversion, which matches the
            // UtcDateTime values Load copied into them.
            MobileAnnouncementConfiguration request = new()
            {
                Revision = _revision,
                Items = _items.Select(x => new MobileAnnouncementDto(
                    x.Id,
                    x.Title,
                    x.Body,
                    x.Kind,
                    new DateTimeOffset(DateTime.SpecifyKind(x.Publish, DateTimeKind.Utc)),
                    x.Expires is null ? null : new DateTimeOffset(DateTime.SpecifyKind(x.Expires.Value, DateTimeKind.Utc)),
                    x.Enabled)).ToList()
            };
            ApiResult<MobileAnnouncementConfiguration> result = await Announcements.SaveAsync(request);
            // The revision only advances when the server returns data, so a failed save keeps the
            // previous revision for a retry.
            if (result.IsSuccess && result.Data is not null) _revision = result.Data.Revision;
            _status = result.IsSuccess ? "Schedule saved. Paired Hubs receive it through configuration sync." : result.ErrorMessage ?? "Could not save schedule.";
        }
        finally { _loading = false; }
    }

    private sealed class Editor
    {
        /// <summary>
        /// Rows created by Add get a fresh Id here, so every DTO sent by Save carries one.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Title { get; set; } = "";
        public string Body { get; set; } = "";
        public string Kind { get; set; } = "News";
        public DateTime Publish { get; set; } = DateTime.UtcNow;
        public DateTime? Expires { get; set; }
        public bool Enabled { get; set; } = true;
    }
}
