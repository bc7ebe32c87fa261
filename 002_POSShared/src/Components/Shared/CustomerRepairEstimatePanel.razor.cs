/*
 * Shows a jobsheet's repair estimate and lets staff publish a draft or review customer responses
 * through the links API client. A version counter ties each reply to the request that started it,
 * so a reply arriving after a newer Load or Review is dropped.
 */
using Microsoft.AspNetCore.Components;
using POS.Shared.Dtos;
using POS.Shared.Services;
namespace POS.Shared.Components.Shared;
public partial class CustomerRepairEstimatePanel : ComponentBase
{
 [Parameter] public int JobsheetId { get; set; }
 [Parameter] public string Status { get; set; } = "";
 [Inject] private CustomerLinksApiClient Api { get; set; } = default!;
 private int _id; private int _version; private bool _busy;
 private CustomerRepairEstimateDto? _current;
 private List<CustomerEstimateResponseReviewDto>? _responses;
 private string _message = ""; private CustomerRepairEstimateDto _draft=new();
 protected override async Task OnParametersSetAsync()
 { if (_id != JobsheetId) { _id=JobsheetId; _draft=new(); _responses=null; await Load(); } }
 private async Task Review()
 { if (_busy) return; int version=++_version; _busy=true; var r=await Api.ReviewEstimateResponsesAsync(JobsheetId); if(version!=_version) return; _responses=r.Data; _message=r.ErrorMessage ?? ""; _busy=false; }
 private async Task Load()
 { int version=++_version; _busy=true; var r=await Api.EstimateAsync(JobsheetId); if(version!=_version) return; _current=r.Data; _message=r.ErrorMessage ?? ""; _busy=false; }
 /// <summary>
 /// The success message is set after Load finishes, so it replaces whatever message Load left.
 /// </summary>
 private async Task Publish() { if (_busy) return; int version=_version; _busy=true; var r=await Api.PublishEstimateAsync(JobsheetId,_draft); if(version!=_version) return; _busy=false; if(r.IsSuccess){await Load();_message="Published. Ask the customer to open their existing short link and verify their mobile.";} else {_message=r.ErrorMessage ?? "Unable to publish.";} }
}
