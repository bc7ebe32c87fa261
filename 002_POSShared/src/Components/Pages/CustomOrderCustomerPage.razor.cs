/*
 * Shows a customer, reached by a GUID link without sign-in, one custom order and lets them respond
 * to it. OnParametersSetAsync loads the order view for the Token, and BuildRenderTree draws a
 * loading, unavailable or order state from the fields it fills. Buttons call Act, which sends the
 * chosen action with an action id. Act sets _busy, which disables buttons and shows an overlay,
 * and it sets _sent, which swaps the buttons for a confirmation.
 */
namespace POS.Shared.Components.Pages;
using Microsoft.AspNetCore.Authorization; using Microsoft.AspNetCore.Components; using Microsoft.AspNetCore.Components.Rendering; using Microsoft.AspNetCore.Components.Web; using POS.Shared.Dtos; using POS.Shared.Services;
/// <summary>Narrow customer surface. It exposes only its own proof and response actions.</summary>
[Route("/custom-order/{Token:guid}"),AllowAnonymous,Layout(typeof(POS.Shared.Components.Layout.EmptyLayout))]
public class CustomOrderCustomerPage : ComponentBase
{
    /// <summary>
    /// Added as an empty attribute to every element built in code, and it must equal the attribute
    /// written inside the literal markup strings so both get the same scoped styles.
    /// </summary>
    private const string Scope="b-81zmz4tr9w";
    [Parameter] public Guid Token { get; set; }
    [Inject] private CustomOrdersApiClient Api { get; set; } = null!;
    /// <summary>
    /// _actionId and _lastAction pair an id with the last action sent, so repeating the same action
    /// reuses its id.
    /// </summary>
    private bool _loading=true,_sent,_busy; private CustomOrderCustomerView? _order; private Guid _actionId=Guid.NewGuid(); private string _lastAction="";
    /// <summary>
    /// Runs again whenever Token changes, so the loading state shows while each fetch runs. A
    /// result with null Data leaves _order null, which renders the unavailable-link message.
    /// </summary>
    protected override async Task OnParametersSetAsync(){ _loading=true; var r=await Api.CustomerViewAsync(Token); _order=r.Data; _loading=false; }
    private async Task Act(string action)
    {
        // A click that arrives while a send is running is ignored. The finally block clears _busy
        // even if the call throws, so buttons are not left disabled.
        if(_busy)return;_busy=true;try
        {
            // The id changes only when the action differs. Sending ApproveQuote twice uses one id,
            // while ApproveProof and then RequestProofChanges get two ids.
            if(_lastAction!=action){ _actionId=Guid.NewGuid(); _lastAction=action; }
            var r=await Api.CustomerActionAsync(Token,new CustomOrderCustomerAction(_actionId,action,"Customer portal",null));
            // On failure _sent stays false and the same buttons render again, so the customer can
            // retry with the same id.
            _sent=r.IsSuccess;
        } finally{ _busy=false; }
    }
    /// <summary>
    /// Sequence numbers are constants per call site, so Blazor can match elements between renders.
    /// The proof loop reuses the same numbers for each image.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenComponent<PageTitle>(0);
        b.AddAttribute(1,"ChildContent",(RenderFragment)(t=>t.AddMarkupContent(2,"Custom order · GaldaNo")));
        b.CloseComponent();
        b.OpenElement(4,"main"); b.AddAttribute(5,"class","customer-order-page"); b.AddAttribute(6,Scope);
        b.AddMarkupContent(7,"<header b-81zmz4tr9w><img src=\"/_content/POS.Shared/branding/galdano-wordmark-dark-tight.png\" alt=\"GaldaNo\" b-81zmz4tr9w><span b-81zmz4tr9w>CUSTOM ORDER STUDIO</span></header>");
        if(_loading){ b.AddMarkupContent(8,"<section class=\"portal-card\" b-81zmz4tr9w><h1 b-81zmz4tr9w>Opening your order…</h1></section>"); }
        else if(_order is null){ b.AddMarkupContent(9,"<section class=\"portal-card\" b-81zmz4tr9w><h1 b-81zmz4tr9w>This private link is unavailable.</h1><p b-81zmz4tr9w>Please request a fresh link from the cake studio.</p></section>"); }
        else
        {
            var o=_order;
            b.OpenElement(10,"section"); b.AddAttribute(11,"class","portal-card"); b.AddAttribute(12,Scope);
            b.OpenElement(13,"div"); b.AddAttribute(14,"class","portal-banner"); b.AddAttribute(15,Scope);
            b.OpenElement(16,"div"); b.AddAttribute(17,Scope);
            b.OpenElement(18,"span"); b.AddAttribute(19,"class","kicker"); b.AddAttribute(20,Scope); b.AddContent(21,o.Status); b.CloseElement();
            b.OpenElement(22,"h1"); b.AddAttribute(23,Scope); b.AddContent(24,o.DesignTitle); b.CloseElement();
            b.OpenElement(25,"p"); b.AddAttribute(26,"class","number"); b.AddAttribute(27,Scope);
            // The UTC promise time is converted with the time zone of the machine running the
            // component before formatting.
            b.AddContent(28,o.OrderNumber); b.AddMarkupContent(29," · "); b.AddContent(30,o.PromiseAtUtc.ToLocalTime().ToString("dd MMM yyyy, h:mm tt"));
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(31,"<img src=\"/_content/POS.Shared/branding/order-celebration.svg\" alt b-81zmz4tr9w>");
            b.CloseElement();
            b.OpenElement(32,"div"); b.AddAttribute(33,"class","totals"); b.AddAttribute(34,Scope);
            b.OpenElement(35,"span"); b.AddAttribute(36,Scope); b.AddMarkupContent(37,"<small b-81zmz4tr9w>Order value</small>");
            b.OpenElement(38,"b"); b.AddAttribute(39,Scope); b.AddMarkupContent(40,"₹"); b.AddContent(41,o.TotalAmount.ToString("N0")); b.CloseElement();
            b.CloseElement();
            b.OpenElement(42,"span"); b.AddAttribute(43,Scope); b.AddMarkupContent(44,"<small b-81zmz4tr9w>Paid</small>");
            b.OpenElement(45,"b"); b.AddAttribute(46,Scope); b.AddMarkupContent(47,"₹"); b.AddContent(48,o.PaidAmount.ToString("N0")); b.CloseElement();
            b.CloseElement();
            b.OpenElement(49,"span"); b.AddAttribute(50,Scope); b.AddMarkupContent(51,"<small b-81zmz4tr9w>Balance</small>");
            // The balance is computed here rather than fetched. For example, a total of 2500 and
            // paid 1000 gives 1500, which N0 formats with grouping and no decimals, such as
            // "1,500" under an English culture.
            b.OpenElement(52,"b"); b.AddAttribute(53,Scope); b.AddMarkupContent(54,"₹"); b.AddContent(55,(o.TotalAmount-o.PaidAmount).ToString("N0")); b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            // Null Proofs is treated as empty, so no images render.
            foreach(var p in o.Proofs??Array.Empty<CustomOrderPhoto>())
            {
                b.OpenElement(56,"img"); b.AddAttribute(57,"style","width:100%;max-height:400px;object-fit:contain");
                // Each proof is shown inline as a data URI built from its content type and base64
                // body, so no separate image request is made.
                b.AddAttribute(58,"src","data:"+p.ContentType+";base64,"+p.ContentBase64); b.AddAttribute(59,"alt","Design proof"); b.AddAttribute(60,Scope);
                b.CloseElement();
            }
            b.OpenElement(61,"div"); b.AddAttribute(62,"class","proof"); b.AddAttribute(63,Scope);
            b.AddMarkupContent(64,"<i class=\"material-icons\" b-81zmz4tr9w>verified</i>");
            b.OpenElement(65,"span"); b.AddAttribute(66,Scope);
            b.OpenElement(67,"b"); b.AddAttribute(68,Scope); b.AddContent(69,"Design proof: "); b.AddContent(70,o.ProofStatus); b.CloseElement();
            b.AddMarkupContent(71,"<small b-81zmz4tr9w>Your approval is recorded securely and sent to the production Hub.</small>");
            b.CloseElement();
            b.CloseElement();
            // A successful send takes precedence over status, so no action buttons show
            // afterwards. Statuses other than Quoted and ProofApproval also show none.
            if(_sent){ b.AddMarkupContent(72,"<div class=\"success\" b-81zmz4tr9w><i class=\"material-icons\" b-81zmz4tr9w>check_circle</i>Your response was received and is waiting for outlet synchronization.</div>"); }
            else if(o.Status=="Quoted")
            {
                b.OpenElement(73,"button"); b.AddAttribute(74,"disabled",_busy);
                b.AddAttribute(75,"onclick",EventCallback.Factory.Create<MouseEventArgs>(this,()=>Act("ApproveQuote")));
                b.AddAttribute(76,Scope); b.AddContent(77,"Accept this quote");
                b.CloseElement();
            }
            else if(o.Status=="ProofApproval"&&o.ProofStatus!="Approved")
            {
                b.OpenElement(78,"div"); b.AddAttribute(79,"class","actions"); b.AddAttribute(80,Scope);
                b.OpenElement(81,"button");
                b.AddAttribute(82,"onclick",EventCallback.Factory.Create<MouseEventArgs>(this,()=>Act("ApproveProof")));
                b.AddAttribute(83,Scope); b.AddContent(84,"Approve design proof");
                b.CloseElement();
                b.OpenElement(85,"button"); b.AddAttribute(86,"disabled",_busy); b.AddAttribute(87,"class","secondary");
                b.AddAttribute(88,"onclick",EventCallback.Factory.Create<MouseEventArgs>(this,()=>Act("RequestProofChanges")));
                b.AddAttribute(89,Scope); b.AddContent(90,"Request changes");
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
        b.CloseElement();
        // The overlay sits outside main, so it renders in every state and is visible only while
        // _busy is true.
        b.OpenComponent<POS.Shared.Components.Shared.CustomOrderBusy>(92);
        b.AddComponentParameter(93,"Visible",_busy);
        b.AddComponentParameter(94,"Message","Sending your response…");
        b.CloseComponent();
    }
}
