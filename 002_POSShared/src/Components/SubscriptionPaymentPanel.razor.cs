/*
 * Runs a tenant's subscription payment flow against the payments API. Load fetches the billing
 * status and payment list, and it also fetches one requested checkout the first time its id is
 * seen. Every user action goes through Run, which lets only one action run at a time and turns
 * expected failures into _error. Most actions end by calling Load again so the list stays current.
 * _operation is sent with each new checkout request and is replaced only when the tenant changes
 * or a checkout is cancelled. If an ISubscriptionPortalLauncher is registered, Prepare and Pay
 * open the portal URL instead of using the API and JS checkout.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using POS.Shared.Dtos;
using POS.Shared.Services;
namespace POS.Shared.Components;
/// <summary>Customer subscription-payment panel.</summary>
public partial class SubscriptionPaymentPanel:IAsyncDisposable
{
 [Inject] private IServiceProvider? ServiceProvider{get;set;}
 [Parameter] public int? ClientTenantId{get;set;}
 [Parameter] public SubscriptionPlanDto? Plan{get;set;}
 [Parameter] public string Cycle{get;set;}="Annual";
 /// <summary>
 /// Resolved again on each access. A null result means no launcher is registered, and the in-page
 /// checkout is used.
 /// </summary>
 private ISubscriptionPortalLauncher? ExternalLauncher=>ServiceProvider?.GetService(typeof(ISubscriptionPortalLauncher))as ISubscriptionPortalLauncher;
 [Parameter] public EventCallback Updated{get;set;}
 [Parameter] public Guid? RequestedCheckoutId{get;set;}
 [Inject] private IJSRuntime JS{get;set;}=default!;
 [Inject] private IClientAuthService Auth{get;set;}=default!;
 [Inject] private IHttpClientFactory Clients{get;set;}=default!;
 private const string LockIcon="<g fill=\"none\"><path d=\"M0 0h24v24H0V0z\"/><path d=\"M0 0h24v24H0V0z\" opacity=\".87\"/></g><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zM9 6c0-1.66 1.34-3 3-3s3 1.34 3 3v2H9V6zm9 14H6V10h12v10zm-6-3c1.1 0 2-.9 2-2s-.9-2-2-2-2 .9-2 2 .9 2 2 2z\"/>";
 private const string ReceiptIcon="<path d=\"M0,0h24v24H0V0z\" fill=\"none\"/><g><path d=\"M19.5,3.5L18,2l-1.5,1.5L15,2l-1.5,1.5L12,2l-1.5,1.5L9,2L7.5,3.5L6,2v14H3v3c0,1.66,1.34,3,3,3h12c1.66,0,3-1.34,3-3V2 L19.5,3.5z M15,20H6c-0.55,0-1-0.45-1-1v-1h10V20z M19,19c0,0.55-0.45,1-1,1s-1-0.45-1-1v-3H8V5h11V19z\"/><rect height=\"2\" width=\"6\" x=\"9\" y=\"7\"/><rect height=\"2\" width=\"2\" x=\"16\" y=\"7\"/><rect height=\"2\" width=\"6\" x=\"9\" y=\"10\"/><rect height=\"2\" width=\"2\" x=\"16\" y=\"10\"/></g>";
 private const string DevicesIcon="<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 6h18V4H4c-1.1 0-2 .9-2 2v11H0v3h14v-3H4V6zm19 2h-6c-.55 0-1 .45-1 1v10c0 .55.45 1 1 1h6c.55 0 1-.45 1-1V9c0-.55-.45-1-1-1zm-1 9h-4v-7h4v7z\"/>";
 private const string PlanIcon="<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M9.68,13.69L12,11.93l2.31,1.76l-0.88-2.85L15.75,9h-2.84L12,6.19L11.09,9H8.25l2.31,1.84L9.68,13.69z M20,10 c0-4.42-3.58-8-8-8s-8,3.58-8,8c0,2.03,0.76,3.87,2,5.28V23l6-2l6,2v-7.72C19.24,13.87,20,12.03,20,10z M12,4c3.31,0,6,2.69,6,6 s-2.69,6-6,6s-6-2.69-6-6S8.69,4,12,4z M12,19l-4,1.02v-3.1C9.18,17.6,10.54,18,12,18s2.82-0.4,4-1.08v3.1L12,19z\"/>";
 private const string PayIcon="<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2zm-6 9c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2zm3.1-9H8.9V6c0-1.71 1.39-3.1 3.1-3.1 1.71 0 3.1 1.39 3.1 3.1v2z\"/>";
 private const string VerifiedIcon="<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 1L3 5v6c0 5.55 3.84 10.74 9 12 5.16-1.26 9-6.45 9-12V5l-9-4zm-2 16l-4-4 1.41-1.41L10 14.17l6.59-6.59L18 9l-8 8z\"/>";
 /// <summary>
 /// The tenant whose state was last loaded. OnParametersSetAsync compares it with ClientTenantId to
 /// decide whether to reset the form.
 /// </summary>
 private int? _loadedTenant;
 /// <summary>
 /// Load compares RequestedCheckoutId with this value, so each distinct requested id is fetched
 /// only once rather than on every refresh.
 /// </summary>
 private Guid? _requestedLoaded;
 private bool _historyOnly;
 private SubscriptionBillingAddress _location=new();
 private SubscriptionBillingStatus _status=new();
 /// <summary>
 /// _operation stays the same across repeated Prepare calls, so a retried checkout request carries
 /// the same OperationId. _busy is the gate that Run checks.
 /// </summary>
 private SubscriptionCheckoutDto? _checkout;private bool _busy;private Guid _operation=Guid.NewGuid();private bool _isAdmin;
 private string _billingName="";private string _address="";private string _country="India";private string _state="";
 private string _gstin="";private string _email="";private string _mobile="";private string _error="";private string _progress="Checking payment status…";
 /// <summary>
 /// Holds the payment reference text for each checkout id, used by Reconcile and Recover. Load adds
 /// entries with TryAdd, so text the user has already typed survives a refresh.
 /// </summary>
 private readonly Dictionary<Guid,string> _references=[];private IJSObjectReference? _module;
 /// <summary>
 /// The whole location is kept because Prepare also sends its country code, state code and city.
 /// </summary>
 private void LocationChanged(SubscriptionBillingAddress value){
  _location=value;
  _country=value.Country;
  _state=value.State;
 }
 /// <summary>
 /// "Monthly" and "Quarterly" select their own prices, and any other Cycle value uses the annual
 /// price. A missing price or plan gives 0; for example, Cycle "Weekly" with no AnnualPrice gives
 /// 0.
 /// </summary>
 private decimal CatalogPrice=>Plan is null?0:Cycle switch{"Monthly"=>Plan.MonthlyPrice??0,"Quarterly"=>Plan.QuarterlyPrice??0,_=>Plan.AnnualPrice??0};
 private void ShowHistory(){_checkout=null;_historyOnly=true;}
 /// <summary>
 /// For example, " +91 (98) 765-4321 " becomes "+91987654321" after trimming and removing spaces,
 /// hyphens and parentheses.
 /// </summary>
 private string NormalizedMobile=>_mobile.Trim().Replace(" ","").Replace("-","").Replace("(","").Replace(")","");
 private bool ValidContact=>SubscriptionBillingContact.IsValid(_email.Trim(),NormalizedMobile);
 /// <summary>
 /// The reset runs when the tenant changes or when the status has no message yet. Every billing
 /// field, the references, the selected checkout and the operation id are cleared before reloading.
 /// SuperAdmin users get a blank billing name, while other users start with their client name.
 /// </summary>
 protected override async Task OnParametersSetAsync(){if(_loadedTenant!=ClientTenantId||_status.Message.Length==0){var user=await Auth.GetCurrentUserAsync();_isAdmin=user?.UserType.Equals("SuperAdmin",StringComparison.OrdinalIgnoreCase)==true;_billingName=_isAdmin?"":user?.ClientName??"";_address="";_country="India";_state="";_gstin="";_email="";_mobile="";_references.Clear();_loadedTenant=ClientTenantId;_requestedLoaded=null;_historyOnly=false;_location=new();_checkout=null;_operation=Guid.NewGuid();await Refresh();}}
 private async Task<HttpClient> Client()=>await ApiClientHelper.CreateAuthorizedClientAsync(Clients,Auth);
 /// <summary>
 /// The response is disposed on both success and failure. A non-success status throws a friendly
 /// error before the body is read.
 /// </summary>
 private static async Task<T> Read<T>(HttpResponseMessage response){using(response){await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response,"Subscription payment could not be completed.");return (await response.Content.ReadFromJsonAsync<T>())!;}}
 /// <summary>
 /// While an action is running, any new call returns immediately and is dropped, not queued. Only
 /// the listed exception types become _error; other exceptions propagate, and finally still clears
 /// _busy. A JSException is shown with a fixed browser hint instead of its own message.
 /// </summary>
 private async Task Run(string progress,Func<Task> work){if(_busy)return;_busy=true;_progress=progress;_error="";try{await work();}catch(Exception ex)when(ex is HttpRequestException or InvalidOperationException or POS.Shared.Exceptions.BusinessRuleException or JSException or TaskCanceledException){_error=ex is JSException?"Checkout could not open. Allow secure checkout in your browser and try again.":ex.Message;}finally{_busy=false;}}
 private async Task Load(){using var client=await Client();
  // When no tenant id is set, the query string is left out.
  var query=ClientTenantId.HasValue?$"?clientTenantId={ClientTenantId}":"";
  _status=await Read<SubscriptionBillingStatus>(await client.GetAsync($"api/subscriptions/payments{query}"));
  foreach(var payment in _status.Payments)_references.TryAdd(payment.Id,"");
  // The requested checkout is shown only when a requested id is set and has not been loaded
  // already.
  if(RequestedCheckoutId.HasValue&&_requestedLoaded!=RequestedCheckoutId){
   _checkout=await Read<SubscriptionCheckoutDto>(await client.GetAsync($"api/subscriptions/payments/{RequestedCheckoutId.Value}{query}"));
   _requestedLoaded=RequestedCheckoutId;
  }
 }
 private Task Refresh()=>Run("Checking payment status…",Load);
 private Task Prepare()=>Run("Preparing your secure order…",async()=>{
  // The portal path returns before contact validation, so invalid contact details do not block it.
  if(ExternalLauncher is not null){await ExternalLauncher.OpenAsync(_status.PortalUrl);return;}
  using var client=await Client();
  // Validation happens before any request, so an invalid email or mobile sends nothing.
  if(!ValidContact)throw new InvalidOperationException("Enter a valid billing email and mobile number with country code.");
  _checkout=await Read<SubscriptionCheckoutDto>(await client.PostAsJsonAsync("api/subscriptions/payments/checkout",new SubscriptionCheckoutRequest{
   ClientTenantId=ClientTenantId,OperationId=_operation,PlanCode=Plan!.Code,BillingCycle=Cycle,
   BillingName=_billingName,BillingAddress=_address,BillingCountry=_country,BillingState=_state,
   BillingGstin=_gstin,BillingEmail=_email.Trim(),BillingMobile=NormalizedMobile,
   BillingCountryCode=_location.CountryCode,BillingStateCode=_location.StateCode,BillingCity=_location.City}));
  // Reloads so the new checkout appears in the payment list.
  await Load();});
 private Task SaveProfile()=>Run("Saving registered billing details…",async()=>{using var client=await Client();
  _status.Profile=await Read<SubscriptionBillingProfile>(await client.PutAsJsonAsync("api/subscriptions/payments/billing-profile",_status.Profile));
  await Load();});
 /// <summary>
 /// The module is imported on first use and then reused. DisposeAsync releases it.
 /// </summary>
 private async Task<IJSObjectReference> Module()=>_module??=await JS.InvokeAsync<IJSObjectReference>("import","./_content/POS.Shared/subscription-checkout.js");
 private Task Pay()=>Run("Opening secure Razorpay checkout…",async()=>{if(_checkout is null)return;
  if(ExternalLauncher is not null){await ExternalLauncher.OpenAsync(_status.PortalUrl);return;}
  // The 30-minute limit applies to the JS call. If it elapses, the cancellation surfaces as a
  // TaskCanceledException, which Run catches.
  var result=await(await Module()).InvokeAsync<CheckoutResponse>("openCheckout",TimeSpan.FromMinutes(30),_checkout);
  if(result.Cancelled)return;
  // Re-renders now so the verifying message shows while the confirm request is still pending.
  _progress="Verifying captured payment…";await InvokeAsync(StateHasChanged);
  using var client=await Client();
  _checkout=await Read<SubscriptionCheckoutDto>(await client.PostAsJsonAsync("api/subscriptions/payments/confirm",new SubscriptionPaymentConfirmation{ClientTenantId=ClientTenantId,CheckoutId=_checkout.Id,PaymentId=result.PaymentId,Signature=result.Signature}));
  // The parent is notified only after the confirm request and the reload both succeed.
  await Load();await Updated.InvokeAsync();});
 /// <summary>
 /// Selects the payment as the current checkout without sending a request.
 /// </summary>
 private void Resume(SubscriptionCheckoutDto payment)=>_checkout=payment;
 private Task Reconcile(SubscriptionCheckoutDto payment)=>Run("Verifying the payment with Razorpay…",async()=>{using var client=await Client();
  // Sends the reference text the user entered for this payment, trimmed.
  _checkout=await Read<SubscriptionCheckoutDto>(await client.PostAsJsonAsync("api/subscriptions/payments/reconcile",new SubscriptionPaymentConfirmation{CheckoutId=payment.Id,ClientTenantId=ClientTenantId,PaymentId=_references[payment.Id].Trim()}));
  await Load();await Updated.InvokeAsync();});
 private Task RetryVerifiedPayment(SubscriptionCheckoutDto payment)
 {
  // Replaces the entered text with the payment id already on record, and Reconcile sends that
  // value.
  _references[payment.Id]=payment.PaymentId;
  return Reconcile(payment);
 }
 private Task Recover(SubscriptionCheckoutDto payment)=>Run("Recovering the verified provider order…",async()=>{using var client=await Client();
  // The trimmed reference is posted as the whole JSON body.
  _checkout=await Read<SubscriptionCheckoutDto>(await client.PostAsJsonAsync($"api/subscriptions/payments/{payment.Id}/recover-order?clientTenantId={ClientTenantId}",_references[payment.Id].Trim()));
  await Load();});
 private Task Cancel(SubscriptionCheckoutDto payment)=>Run("Cancelling this checkout…",async()=>{using var client=await Client();
  var query=ClientTenantId.HasValue?$"?clientTenantId={ClientTenantId}":"";
  using var response=await client.PostAsync($"api/subscriptions/payments/{payment.Id}/cancel{query}",null);
  // A new operation id is created so the next Prepare counts as a separate checkout attempt.
  await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);_checkout=null;_operation=Guid.NewGuid();await Load();});
 private Task Receipt(SubscriptionCheckoutDto payment,bool pdf)=>Run("Preparing your invoice…",async()=>{using var client=await Client();
  var query=ClientTenantId.HasValue?$"?clientTenantId={ClientTenantId}":"";
  using var response=await client.GetAsync($"api/subscriptions/payments/{payment.Id}/{(pdf?"invoice.pdf":"receipt")}{query}");
  await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);
  // The file is named after the invoice number, or after the receipt number when the invoice
  // number is empty.
  var name=payment.InvoiceNumber.Length==0?payment.ReceiptNumber:payment.InvoiceNumber;
  // The PDF bytes are passed to the JS module as base64.
  if(pdf){var module=await Module();var bytes=await response.Content.ReadAsByteArrayAsync();await module.InvokeVoidAsync("downloadPdf",Convert.ToBase64String(bytes),name);return;}
  var js=await Module();var html=await response.Content.ReadAsStringAsync();await js.InvokeVoidAsync("downloadReceipt",html,name);});
 private static string Money(decimal value,string currency)=>CurrencyDisplayService.FormatAmount(value,currency);
 /// <summary>
 /// Any status not listed here, including an empty one, is shown as "Preparing order".
 /// </summary>
 private static string StatusLabel(SubscriptionCheckoutDto row)=>row.Status switch{"Activated"=>"Paid · Active","Ready"=>"Awaiting payment","CreationUnknown"=>"Verification needed","ReviewRequired"=>"Paid · Support review","Refunded"=>"Refund recorded",_=>"Preparing order"};
 /// <summary>
 /// The result returned by the JS openCheckout call. When Cancelled is true, Pay stops without
 /// confirming.
 /// </summary>
 public sealed class CheckoutResponse{public bool Cancelled{get;set;}public string PaymentId{get;set;}="";public string Signature{get;set;}="";}
 /// <summary>
 /// A JSDisconnectedException is ignored because the JS side may already be gone at dispose time.
 /// </summary>
 public async ValueTask DisposeAsync(){if(_module is not null){try{await _module.DisposeAsync();}catch(JSDisconnectedException){}}}
}
