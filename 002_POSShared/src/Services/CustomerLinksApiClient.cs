/*
 * Wraps the server's customer-link endpoints in two kinds of HTTP call: staff calls use a client
 * from ApiClientHelper.CreateAuthorizedClientAsync, and customer calls use PublicClient, which
 * clears the Authorization header and sends the grant in an X-Customer-Access header instead. A
 * customer opens a link with LandingAsync, asks for an SMS code with RequestAsync, and trades that
 * code for a grant with VerifyAsync. The grant is then passed to DetailsAsync, DecideAsync and
 * DecideOrderAsync. Each call runs inside ApiClientHelper.ExecuteAsync with a label. Publishing an
 * estimate is handed on to JobsheetsApiClient.
 */
using POS.Shared.Dtos;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
namespace POS.Shared.Services;
public sealed class CustomerLinksApiClient
{
 readonly IHttpClientFactory factory; readonly IClientAuthService auth; readonly JobsheetsApiClient jobsheets;
 public CustomerLinksApiClient(IHttpClientFactory factory, IClientAuthService auth, JobsheetsApiClient jobsheets){this.factory=factory;this.auth=auth;this.jobsheets=jobsheets;}
 /// <summary>
 /// Only the Token property is read from the identity response.
 /// </summary>
 sealed class ReviewIdentity { public Guid Token { get; set; } }
 /// <summary>
 /// Takes two requests on one client: the repair id is turned into its token, then the review list
 /// is fetched by that token. The token is formatted with "D", the hyphenated 8-4-4-4-12 form. A
 /// missing body or an empty Guid stops the call before the second request, and a null list body
 /// becomes an empty list.
 /// </summary>
 public Task<ApiResult<List<CustomerEstimateResponseReviewDto>>> ReviewEstimateResponsesAsync(int id)=>ApiClientHelper.ExecuteAsync(async()=>{using var c=await ApiClientHelper.CreateAuthorizedClientAsync(factory,auth);using var identityResponse=await c.GetAsync($"api/customer-documents/identity/repair/{id}");await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(identityResponse);var identity=await identityResponse.Content.ReadFromJsonAsync<ReviewIdentity>();if(identity==null||identity.Token==Guid.Empty)throw new InvalidOperationException("Repair identity is unavailable.");using var r=await c.GetAsync($"api/customer-links/response-review/{identity.Token:D}");await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(r);return await r.Content.ReadFromJsonAsync<List<CustomerEstimateResponseReviewDto>>()??new();},"Review customer responses");
 /// <summary>
 /// NoContent is a success status, so it passes EnsureSuccessOrThrowFriendlyAsync and is then
 /// turned into null, meaning no estimate exists.
 /// </summary>
 public Task<ApiResult<CustomerRepairEstimateDto?>> EstimateAsync(int id)=>ApiClientHelper.ExecuteAsync(async()=>{var c=await ApiClientHelper.CreateAuthorizedClientAsync(factory,auth);using var r=await c.GetAsync($"api/customer-links/estimate/{id}");await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(r);if(r.StatusCode==HttpStatusCode.NoContent)return null;return await r.Content.ReadFromJsonAsync<CustomerRepairEstimateDto>();},"Repair estimate");
 public Task<ApiResult<bool>> PublishEstimateAsync(int id,CustomerRepairEstimateDto value)=>jobsheets.PublishEstimateAsync(id,value);
 /// <summary>
 /// The link code is escaped so that it stays one path segment. For example, "a/b" becomes "a%2Fb".
 /// The grant goes in a per-request header, so the shared client's headers are left unchanged.
 /// </summary>
 public Task<ApiResult<bool>> DecideAsync(string code,string grant,CustomerEstimateDecisionDto value)=>ApiClientHelper.ExecuteAsync(async()=>{using var c=PublicClient();using var request=new HttpRequestMessage(HttpMethod.Post,"api/customer-links/public/"+Uri.EscapeDataString(code)+"/estimate-decision"){Content=JsonContent.Create(value)};request.Headers.Add("X-Customer-Access",grant);using var r=await c.SendAsync(request);await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(r);return true;},"Estimate response");
 public Task<ApiResult<CustomerPortalSettingsDto>> PortalAsync(int tenant,int outlet)=>ApiClientHelper.ExecuteAsync(async()=>await(await ApiClientHelper.CreateAuthorizedClientAsync(factory,auth)).GetFromJsonAsync<CustomerPortalSettingsDto>($"api/sms/portal/{tenant}/{outlet}"),"Customer portal");
 public Task<ApiResult<bool>> SavePortalAsync(int tenant,int outlet,CustomerPortalSettingsDto value)=>ApiClientHelper.ExecuteAsync(async()=>{using var r=await(await ApiClientHelper.CreateAuthorizedClientAsync(factory,auth)).PutAsJsonAsync($"api/sms/portal/{tenant}/{outlet}",value);await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(r);return true;},"Customer portal");
 /// <summary>
 /// NotFound is checked before the success check, so an unknown code returns null instead of going
 /// down the generic failure path.
 /// </summary>
 public Task<ApiResult<CustomerLinkLandingDto?>> LandingAsync(string code)=>ApiClientHelper.ExecuteAsync(async()=>{using var c=PublicClient();using var r=await c.GetAsync("api/customer-links/public/"+Uri.EscapeDataString(code));if(r.StatusCode==HttpStatusCode.NotFound)return null;await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(r);return await r.Content.ReadFromJsonAsync<CustomerLinkLandingDto>();},"Customer link");
 public Task<ApiResult<SmsOtpChallengeDto?>> RequestAsync(string code,string mobile)=>ApiClientHelper.ExecuteAsync(async()=>{using var c=PublicClient();using var r=await c.PostAsJsonAsync("api/customer-links/public/"+Uri.EscapeDataString(code)+"/otp",new CustomerLinkOtpRequestDto{Mobile=mobile});await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(r);return await r.Content.ReadFromJsonAsync<SmsOtpChallengeDto>();},"Verification code");
 /// <summary>
 /// Unauthorized is turned into a message about an invalid or expired code before the generic check
 /// can handle it.
 /// </summary>
 public Task<ApiResult<CustomerLinkGrantDto?>> VerifyAsync(string code,CustomerLinkVerifyDto value)=>ApiClientHelper.ExecuteAsync(async()=>{using var c=PublicClient();using var r=await c.PostAsJsonAsync("api/customer-links/public/"+Uri.EscapeDataString(code)+"/verify",value);if(r.StatusCode==HttpStatusCode.Unauthorized)throw new InvalidOperationException("The code is invalid or expired. Check the SMS or request a new code after five minutes.");await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(r);return await r.Content.ReadFromJsonAsync<CustomerLinkGrantDto>();},"Verify mobile");
 /// <summary>
 /// Unauthorized here means the grant is no longer accepted, and the message tells the customer to
 /// verify their mobile again.
 /// </summary>
 public Task<ApiResult<CustomerDocumentDto?>> DetailsAsync(string code,string grant)=>ApiClientHelper.ExecuteAsync(async()=>{using var c=PublicClient();using var request=new HttpRequestMessage(HttpMethod.Get,"api/customer-links/public/"+Uri.EscapeDataString(code)+"/details");request.Headers.Add("X-Customer-Access",grant);using var r=await c.SendAsync(request);if(r.StatusCode==HttpStatusCode.Unauthorized)throw new InvalidOperationException("This viewing session expired or the link is unavailable. Verify your mobile again.");await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(r);return await r.Content.ReadFromJsonAsync<CustomerDocumentDto>();},"Customer document");
 public Task<ApiResult<List<CustomerLinkManagedDto>?>> ManagedAsync(int tenant)=>ApiClientHelper.ExecuteAsync(async()=>await(await ApiClientHelper.CreateAuthorizedClientAsync(factory,auth)).GetFromJsonAsync<List<CustomerLinkManagedDto>>($"api/customer-links/manage/{tenant}"),"Customer links");
 /// <summary>
 /// With revoke set to true the call posts to ".../revoke", and with false it posts to ".../renew".
 /// Both send no body.
 /// </summary>
 public Task<ApiResult<bool>> ChangeAsync(string code,bool revoke)=>ApiClientHelper.ExecuteAsync(async()=>{using var r=await(await ApiClientHelper.CreateAuthorizedClientAsync(factory,auth)).PostAsync("api/customer-links/manage/"+Uri.EscapeDataString(code)+"/"+(revoke?"revoke":"renew"),null);await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(r);return true;},"Customer link sharing");
 // Customer approval uses a capability grant rather than staff sign-in, and must
 // never inherit the staff authorisation added to the shared API client.
 HttpClient PublicClient()
 {
  var client=factory.CreatePosApiClient();
  // Clearing the header on this instance's defaults removes any Authorization that
  // CreatePosApiClient set.
  client.DefaultRequestHeaders.Authorization=null;
  return client;
 }

 /// <summary>
 /// Works like DecideAsync, but posts a CustomOrderCustomerAction to the order-decision endpoint.
 /// </summary>
 public Task<ApiResult<bool>> DecideOrderAsync(string code,string grant,CustomOrderCustomerAction value)
  =>ApiClientHelper.ExecuteAsync(async()=>{
   using var client=PublicClient();
   using var request=new HttpRequestMessage(HttpMethod.Post,"api/customer-links/public/"+Uri.EscapeDataString(code)+"/order-decision"){Content=JsonContent.Create(value)};
   request.Headers.Add("X-Customer-Access",grant);
   using var response=await client.SendAsync(request);await ApiClientHelper.EnsureSuccessOrThrowFriendlyAsync(response);return true;
  },"Order approval");
}
