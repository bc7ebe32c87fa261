/*
 * Renders a single public marketing page component for several routes. Its content comes from a
 * static table of page records, keyed by the URL slug or, for the fixed routes, by the path
 * itself. OnParametersSet, and a LocationChanged handler that calls it, resolve that key and set
 * Page. Every render method then reads Page, so switching content needs no other state.
 * BuildRenderTree writes the markup by hand through RenderTreeBuilder, one section at a time in a
 * fixed order, mixing encoded text from the records with constant raw markup and one style block.
 * Only the pricing record adds a plan grid, whose captions and contact links follow a billing
 * cycle the visitor picks and this instance keeps in a field.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using POS.Shared.Dtos;

namespace POS.Shared.Components.Pages;

/// <summary>
/// Only the /solutions/{Slug} template supplies Slug. The three fixed routes leave it null and rely
/// on the path fallback in OnParametersSet to find their record. All four templates share the
/// anonymous access and the layout declared here.
/// </summary>
[AllowAnonymous]
[Microsoft.AspNetCore.Components.Layout(typeof(POS.Shared.Components.Layout.AuthLayout))]
[Route("/solutions/{Slug}")]
[Route("/pricing")]
[Route("/support")]
[Route("/contact")]
public class MarketingSolutionPage : ComponentBase, IDisposable
{
    /// <summary>
    /// Used twice: to read the current URI when choosing a page, and to subscribe to
    /// LocationChanged. Blazor sets injected properties before OnInitialized runs, so the
    /// subscription there can use it.
    /// </summary>
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    /// <summary>
    /// Filled from the /solutions/{Slug} segment and null on the other routes. Nothing validates
    /// it. OnParametersSet trims and lowercases it, and any value without a matching record falls
    /// back to the restaurant page.
    /// </summary>
    [Parameter] public string? Slug { get; set; }

    /// <summary>
    /// Starts as the restaurant record so that Page is never null, even before OnParametersSet
    /// runs. The instance initializer reads the static Pages table, which the runtime has built
    /// before any instance exists.
    /// </summary>
    private MarketingPage Page { get; set; } = Pages["restaurant-pos"];
    /// <summary>
    /// Billing cycle the visitor selected on the pricing grid, starting as "Annual".
    /// OnParametersSet never resets it, so it survives navigations that reuse this instance. It is
    /// lost only when the component is created anew.
    /// </summary>
    private string _marketingCycle = "Annual";

    /// <summary>
    /// Decided from the chosen record's Path, not from the browser URL. Only the pricing record has
    /// the path /pricing, so the restaurant fallback and every solution page render without the
    /// plan grid.
    /// </summary>
    private bool IsPricingPage => Page.Path.Equals("/pricing", StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Joins a fixed site origin with the chosen record's Path. An unknown slug therefore yields
    /// the restaurant page's path rather than the requested one. Because Path holds no query, links
    /// like /contact?plan=... still produce the bare /contact canonical URL.
    /// </summary>
    private string CanonicalUrl => $"https://pos-product.example{Page.Path}";

    /// <summary>
    /// Four plans, rendered in this order into the pricing grid. The outlet, user and device fields
    /// are display strings such as "Up to 5", not counts. Code drives the card class, the caption
    /// and the contact link, and only the BUSINESS plan sets Recommended.
    /// </summary>
    private static readonly IReadOnlyList<MarketingPlan> MarketingPlans =
    [
        new(
            "TRIAL",
            "Guided Trial",
            "Explore the operating workflow with a controlled, production-like first outlet.",
            "explore",
            "Start at ₹0",
            "1",
            "3",
            "2",
            [
                "Profile-aware onboarding",
                "Billing and inventory validation",
                "Readiness-guided setup",
                "Guided rollout review"
            ],
            "START GUIDED TRIAL"),
        new(
            "STARTER",
            "Starter",
            "A dependable foundation for a single outlet building disciplined billing and stock operations.",
            "rocket_launch",
            "Custom quote",
            "1",
            "10",
            "3",
            [
                "Retail or restaurant POS",
                "GST billing and outlet series",
                "Inventory and purchasing",
                "Roles, shifts and reports"
            ],
            "REVIEW STARTER"),
        new(
            "BUSINESS",
            "Business",
            "Central control for growing teams that need more outlets, devices and operational depth.",
            "workspace_premium",
            "Custom quote",
            "Up to 5",
            "Up to 50",
            "5",
            [
                "Everything in Starter",
                "Multi-outlet operations",
                "Advanced traceability modules",
                "Outlet Hub continuity"
            ],
            "CHOOSE BUSINESS",
            Recommended: true),
        new(
            "ENTERPRISE",
            "Enterprise",
            "Structured capacity, governance and rollout support for complex or high-scale organizations.",
            "domain",
            "Talk to us",
            "Up to 100",
            "Up to 1,000",
            "20",
            [
                "Enterprise capacity planning",
                "Advanced role governance",
                "Fleet and hub health controls",
                "Priority rollout design"
            ],
            "DESIGN ENTERPRISE")
    ];

    /// <summary>
    /// Built once by BuildPages and shared by all instances as a read-only view. Its comparer
    /// ignores case, so lookups do not depend on how the key was cased.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, MarketingPage> Pages = BuildPages();

    /// <summary>
    /// Static header inserted verbatim through AddMarkupContent, so it must stay well-formed HTML.
    /// Some of its links go to routes this component serves, others to routes handled elsewhere.
    /// </summary>
    private const string HeaderMarkup = """
        <header class="mkt-header"><a class="mkt-brand" href="/" aria-label="GaldaNo home"><img src="/branding/galdano-wordmark-dark.svg" alt="GaldaNo"></a>
                <nav aria-label="Public navigation"><a href="/solutions/restaurant-pos">Restaurant POS</a>
                    <a href="/solutions/retail-pos">Retail POS</a>
                    <a href="/solutions/inventory-management">Inventory</a>
                    <a href="/pricing">Pricing</a>
                    <a href="/support">Support</a></nav>
                <div class="mkt-actions"><a class="mkt-login" href="/login">Sign in</a>
                    <a class="mkt-primary" href="/contact">Get a demo</a></div></header>
        """;

    /// <summary>
    /// The same two hero buttons appear on every page; only the text around them comes from the
    /// chosen record.
    /// </summary>
    private const string HeroActionsMarkup = """
        <div class="mkt-hero-actions"><a class="mkt-primary" href="/contact">Book a guided demo</a>
                        <a class="mkt-secondary" href="/login">Open GaldaNo</a></div>
        """;

    /// <summary>
    /// The icon names are plain text inside material-icons spans, which the icon font draws as
    /// glyphs. The badges are identical on every page.
    /// </summary>
    private const string ProofMarkup = """
        <div class="mkt-proof"><span><span class="material-icons">verified_user</span>Tenant-secure</span>
                        <span><span class="material-icons">receipt_long</span>GST-ready</span>
                        <span><span class="material-icons">cloud_done</span>Cloud connected</span></div>
        """;

    /// <summary>
    /// The id on the heading is the target of the aria-labelledby attribute set in RenderPricing,
    /// so both strings must change together.
    /// </summary>
    private const string PricingIntroMarkup = """
        <div><span>PLANS FOR EVERY STAGE</span>
                            <h2 id="pricing-plan-heading">Start focused. Scale without rebuilding.</h2>
                            <p>Choose a capacity that fits today, then add outlets, users and devices inside the same tenant-secure GaldaNo workspace.</p></div>
        """;

    /// <summary>
    /// Assurance strip shown below the plan grid. It is rendered only inside RenderPricing, and so
    /// only on the pricing record.
    /// </summary>
    private const string PricingAssuranceMarkup = """
        <div class="mkt-pricing-assurance"><span><span class="material-icons">security</span><strong>Tenant-isolated</strong> by design</span>
                        <span><span class="material-icons">sync</span><strong>Cloud + Outlet Hub</strong> continuity</span>
                        <span><span class="material-icons">swap_horiz</span><strong>Upgrade safely</strong> as capacity grows</span></div>
        """;

    /// <summary>
    /// Footer shared by every page. It links both to routes this component serves and to legal
    /// pages handled elsewhere.
    /// </summary>
    private const string FooterMarkup = """
        <footer class="mkt-footer"><div><img src="/branding/galdano-wordmark-dark.svg" alt="GaldaNo"><p>A product of Syrenix Software LLP.</p></div>
                <div><a href="/solutions/gst-billing">GST Billing</a>
                    <a href="/solutions/multi-outlet-pos">Multi-outlet</a>
                    <a href="/pricing">Pricing</a>
                    <a href="/contact">Contact</a>
                    <a href="/privacy-policy">Privacy</a>
                    <a href="/terms-and-conditions">Terms</a></div></footer>
        """;

    /// <summary>
    /// One style block for all mkt- classes. Class names built at run time (is-selected,
    /// is-starter, is-recommended, is-enterprise) are styled here, so renaming them on either side
    /// silently drops the styling. The plan grid goes from four columns to two below 1100px and to
    /// one below 640px. The header nav hides below 1000px, and the orbit animation stops when
    /// reduced motion is preferred.
    /// </summary>
    private const string StyleMarkup = """
        <style>
            :root { --mkt-ink:#111827; --mkt-muted:#627083; --mkt-green:#0c5d3a; --mkt-teal:#0b8f85; --mkt-mint:#dff8f2; --mkt-line:rgba(15,81,62,.13); }
            body { margin:0; background:#fbfdfc; }
            .mkt-site { min-height:100vh; color:var(--mkt-ink); font-family:"Public Sans",Arial,sans-serif; overflow:hidden; background:radial-gradient(circle at 88% 10%,rgba(45,212,191,.12),transparent 28%),linear-gradient(180deg,#fff 0,#f7fbfa 100%); }
            .mkt-header { max-width:1240px; min-height:78px; margin:auto; padding:0 28px; display:flex; align-items:center; justify-content:space-between; gap:28px; border-bottom:1px solid var(--mkt-line); }
            .mkt-brand img { width:178px; display:block; }
            .mkt-header nav { display:flex; align-items:center; gap:24px; }
            .mkt-header a { color:#263548; text-decoration:none; font-size:14px; font-weight:700; }
            .mkt-actions,.mkt-hero-actions { display:flex; align-items:center; gap:12px; }
            .mkt-primary,.mkt-secondary,.mkt-login,.mkt-cta-button { display:inline-flex; align-items:center; justify-content:center; border-radius:999px; text-decoration:none; font-weight:800; }
            .mkt-primary { padding:13px 21px; color:#fff!important; background:linear-gradient(135deg,#0c5d3a,#0b8f85); box-shadow:0 12px 25px rgba(12,93,58,.2); }
            .mkt-login { padding:11px 15px; }
            .mkt-secondary { padding:12px 20px; color:#0c5d3a; border:1px solid rgba(12,93,58,.28); background:#fff; }
            .mkt-hero { max-width:1240px; margin:auto; min-height:600px; padding:72px 28px 68px; display:grid; grid-template-columns:1.05fr .95fr; gap:72px; align-items:center; }
            .mkt-eyebrow,.mkt-kicker,.mkt-card-label,.mkt-section-heading>span,.mkt-cta span { color:#087b70; text-transform:uppercase; letter-spacing:.13em; font-size:12px; font-weight:900; }
            .mkt-eyebrow { display:inline-flex; align-items:center; gap:9px; padding:8px 13px; border-radius:999px; background:#e9fbf7; }
            .mkt-eyebrow .material-icons { font-size:18px; }
            .mkt-hero h1 { max-width:720px; margin:22px 0 20px; font-size:clamp(42px,5.3vw,72px); line-height:1.01; letter-spacing:-.05em; }
            .mkt-hero-copy>p { max-width:660px; margin:0; color:var(--mkt-muted); font-size:19px; line-height:1.75; }
            .mkt-hero-actions { margin-top:30px; }
            .mkt-proof { display:flex; flex-wrap:wrap; gap:18px; margin-top:30px; color:#455569; font-size:13px; font-weight:750; }
            .mkt-proof span { display:flex; align-items:center; gap:7px; }
            .mkt-proof .material-icons { color:#0b8f85; font-size:19px; }
            .mkt-visual { min-height:480px; position:relative; display:grid; place-items:center; }
            .mkt-orbit { position:absolute; border-radius:50%; border:1px solid rgba(20,184,166,.2); }
            .mkt-orbit-one { width:470px; height:470px; animation:mkt-spin 24s linear infinite; }
            .mkt-orbit-two { width:350px; height:350px; border-style:dashed; animation:mkt-spin 18s linear infinite reverse; }
            .mkt-product-card { width:min(410px,85%); position:relative; z-index:2; padding:32px; border:1px solid rgba(255,255,255,.86); border-radius:30px; background:linear-gradient(145deg,rgba(255,255,255,.96),rgba(231,249,245,.92)); box-shadow:0 35px 90px rgba(15,70,57,.18); backdrop-filter:blur(18px); }
            .mkt-product-card>strong { display:block; margin:10px 0 8px; font-size:30px; letter-spacing:-.03em; }
            .mkt-product-card>p { color:var(--mkt-muted); line-height:1.6; }
            .mkt-metrics { display:grid; grid-template-columns:repeat(3,1fr); gap:10px; margin:24px 0; }
            .mkt-metrics div { padding:14px; border-radius:17px; background:#fff; border:1px solid var(--mkt-line); }
            .mkt-metrics span { display:block; color:#718096; font-size:10px; text-transform:uppercase; font-weight:800; }
            .mkt-metrics strong { display:block; margin-top:7px; color:#0c5d3a; font-size:17px; }
            .mkt-status { display:flex; align-items:center; gap:9px; color:#176b48; font-size:13px; font-weight:800; }
            .mkt-status span { width:9px; height:9px; border-radius:50%; background:#20b26b; box-shadow:0 0 0 6px rgba(32,178,107,.12); }
            .mkt-feature-section { max-width:1240px; margin:auto; padding:80px 28px; }
            .mkt-pricing { max-width:1240px; margin:0 auto; padding:28px 28px 72px; }
            .mkt-pricing-heading { display:flex; align-items:flex-end; justify-content:space-between; gap:28px; margin-bottom:28px; }
            .mkt-pricing-heading>div:first-child { max-width:750px; }
            .mkt-pricing-heading>div:first-child>span { color:#087b70; font-size:12px; font-weight:900; letter-spacing:.13em; }
            .mkt-pricing-heading h2 { margin:8px 0 10px; font-size:clamp(32px,3.7vw,50px); letter-spacing:-.045em; }
            .mkt-pricing-heading p { margin:0; color:var(--mkt-muted); font-size:16px; line-height:1.65; }
            .mkt-billing-toggle { display:flex; flex:0 0 auto; padding:5px; border:1px solid #c9dfda; border-radius:16px; background:#eef8f5; }
            .mkt-billing-toggle button { border:0; border-radius:12px; padding:11px 14px; background:transparent; color:#5c7083; font:inherit; font-size:11px; font-weight:900; letter-spacing:.045em; cursor:pointer; }
            .mkt-billing-toggle button.is-selected { background:#fff; color:#087565; box-shadow:0 7px 18px rgba(6,78,69,.12); }
            .mkt-billing-toggle small { display:block; margin-top:2px; color:#0b8f85; font-size:8px; }
            .mkt-plan-grid { display:grid; grid-template-columns:repeat(4,minmax(0,1fr)); gap:16px; align-items:stretch; }
            .mkt-plan-card { --card-accent:#718096; position:relative; display:flex; flex-direction:column; min-width:0; padding:24px; overflow:hidden; border:1px solid #dce8e5; border-radius:26px; background:rgba(255,255,255,.94); box-shadow:0 18px 46px rgba(17,55,44,.07); }
            .mkt-plan-card::before { content:""; position:absolute; inset:0 0 auto; height:5px; background:var(--card-accent); }
            .mkt-plan-card.is-starter { --card-accent:#087565; }
            .mkt-plan-card.is-recommended { --card-accent:#11a38f; border-color:#73d2c3; background:radial-gradient(circle at 100% 0,rgba(45,212,191,.18),transparent 35%),linear-gradient(155deg,#f3fffc,#fff 55%); transform:translateY(-8px); box-shadow:0 28px 65px rgba(8,117,101,.17); }
            .mkt-plan-card.is-enterprise { --card-accent:#6254d9; background:linear-gradient(155deg,#f8f7ff,#fff 55%); }
            .mkt-plan-top { min-height:48px; display:flex; align-items:flex-start; justify-content:space-between; gap:10px; }
            .mkt-plan-icon { width:46px; height:46px; display:grid; place-items:center; border-radius:15px; color:var(--card-accent); background:color-mix(in srgb,var(--card-accent) 12%,white); }
            .mkt-plan-popular { display:inline-flex; align-items:center; gap:4px; padding:6px 8px; border-radius:999px; color:#fff; background:#082f49; font-size:9px; font-weight:900; letter-spacing:.05em; white-space:nowrap; }
            .mkt-plan-popular .material-icons { font-size:13px; }
            .mkt-plan-copy { min-height:138px; padding-top:14px; }
            .mkt-plan-copy small { color:var(--card-accent); font-size:10px; font-weight:900; letter-spacing:.13em; }
            .mkt-plan-copy h3 { margin:4px 0 9px; font-size:24px; letter-spacing:-.03em; }
            .mkt-plan-copy p { margin:0; color:var(--mkt-muted); font-size:13px; line-height:1.6; }
            .mkt-plan-commercial { min-height:72px; padding:15px 0; border-top:1px solid #e6efed; border-bottom:1px solid #e6efed; }
            .mkt-plan-commercial strong { display:block; color:#10243b; font-size:23px; letter-spacing:-.035em; }
            .mkt-plan-commercial span { display:block; margin-top:3px; color:#718196; font-size:11px; }
            .mkt-plan-capacity { display:grid; grid-template-columns:repeat(3,1fr); gap:6px; margin:16px 0; }
            .mkt-plan-capacity div { display:grid; justify-items:center; gap:2px; padding:10px 3px; text-align:center; border-radius:13px; background:#f2f8f6; }
            .mkt-plan-capacity .material-icons { color:var(--card-accent); font-size:18px; }
            .mkt-plan-capacity strong { font-size:14px; }
            .mkt-plan-capacity small { color:#708296; font-size:7px; line-height:1.25; }
            .mkt-plan-card ul { min-height:154px; margin:0 0 20px; padding:0; display:grid; align-content:start; gap:10px; list-style:none; }
            .mkt-plan-card li { display:flex; align-items:flex-start; gap:8px; color:#344a5f; font-size:12px; line-height:1.4; }
            .mkt-plan-card li .material-icons { flex:0 0 auto; color:#10a38f; font-size:17px; }
            .mkt-plan-action { display:flex; align-items:center; justify-content:center; gap:8px; min-height:46px; margin-top:auto; border-radius:14px; color:#fff; background:linear-gradient(135deg,#0c5d3a,#0b8f85); text-decoration:none; font-size:12px; font-weight:900; letter-spacing:.04em; box-shadow:0 12px 26px rgba(12,93,58,.18); }
            .mkt-plan-action .material-icons { font-size:18px; }
            .mkt-plan-card.is-enterprise .mkt-plan-action { background:linear-gradient(135deg,#4036a8,#6254d9); }
            .mkt-pricing-assurance { display:flex; justify-content:center; flex-wrap:wrap; gap:28px; margin-top:28px; padding:19px; border:1px solid #d9e9e5; border-radius:19px; background:rgba(255,255,255,.72); }
            .mkt-pricing-assurance>span { display:flex; align-items:center; gap:8px; color:#5f7285; font-size:12px; }
            .mkt-pricing-assurance .material-icons { color:#0b8f85; font-size:20px; }
            .mkt-pricing-assurance strong { color:#173149; }
            .mkt-section-heading { max-width:760px; margin-bottom:34px; }
            .mkt-section-heading h2,.mkt-flow h2,.mkt-cta h2 { margin:10px 0 12px; font-size:clamp(31px,3.3vw,48px); letter-spacing:-.04em; }
            .mkt-section-heading p,.mkt-flow>div>p,.mkt-cta p { color:var(--mkt-muted); font-size:17px; line-height:1.7; }
            .mkt-feature-grid { display:grid; grid-template-columns:repeat(3,1fr); gap:18px; }
            .mkt-feature-grid article { min-height:220px; padding:28px; border:1px solid var(--mkt-line); border-radius:24px; background:rgba(255,255,255,.88); box-shadow:0 18px 45px rgba(17,55,44,.06); }
            .mkt-feature-icon { width:48px; height:48px; display:grid; place-items:center; border-radius:15px; color:#fff; background:linear-gradient(145deg,#0c5d3a,#14a399); box-shadow:0 10px 24px rgba(12,93,58,.18); }
            .mkt-feature-grid h3 { margin:22px 0 9px; font-size:20px; }
            .mkt-feature-grid p { margin:0; color:var(--mkt-muted); line-height:1.65; }
            .mkt-flow { max-width:1184px; margin:24px auto 80px; padding:52px; display:grid; grid-template-columns:.85fr 1.15fr; gap:70px; border-radius:34px; color:#fff; background:linear-gradient(130deg,#0b283a,#0c5d3a 58%,#0b8f85); box-shadow:0 30px 75px rgba(12,60,49,.19); }
            .mkt-flow .mkt-kicker,.mkt-flow>div>p { color:#b9eee3; }
            .mkt-flow ol { list-style:none; padding:0; margin:0; display:grid; gap:14px; }
            .mkt-flow li { display:flex; gap:16px; padding:16px; border-radius:18px; background:rgba(255,255,255,.08); border:1px solid rgba(255,255,255,.11); }
            .mkt-flow li>span { width:34px; height:34px; flex:0 0 auto; display:grid; place-items:center; border-radius:11px; color:#0c5d3a; background:#dff8f2; font-weight:900; }
            .mkt-flow li strong { font-size:15px; }
            .mkt-flow li p { margin:4px 0 0; color:#c8e7df; font-size:13px; line-height:1.5; }
            .mkt-cta { max-width:1184px; margin:0 auto 78px; padding:42px 48px; display:flex; align-items:center; justify-content:space-between; gap:30px; border:1px solid rgba(20,184,166,.22); border-radius:30px; background:linear-gradient(120deg,#ecfdf8,#fff); }
            .mkt-cta p { margin:0; }
            .mkt-cta-button { flex:0 0 auto; padding:16px 25px; color:#fff; background:#0c5d3a; box-shadow:0 14px 28px rgba(12,93,58,.22); }
            .mkt-footer { max-width:1240px; margin:auto; padding:38px 28px 48px; display:flex; align-items:center; justify-content:space-between; gap:30px; border-top:1px solid var(--mkt-line); }
            .mkt-footer img { width:150px; }
            .mkt-footer p { color:var(--mkt-muted); font-size:12px; }
            .mkt-footer>div:last-child { display:flex; flex-wrap:wrap; gap:18px; }
            .mkt-footer a { color:#405165; text-decoration:none; font-size:13px; font-weight:700; }
            @keyframes mkt-spin { to { transform:rotate(360deg); } }
            @media (max-width:1100px) { .mkt-plan-grid { grid-template-columns:repeat(2,minmax(0,1fr)); } .mkt-plan-card.is-recommended { transform:none; } }
            @media (max-width:1000px) { .mkt-header nav { display:none; } .mkt-hero { grid-template-columns:1fr; gap:26px; padding-top:54px; } .mkt-visual { min-height:420px; } .mkt-pricing-heading { align-items:flex-start; flex-direction:column; } .mkt-feature-grid { grid-template-columns:repeat(2,1fr); } .mkt-flow { margin-inline:20px; grid-template-columns:1fr; gap:28px; } }
            @media (max-width:640px) { .mkt-header { min-height:68px; padding:0 16px; } .mkt-brand img { width:145px; } .mkt-login { display:none; } .mkt-primary { padding:11px 15px; font-size:12px!important; } .mkt-hero { padding:42px 18px 44px; } .mkt-hero h1 { font-size:42px; } .mkt-hero-copy>p { font-size:16px; } .mkt-hero-actions { align-items:stretch; flex-direction:column; } .mkt-visual { min-height:380px; } .mkt-orbit-one { width:360px; height:360px; } .mkt-orbit-two { width:270px; height:270px; } .mkt-product-card { width:auto; padding:24px; } .mkt-metrics { grid-template-columns:1fr; } .mkt-pricing { padding:18px 18px 60px; } .mkt-billing-toggle { width:100%; } .mkt-billing-toggle button { flex:1; padding-inline:6px; } .mkt-plan-grid { grid-template-columns:1fr; } .mkt-plan-copy,.mkt-plan-card ul { min-height:0; } .mkt-feature-section { padding:60px 18px; } .mkt-feature-grid { grid-template-columns:1fr; } .mkt-feature-grid article { min-height:0; } .mkt-flow { padding:32px 22px; border-radius:26px; } .mkt-cta { margin:0 18px 56px; padding:32px 24px; align-items:flex-start; flex-direction:column; } .mkt-footer { padding-inline:18px; align-items:flex-start; flex-direction:column; } }
            @media (prefers-reduced-motion:reduce) { .mkt-orbit { animation:none; } }
        </style>
        """;

    /// <summary>
    /// Sequence numbers are grouped by section so the diff can match frames across renders: 0–6 for
    /// the head and the main wrapper, the 100s for the hero, the 200s for pricing, 400s for
    /// features, 500s for flow, 600s for the call to action and 700s for the footer and styles.
    /// Each number must stay tied to its position in code, including when pricing is left out.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The title fragment runs on its own builder frame, so its sequences restart at 0. The tab
        // title is the record Title followed by a fixed brand suffix.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(0, Page.Title);
            title.AddContent(1, " | GaldaNo");
        }));
        builder.CloseComponent();

        // The head content is delegated to RenderHead, cast to RenderFragment, so each render of
        // the page recomputes it from the current Page.
        builder.OpenComponent<HeadContent>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderHead);
        builder.CloseComponent();

        // Everything visible sits inside this main element, from header to footer. Only the style
        // block is added after it is closed.
        builder.OpenElement(4, "main");
        builder.AddAttribute(5, "class", "mkt-site");
        builder.AddMarkupContent(6, HeaderMarkup);
        RenderHero(builder);
        // Runs only for the pricing record. On other pages the 200-range frames are absent, and
        // their distinct sequence numbers let the diff treat the following sections as unchanged.
        if (IsPricingPage)
        {
            RenderPricing(builder);
        }
        RenderFeatures(builder);
        RenderFlow(builder);
        RenderCallToAction(builder);
        // The footer takes 700, above every number the section helpers use. The style block takes
        // 701 and is emitted after the main element closes, as a sibling rather than a child.
        builder.AddMarkupContent(700, FooterMarkup);
        builder.CloseElement();

        builder.AddMarkupContent(701, StyleMarkup);
    }

    /// <summary>
    /// Writes, in this order, the description meta tag, a fixed robots tag, the canonical link,
    /// Open Graph tags, a Twitter card tag and a JSON-LD script. All of it is derived from the
    /// current Page, so head data changes together with the body content.
    /// </summary>
    private void RenderHead(RenderTreeBuilder head)
    {
        head.OpenElement(0, "meta");
        head.AddAttribute(1, "name", "description");
        head.AddAttribute(2, "content", Page.Description);
        head.CloseElement();
        head.AddMarkupContent(3, "<meta name=\"robots\" content=\"index,follow,max-image-preview:large,max-snippet:-1,max-video-preview:-1\">");
        head.OpenElement(4, "link");
        head.AddAttribute(5, "rel", "canonical");
        head.AddAttribute(6, "href", CanonicalUrl);
        head.CloseElement();
        head.AddMarkupContent(7, "<meta property=\"og:type\" content=\"website\">\n<meta property=\"og:site_name\" content=\"GaldaNo\">");
        // AddMetaProperty uses three sequence numbers (base, base+1, base+2), so the calls step by
        // three: 8, 11, 14. The next free number is 17, which the fixed image markup takes.
        AddMetaProperty(head, 8, "og:title", Page.Title + " | GaldaNo");
        AddMetaProperty(head, 11, "og:description", Page.Description);
        AddMetaProperty(head, 14, "og:url", CanonicalUrl);
        head.AddMarkupContent(17, "<meta property=\"og:image\" content=\"https://pos-product.example/marketing/galdano-pos-showcase.png\">\n<meta name=\"twitter:card\" content=\"summary_large_image\">");
        head.OpenElement(18, "script");
        head.AddAttribute(19, "type", "application/ld+json");
        // StructuredData is wrapped in MarkupString so the JSON goes into the script unencoded;
        // plain content would be HTML-encoded and break the JSON. It is serialized again on every
        // render.
        head.AddContent(20, (MarkupString)StructuredData);
        head.CloseElement();
    }

    /// <summary>
    /// Builds two columns: the copy (eyebrow, heading, introduction, fixed buttons and badges) and
    /// a visual card showing the record's card title, text and metrics.
    /// </summary>
    private void RenderHero(RenderTreeBuilder builder)
    {
        builder.OpenElement(100, "section");
        builder.AddAttribute(101, "class", "mkt-hero");

        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "mkt-hero-copy");
        // The eyebrow nests the icon span inside the label span. The inner element is closed
        // before the label text is added, so the text sits beside the icon, not inside it.
        builder.OpenElement(104, "span");
        builder.AddAttribute(105, "class", "mkt-eyebrow");
        builder.OpenElement(106, "span");
        builder.AddAttribute(107, "class", "material-icons");
        builder.AddContent(108, Page.Icon);
        builder.CloseElement();
        builder.AddContent(109, Page.Eyebrow);
        builder.CloseElement();
        // AddTextElement uses two sequence numbers, so the calls step by two: 110, then 112, and
        // the fixed markup continues at 114.
        AddTextElement(builder, 110, "h1", Page.Heading);
        AddTextElement(builder, 112, "p", Page.Introduction);
        builder.AddMarkupContent(114, HeroActionsMarkup);
        builder.AddMarkupContent(115, ProofMarkup);
        builder.CloseElement();

        builder.OpenElement(116, "div");
        builder.AddAttribute(117, "class", "mkt-visual");
        builder.AddAttribute(118, "aria-label", Page.VisualLabel);
        builder.AddMarkupContent(119, "<div class=\"mkt-orbit mkt-orbit-one\"></div>\n<div class=\"mkt-orbit mkt-orbit-two\"></div>");
        builder.OpenElement(120, "div");
        builder.AddAttribute(121, "class", "mkt-product-card");
        builder.AddMarkupContent(122, "<span class=\"mkt-card-label\">GaldaNo workspace</span>");
        AddTextElement(builder, 123, "strong", Page.CardTitle);
        AddTextElement(builder, 125, "p", Page.CardText);
        builder.OpenElement(127, "div");
        builder.AddAttribute(128, "class", "mkt-metrics");
        // Sequences 129–133 repeat on each iteration, which is how Blazor expects loops to be
        // numbered. Every record in BuildPages supplies three metrics, matching the three-column
        // metrics grid in the styles.
        foreach (var metric in Page.Metrics)
        {
            builder.OpenElement(129, "div");
            AddTextElement(builder, 130, "span", metric.Label);
            AddTextElement(builder, 132, "strong", metric.Value);
            builder.CloseElement();
        }
        // Closes in reverse of opening: the metrics div here, then the product card, then the
        // visual column, and finally the hero section.
        builder.CloseElement();
        builder.AddMarkupContent(134, "<div class=\"mkt-status\"><span></span>Live operations ready</div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Builds the pricing heading with the billing-cycle toggle, the plan grid and the assurance
    /// strip. Every caption and link inside reads _marketingCycle, so a toggle click changes all
    /// cards in one render.
    /// </summary>
    private void RenderPricing(RenderTreeBuilder builder)
    {
        builder.OpenElement(200, "section");
        builder.AddAttribute(201, "class", "mkt-pricing");
        builder.AddAttribute(202, "aria-labelledby", "pricing-plan-heading");

        builder.OpenElement(203, "div");
        builder.AddAttribute(204, "class", "mkt-pricing-heading");
        builder.AddMarkupContent(205, PricingIntroMarkup);
        builder.OpenElement(206, "div");
        builder.AddAttribute(207, "class", "mkt-billing-toggle");
        builder.AddAttribute(208, "role", "group");
        builder.AddAttribute(209, "aria-label", "Preferred billing cycle");
        // Renders one button per entry of SubscriptionBillingCycles.Commercial, in that
        // collection's order. The selected state comes from comparing each entry with
        // _marketingCycle.
        foreach (var cycle in SubscriptionBillingCycles.Commercial)
        {
            builder.OpenElement(210, "button");
            builder.AddAttribute(211, "type", "button");
            builder.AddAttribute(212, "class", MarketingCycleClass(cycle));
            // Uses the same case-insensitive test as MarketingCycleClass, so a button's styling
            // and its aria-pressed state always agree.
            builder.AddAttribute(213, "aria-pressed", _marketingCycle.Equals(cycle, StringComparison.OrdinalIgnoreCase) ? "true" : "false");
            // The callback names this component as receiver, so Blazor re-renders it after the
            // click. Each lambda captures its own loop variable, so every button selects its own
            // cycle.
            builder.AddAttribute(214, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMarketingCycle(cycle)));
            builder.AddContent(215, cycle.ToUpperInvariant());
            // This comparison is exact and case-sensitive, so the badge appears only for an entry
            // spelled exactly "Annual".
            if (cycle == "Annual")
            {
                builder.AddMarkupContent(216, "<small>BEST VALUE</small>");
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(217, "div");
        builder.AddAttribute(218, "class", "mkt-plan-grid");
        // Cards follow the MarketingPlans order. Each RenderPlan call reuses the same 230–281
        // sequence block per card.
        foreach (var plan in MarketingPlans)
        {
            RenderPlan(builder, plan);
        }
        builder.CloseElement();

        builder.AddMarkupContent(290, PricingAssuranceMarkup);
        builder.CloseElement();
    }

    /// <summary>
    /// Builds a card top to bottom: icon with an optional badge, code/name/description, commercial
    /// label with caption, three capacity tiles, a feature list and a contact link. Only the
    /// caption and the link depend on the selected cycle.
    /// </summary>
    private void RenderPlan(RenderTreeBuilder builder, MarketingPlan plan)
    {
        builder.OpenElement(230, "article");
        // MarketingPlanClass picks the accent classes. For example BUSINESS becomes "mkt-plan-card
        // is-recommended" and TRIAL stays "mkt-plan-card".
        builder.AddAttribute(231, "class", MarketingPlanClass(plan));

        builder.OpenElement(232, "div");
        builder.AddAttribute(233, "class", "mkt-plan-top");
        builder.OpenElement(234, "span");
        builder.AddAttribute(235, "class", "mkt-plan-icon material-icons");
        builder.AddContent(236, plan.Icon);
        builder.CloseElement();
        // Only plans with Recommended set get the badge; in MarketingPlans that is BUSINESS alone.
        if (plan.Recommended)
        {
            builder.AddMarkupContent(237, "<span class=\"mkt-plan-popular\"><span class=\"material-icons\">auto_awesome</span>MOST POPULAR</span>");
        }
        builder.CloseElement();

        builder.OpenElement(238, "div");
        builder.AddAttribute(239, "class", "mkt-plan-copy");
        AddTextElement(builder, 240, "small", plan.Code);
        AddTextElement(builder, 242, "h3", plan.Name);
        AddTextElement(builder, 244, "p", plan.Description);
        builder.CloseElement();

        builder.OpenElement(246, "div");
        builder.AddAttribute(247, "class", "mkt-plan-commercial");
        AddTextElement(builder, 248, "strong", plan.CommercialLabel);
        // The TRIAL card keeps a fixed caption; every other card changes its caption when the
        // toggle changes.
        AddTextElement(builder, 250, "span", MarketingCycleCaption(plan));
        builder.CloseElement();

        builder.OpenElement(252, "div");
        builder.AddAttribute(253, "class", "mkt-plan-capacity");
        // AddCapacity uses five sequence numbers (base to base+4), so the tiles step by six: 254,
        // 260, 266. The list that follows starts at 272.
        AddCapacity(builder, 254, "storefront", plan.Outlets, "OUTLETS");
        AddCapacity(builder, 260, "group", plan.Users, "USERS");
        AddCapacity(builder, 266, "devices", plan.Devices, "DEVICES / OUTLET");
        builder.CloseElement();

        builder.OpenElement(272, "ul");
        // Each feature gets a check icon as raw markup. The feature text is added as encoded
        // content, with sequences 273–275 repeated per item.
        foreach (var feature in plan.Features)
        {
            builder.OpenElement(273, "li");
            builder.AddMarkupContent(274, "<span class=\"material-icons\">check_circle</span>");
            builder.AddContent(275, feature);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(276, "a");
        builder.AddAttribute(277, "class", "mkt-plan-action");
        // For BUSINESS with "Monthly" selected, the href is /contact?plan=BUSINESS&cycle=Monthly.
        // The contact page that opens ignores the query when choosing its record.
        builder.AddAttribute(278, "href", MarketingPlanLink(plan));
        builder.AddContent(279, plan.ActionLabel);
        // A literal space keeps the action label apart from the arrow icon that follows it.
        builder.AddContent(280, " ");
        builder.AddMarkupContent(281, "<span class=\"material-icons\">arrow_forward</span>");
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Shows a fixed label, the record's feature heading and introduction, then one article per
    /// feature. Every record in BuildPages supplies six features.
    /// </summary>
    private void RenderFeatures(RenderTreeBuilder builder)
    {
        builder.OpenElement(400, "section");
        builder.AddAttribute(401, "class", "mkt-feature-section");

        builder.OpenElement(402, "div");
        builder.AddAttribute(403, "class", "mkt-section-heading");
        builder.AddMarkupContent(404, "<span>Purpose-built controls</span>");
        AddTextElement(builder, 405, "h2", Page.FeatureHeading);
        AddTextElement(builder, 407, "p", Page.FeatureIntroduction);
        builder.CloseElement();

        builder.OpenElement(409, "div");
        builder.AddAttribute(410, "class", "mkt-feature-grid");
        // Sequences 411–418 repeat per feature. The icon name goes in as encoded text, and the
        // material-icons class turns it into a glyph.
        foreach (var feature in Page.Features)
        {
            builder.OpenElement(411, "article");
            builder.OpenElement(412, "span");
            builder.AddAttribute(413, "class", "mkt-feature-icon material-icons");
            builder.AddContent(414, feature.Icon);
            builder.CloseElement();
            AddTextElement(builder, 415, "h3", feature.Title);
            AddTextElement(builder, 417, "p", feature.Description);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Pairs the record's flow heading and text with a numbered list of steps. The numbers come
    /// from list position, not from the step data.
    /// </summary>
    private void RenderFlow(RenderTreeBuilder builder)
    {
        builder.OpenElement(500, "section");
        builder.AddAttribute(501, "class", "mkt-flow");

        builder.OpenElement(502, "div");
        builder.AddMarkupContent(503, "<span class=\"mkt-kicker\">One connected workflow</span>");
        AddTextElement(builder, 504, "h2", Page.FlowHeading);
        AddTextElement(builder, 506, "p", Page.FlowText);
        builder.CloseElement();

        builder.OpenElement(508, "ol");
        // Iterates by index because the displayed number is index + 1: the first step shows 1.
        // Every record in BuildPages supplies four steps.
        for (var step = 0; step < Page.Steps.Count; step++)
        {
            builder.OpenElement(509, "li");
            builder.OpenElement(510, "span");
            builder.AddContent(511, step + 1);
            builder.CloseElement();
            builder.OpenElement(512, "div");
            AddTextElement(builder, 513, "strong", Page.Steps[step].Title);
            AddTextElement(builder, 515, "p", Page.Steps[step].Description);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Only the heading and paragraph vary by page. The button always links to /contact, which this
    /// same component renders with the contact record.
    /// </summary>
    private void RenderCallToAction(RenderTreeBuilder builder)
    {
        builder.OpenElement(600, "section");
        builder.AddAttribute(601, "class", "mkt-cta");

        builder.OpenElement(602, "div");
        builder.AddMarkupContent(603, "<span>Ready when your business is</span>");
        AddTextElement(builder, 604, "h2", Page.CtaHeading);
        AddTextElement(builder, 606, "p", Page.CtaText);
        builder.CloseElement();

        builder.AddMarkupContent(608, "<a class=\"mkt-cta-button\" href=\"/contact\">Talk to GaldaNo</a>");
        builder.CloseElement();
    }

    /// <summary>
    /// Takes two sequence numbers, the element at sequence and its text at sequence + 1, so callers
    /// must leave a gap of two. AddContent with a string HTML-encodes it, so record text is shown
    /// literally.
    /// </summary>
    private static void AddTextElement(RenderTreeBuilder builder, int sequence, string element, string text)
    {
        builder.OpenElement(sequence, element);
        builder.AddContent(sequence + 1, text);
        builder.CloseElement();
    }

    /// <summary>
    /// Takes three sequence numbers: the element, the property attribute and the content attribute.
    /// Callers must step by three.
    /// </summary>
    private static void AddMetaProperty(RenderTreeBuilder builder, int sequence, string property, string content)
    {
        builder.OpenElement(sequence, "meta");
        builder.AddAttribute(sequence + 1, "property", property);
        builder.AddAttribute(sequence + 2, "content", content);
        builder.CloseElement();
    }

    /// <summary>
    /// Takes five sequence numbers: the div at sequence, the icon at +1, the value's strong element
    /// at +2 and +3 through AddTextElement, and the label at +4. The icon and label are
    /// interpolated into raw markup while the value is encoded, and every caller passes constant
    /// icon and label strings.
    /// </summary>
    private static void AddCapacity(RenderTreeBuilder builder, int sequence, string icon, string value, string label)
    {
        builder.OpenElement(sequence, "div");
        builder.AddMarkupContent(sequence + 1, $"<span class=\"material-icons\">{icon}</span>");
        AddTextElement(builder, sequence + 2, "strong", value);
        builder.AddMarkupContent(sequence + 4, $"<small>{label}</small>");
        builder.CloseElement();
    }

    /// <summary>
    /// An unselected button gets an empty class string rather than a missing attribute. Only the
    /// match with _marketingCycle, ignoring case, adds is-selected.
    /// </summary>
    private string MarketingCycleClass(string cycle) =>
        _marketingCycle.Equals(cycle, StringComparison.OrdinalIgnoreCase) ? "is-selected" : string.Empty;

    /// <summary>
    /// Only stores the choice. The re-render comes from the EventCallback created with this
    /// component as receiver in RenderPricing.
    /// </summary>
    private void SelectMarketingCycle(string cycle) => _marketingCycle = cycle;

    /// <summary>
    /// TRIAL always gets the evaluation caption. Other plans match _marketingCycle exactly, so
    /// "Quarterly" gives the three-month caption, while "Annual", or any value not listed, falls to
    /// the default annual caption.
    /// </summary>
    private string MarketingCycleCaption(MarketingPlan plan) => plan.Code == "TRIAL"
        ? "Guided evaluation before commercial activation"
        : _marketingCycle switch
        {
            "Monthly" => "Flexible monthly billing",
            "Quarterly" => "One invoice every three months",
            _ => "Annual billing · best long-term value"
        };

    /// <summary>
    /// Builds a relative contact link that carries the plan code and cycle as query values. Both
    /// values are escaped with Uri.EscapeDataString, so a cycle containing spaces or ampersands
    /// still forms one valid query value.
    /// </summary>
    private string MarketingPlanLink(MarketingPlan plan)
    {
        var planCode = Uri.EscapeDataString(plan.Code);
        // TRIAL ignores the toggle and always sends "Trial". For example, with "Quarterly"
        // selected, the TRIAL link ends with cycle=Trial and the STARTER link with
        // cycle=Quarterly.
        var cycle = Uri.EscapeDataString(plan.Code == "TRIAL" ? "Trial" : _marketingCycle);
        return $"/contact?plan={planCode}&cycle={cycle}";
    }

    /// <summary>
    /// Starts from the base card class and adds accent classes by exact code match and by the
    /// Recommended flag, joined with spaces. ENTERPRISE yields "mkt-plan-card is-enterprise".
    /// </summary>
    private static string MarketingPlanClass(MarketingPlan plan)
    {
        var classes = new List<string> { "mkt-plan-card" };
        if (plan.Code == "STARTER") classes.Add("is-starter");
        if (plan.Recommended) classes.Add("is-recommended");
        if (plan.Code == "ENTERPRISE") classes.Add("is-enterprise");
        return string.Join(" ", classes);
    }
    private string StructuredData => JsonSerializer.Serialize(new Dictionary<string, object>
    {
        ["@context"] = "https://schema.org",
        ["@type"] = "WebPage",
        ["name"] = Page.Title,
        ["description"] = Page.Description,
        ["url"] = CanonicalUrl,
        ["isPartOf"] = new Dictionary<string, object>
        {
            ["@type"] = "WebSite",
            ["name"] = "GaldaNo",
            ["url"] = "https://pos-product.example/"
        },
        ["about"] = new Dictionary<string, object>
        {
            ["@type"] = "SoftwareApplication",
            ["name"] = "GaldaNo",
            ["applicationCategory"] = "BusinessApplication"
        }
    });

    /// <summary>
    /// Runs on every parameter update and, through ChoosePageAgain, on every navigation between
    /// these routes that reuses the same instance, so the page is chosen again each time.
    /// </summary>
    protected override void OnParametersSet()
    {
        // AbsolutePath excludes the query and fragment, and Trim('/') drops the leading and any
        // trailing slashes. For example, "/Pricing/?x=1" becomes "pricing" and
        // "/contact?plan=STARTER" becomes "contact".
        var routePath = Navigation.ToAbsoluteUri(Navigation.Uri).AbsolutePath.Trim('/').ToLowerInvariant();
        // A non-blank Slug takes precedence over the path, so /solutions/Retail-POS resolves to
        // "retail-pos". For /support, Slug is null and the path gives "support".
        var key = !string.IsNullOrWhiteSpace(Slug)
            ? Slug.Trim().ToLowerInvariant()
            : routePath;
        // An unknown key, such as the slug "kiosk" or a path that is not a table key, falls back
        // to the restaurant record instead of failing.
        Page = Pages.TryGetValue(key, out var selectedPage) ? selectedPage : Pages["restaurant-pos"];
    }

    /// <summary>
    /// Between /pricing, /support and /contact the Slug parameter stays null, so Blazor does not
    /// set parameters again; the page is chosen again when the location changes.
    /// </summary>
    protected override void OnInitialized() => Navigation.LocationChanged += ChoosePageAgain;

    /// <summary>
    /// LocationChanged can be raised outside the renderer's synchronization context, so the work is
    /// marshalled through InvokeAsync and the returned task is discarded. When Slug also changes,
    /// Blazor's own parameter pass chooses the same record, so running selection twice gives the
    /// same result.
    /// </summary>
    private void ChoosePageAgain(object? sender, LocationChangedEventArgs e) => _ = InvokeAsync(() =>
    {
        OnParametersSet();
        StateHasChanged();
    });

    /// <summary>
    /// Removes the handler so NavigationManager no longer holds this instance or calls
    /// StateHasChanged on it once the component leaves the page.
    /// </summary>
    public void Dispose() => Navigation.LocationChanged -= ChoosePageAgain;

    /// <summary>
    /// Builds eight records. Each key must equal the slug for a /solutions page, or the path
    /// without slashes for a fixed route, because those are the only keys OnParametersSet produces.
    /// For example, /solutions/gst-billing yields "gst-billing" and /support yields "support".
    /// </summary>
    private static IReadOnlyDictionary<string, MarketingPage> BuildPages()
    {
        var pages = new Dictionary<string, MarketingPage>(StringComparer.OrdinalIgnoreCase);

        // The fallback record. It is looked up by this exact key in the Page initializer and in
        // OnParametersSet, so renaming the key means changing those lookups too.
        pages["restaurant-pos"] = new MarketingPage(
            Path: "/solutions/restaurant-pos",
            Title: "Restaurant POS software",
            Description: "Restaurant POS and KOT software for faster billing, tables, kitchen routing, takeaway and outlet reporting.",
            Icon: "restaurant",
            Eyebrow: "Restaurant operations",
            Heading: "Serve every table, counter and kitchen from one calm workspace.",
            Introduction: "GaldaNo connects captain ordering, tables, KOT, billing, recipes, stock and shift settlement without slowing down service.",
            CardTitle: "Restaurant command centre",
            CardText: "Orders move cleanly from guest to kitchen to payment.",
            VisualLabel: "Restaurant POS overview",
            Metrics:
            [
                new Metric("Tables", "Live"),
                new Metric("KOT", "Routed"),
                new Metric("Shift", "Matched")
            ],
            FeatureHeading: "Everything your service team needs, without the clutter.",
            FeatureIntroduction: "Run dine-in, takeaway and kitchen operations with controls designed for real service pressure.",
            Features:
            [
                new Feature("table_restaurant", "Tables and service modes", "Manage dine-in, takeaway, counter sale, tokens and parked orders from one billing flow."),
                new Feature("restaurant_menu", "Kitchen and KOT routing", "Send the right items to the right preparation station with controlled reprints and status tracking."),
                new Feature("payments", "Fast GST checkout", "Collect cash, card, UPI, credit or split payments with discounts and coupon permissions."),
                new Feature("inventory_2", "Recipe-aware stock", "Connect recipes, ingredients, purchase receiving and consumption for more dependable stock."),
                new Feature("badge", "Shift accountability", "Reconcile cashier collections, payment modes, open bills and manager-assisted closing."),
                new Feature("analytics", "Outlet intelligence", "Review sales, taxes, costs, profit, item demand and shift variance by outlet or business day.")
            ],
            FlowHeading: "From order capture to a reconciled close.",
            FlowText: "Keep the customer-facing flow fast while GaldaNo maintains the operational record behind every order.",
            Steps:
            [
                new FlowStep("Take the order", "Choose the table or service mode and add items with variants and notes."),
                new FlowStep("Route preparation", "Create controlled KOTs for the relevant kitchen departments."),
                new FlowStep("Collect payment", "Apply authorized offers and settle through the customer’s preferred mode."),
                new FlowStep("Close with confidence", "Match shift collections with invoices, cash and digital settlement.")
            ],
            CtaHeading: "Give your restaurant one dependable operating rhythm.",
            CtaText: "Start with one outlet and keep the same controls as your brand grows.");

        // Like the other solution records, its Path repeats its key under /solutions, so the
        // canonical URL matches the route that selected it.
        pages["retail-pos"] = new MarketingPage(
            Path: "/solutions/retail-pos",
            Title: "Retail POS software",
            Description: "Barcode-first retail POS with variants, serial and IMEI tracking, inventory, commissions, GST invoices and multi-outlet reporting.",
            Icon: "point_of_sale",
            Eyebrow: "Retail checkout",
            Heading: "A scan-first counter built for products, variants and real retail speed.",
            Introduction: "Sell by barcode, SKU, model, colour, size or IMEI while stock, commissions, invoices and customer history stay connected.",
            CardTitle: "Smart retail counter",
            CardText: "Fast product discovery with clear payment and fulfilment controls.",
            VisualLabel: "Retail POS overview",
            Metrics:
            [
                new Metric("Scan", "Ready"),
                new Metric("Stock", "Live"),
                new Metric("Invoice", "GST")
            ],
            FeatureHeading: "Retail depth without restaurant-only distractions.",
            FeatureIntroduction: "GaldaNo adapts the counter to mobile, garments, stationery, grocery and other product-led businesses.",
            Features:
            [
                new Feature("barcode", "Barcode-first selling", "Scan POS barcodes, universal barcodes, SKU or serial values and resolve the exact sellable item."),
                new Feature("style", "Variants that fit the trade", "Handle model, storage, colour, size, pack and other profile-aware combinations."),
                new Feature("qr_code_2", "Serial and IMEI control", "Receive, sell and trace unique devices with warranty-friendly transaction history."),
                new Feature("inventory", "Outlet stock accuracy", "Track receiving, adjustment, transfer-ready balances, reorder thresholds and ageing."),
                new Feature("workspace_premium", "Sales commissions", "Attach product commission rules and preserve salesperson attribution on each bill."),
                new Feature("receipt_long", "Professional invoices", "Use outlet-controlled numbering, GST treatment, offers, coupons and flexible receipt formats.")
            ],
            FlowHeading: "From scan to stock ledger in one transaction.",
            FlowText: "Every sale should be quick for the cashier and complete for the owner’s records.",
            Steps:
            [
                new FlowStep("Find the exact item", "Search, scan or select the product and its precise variant or serial."),
                new FlowStep("Build the customer bill", "Attach customer, salesperson, discount or coupon under role permissions."),
                new FlowStep("Settle and issue", "Collect payment and create the correct outlet invoice number."),
                new FlowStep("Update control records", "Reduce stock and refresh sales, margin and commission reporting.")
            ],
            CtaHeading: "Make every counter fast, traceable and owner-ready.",
            CtaText: "Use a premium retail experience that remains comfortable during the busiest hours.");

        pages["inventory-management"] = new MarketingPage(
            Path: "/solutions/inventory-management",
            Title: "Inventory management software",
            Description: "Multi-outlet inventory software for purchasing, GRN, variants, batches, serial numbers, adjustments, valuation and stock reporting.",
            Icon: "inventory_2",
            Eyebrow: "Inventory control",
            Heading: "Know what you have, where it moved and what needs attention next.",
            Introduction: "GaldaNo connects products, purchase receiving, stock movement and sales so outlet teams work from one auditable quantity record.",
            CardTitle: "Inventory control tower",
            CardText: "Availability, movement and risk in one operational view.",
            VisualLabel: "Inventory overview",
            Metrics:
            [
                new Metric("Items", "Tracked"),
                new Metric("Low stock", "Alerted"),
                new Metric("Audit", "Ready")
            ],
            FeatureHeading: "Operational inventory controls for every supported business profile.",
            FeatureIntroduction: "Use the right level of traceability—from simple pieces to variants, batches, recipes and unique serials.",
            Features:
            [
                new Feature("local_shipping", "Purchasing and GRN", "Receive supplier stock against structured purchase and goods-receipt records."),
                new Feature("sync_alt", "Movement integrity", "Record sale, return, adjustment and receiving movements with concurrency-safe balances."),
                new Feature("category", "Category intelligence", "Organize sellable inventory with business-profile templates and nested catalog groups."),
                new Feature("event_busy", "Batch and expiry", "Monitor batch quantities, expiry exposure and write-offs for relevant products."),
                new Feature("qr_code_scanner", "Serial traceability", "Follow each IMEI or serial-controlled unit from receipt through invoice and return."),
                new Feature("query_stats", "Valuation and ageing", "Review stock value, reorder need, movement ledger and slow-moving inventory.")
            ],
            FlowHeading: "One source of truth across receiving and selling.",
            FlowText: "Inventory stays dependable when every operational event contributes to the same ledger.",
            Steps:
            [
                new FlowStep("Build the catalog", "Define categories, products, units, variants and tracking rules."),
                new FlowStep("Receive accurately", "Capture GRN quantity, purchase cost, batch or serial information."),
                new FlowStep("Sell or adjust", "Post controlled movements from bills, returns and authorized corrections."),
                new FlowStep("Review exceptions", "Act on low stock, ageing, valuation and audit signals.")
            ],
            CtaHeading: "Replace stock guesswork with an auditable operating record.",
            CtaText: "Start simple and enable deeper traceability only where each business needs it.");

        pages["gst-billing"] = new MarketingPage(
            Path: "/solutions/gst-billing",
            Title: "GST billing software",
            Description: "GST billing software with HSN mapping, tax rules, outlet invoice series, returns, payment settlement and tax-ready sales reporting.",
            Icon: "request_quote",
            Eyebrow: "GST billing",
            Heading: "Create clear invoices with the right tax, series and outlet identity.",
            Introduction: "Configure GST once per tenant and outlet, then let GaldaNo apply approved tax rules consistently through billing and reporting.",
            CardTitle: "GST billing desk",
            CardText: "Structured tax treatment without slowing down checkout.",
            VisualLabel: "GST overview",
            Metrics:
            [
                new Metric("HSN", "Mapped"),
                new Metric("Series", "Outlet"),
                new Metric("Tax", "Reported")
            ],
            FeatureHeading: "Billing controls designed for operational accuracy.",
            FeatureIntroduction: "Give cashiers a simple counter while owners retain control of registrations, numbering and tax reporting.",
            Features:
            [
                new Feature("account_balance", "Legal entity setup", "Maintain legal entities, GST registrations and outlet mappings inside the tenant boundary."),
                new Feature("format_list_numbered", "Outlet invoice series", "Control prefixes, counters and active numbering separately for each operating outlet."),
                new Feature("rule", "HSN and tax rules", "Map products to HSN and approved GST rules with taxable and exempt treatment."),
                new Feature("assignment_return", "Returns and adjustments", "Keep sales returns and refunds linked to the original commercial transaction."),
                new Feature("payments", "Payment settlement", "Separate cash, UPI, card, credit and split collections for clear reconciliation."),
                new Feature("summarize", "Tax-ready reporting", "Review taxable value, GST totals and invoice activity for the selected period and outlet.")
            ],
            FlowHeading: "Configured centrally, applied consistently at the counter.",
            FlowText: "The best billing experience keeps tax logic out of the cashier’s way while preserving complete records.",
            Steps:
            [
                new FlowStep("Configure registrations", "Link each outlet to the correct legal and GST identity."),
                new FlowStep("Define numbering", "Activate the required invoice series before allowing POS billing."),
                new FlowStep("Map the catalog", "Assign HSN and tax rules to products and variants."),
                new FlowStep("Bill and report", "Create invoices and review tax summaries from the same source data.")
            ],
            CtaHeading: "Make compliant billing feel like normal billing.",
            CtaText: "Bring outlet identity, tax treatment and payment settlement into one dependable workflow.");

        pages["multi-outlet-pos"] = new MarketingPage(
            Path: "/solutions/multi-outlet-pos",
            Title: "Multi-outlet POS software",
            Description: "Centralized multi-outlet POS for tenant-secure billing, outlet stock, staff permissions, shifts, reports and business-wide oversight.",
            Icon: "storefront",
            Eyebrow: "Multi-outlet control",
            Heading: "Let every outlet operate independently while ownership sees one business.",
            Introduction: "GaldaNo keeps numbering, stock, staff, shifts and reporting outlet-aware without fragmenting the company into disconnected systems.",
            CardTitle: "Multi-outlet command",
            CardText: "Local execution with centralized visibility and control.",
            VisualLabel: "Multi-outlet overview",
            Metrics:
            [
                new Metric("Outlets", "Connected"),
                new Metric("Roles", "Scoped"),
                new Metric("Reports", "Unified")
            ],
            FeatureHeading: "Built around the tenant and outlet boundaries that real chains need.",
            FeatureIntroduction: "Each outlet gets the right operational context while owners retain cross-outlet oversight.",
            Features:
            [
                new Feature("domain", "Tenant-secure foundation", "Keep every client’s identities, products, transactions and reports inside its own enforced boundary."),
                new Feature("store", "Outlet-aware operations", "Use outlet-specific location, invoice series, cash float, shifts, stock and print routes."),
                new Feature("manage_accounts", "Role-based teams", "Assign owner, manager, cashier and specialist permissions with outlet access controls."),
                new Feature("inventory_2", "Distributed inventory", "Review outlet balances and movement without mixing unrelated stock contexts."),
                new Feature("monitoring", "Consolidated reporting", "Compare outlets or view the entire tenant across sales, profit, tax and settlement."),
                new Feature("rocket_launch", "Profile-aware onboarding", "Prepare readiness tasks from the selected business profile and enabled capabilities.")
            ],
            FlowHeading: "Local teams move quickly; ownership stays informed.",
            FlowText: "The platform carries tenant and outlet context through each operational workflow.",
            Steps:
            [
                new FlowStep("Onboard the business", "Choose the profile, modules, owner and subscription controls."),
                new FlowStep("Configure outlets", "Create locations, series, shifts, staff access and local setup."),
                new FlowStep("Run independently", "Each outlet bills and reconciles in its own active workspace."),
                new FlowStep("Review centrally", "Ownership compares performance and resolves readiness or control gaps.")
            ],
            CtaHeading: "Grow outlets without multiplying disconnected systems.",
            CtaText: "Keep the operating model consistent while allowing each location to retain the setup it needs.");

        // The only record whose Path is /pricing, and therefore the only one for which
        // IsPricingPage turns on the plan grid.
        pages["pricing"] = new MarketingPage(
            Path: "/pricing",
            Title: "GaldaNo pricing",
            Description: "Flexible GaldaNo pricing for growing restaurants and retailers, with plans shaped around outlets, users and business capabilities.",
            Icon: "sell",
            Eyebrow: "Simple commercial model",
            Heading: "Start with the capabilities your business needs and expand when you grow.",
            Introduction: "GaldaNo plans are designed around real operating scope—outlets, users and enabled capabilities—without forcing restaurant features onto retail businesses.",
            CardTitle: "Plan your rollout",
            CardText: "Choose the operational footprint first; finalize the plan with our team.",
            VisualLabel: "Pricing overview",
            Metrics:
            [
                new Metric("Pilot", "Guided"),
                new Metric("Plan", "Flexible"),
                new Metric("Growth", "Ready")
            ],
            FeatureHeading: "A plan structure that follows your business.",
            FeatureIntroduction: "We confirm the right plan after understanding outlet count, users, business profile and required traceability.",
            Features:
            [
                new Feature("looks_one", "Guided pilot", "Validate billing, catalog, staff, shifts and reports with a controlled first outlet."),
                new Feature("storefront", "Outlet-based scale", "Add locations while keeping centralized ownership and outlet-aware operations."),
                new Feature("group", "Role-based users", "Configure the right staff access for cashiers, managers, kitchen and operational teams."),
                new Feature("extension", "Capability-based setup", "Enable variants, serial/IMEI, batch, recipes, KOT or Print Bridge where relevant."),
                new Feature("support_agent", "Onboarding support", "Prepare the tenant, owner, outlet, series, catalog and readiness handoff."),
                new Feature("trending_up", "Growth review", "Review capacity and plan fit as transaction volume and outlet count increase.")
            ],
            FlowHeading: "A practical path from pilot to production rollout.",
            FlowText: "We recommend proving the operational flow first, then expanding the same tenant with confidence.",
            Steps:
            [
                new FlowStep("Share your business profile", "Tell us the trade, outlet count, users and current billing workflow."),
                new FlowStep("Review required capabilities", "Select the modules and traceability that matter to your operations."),
                new FlowStep("Run a guided pilot", "Configure one production-like outlet and complete the readiness checklist."),
                new FlowStep("Confirm the rollout plan", "Finalize commercial scope and onboard the remaining outlets.")
            ],
            CtaHeading: "Get a plan shaped around how you actually operate.",
            CtaText: "Book a short discovery call and we’ll recommend the cleanest GaldaNo starting point.");

        pages["support"] = new MarketingPage(
            Path: "/support",
            Title: "GaldaNo support",
            Description: "Get onboarding, billing, inventory, POS, Print Bridge and account support for your GaldaNo business workspace.",
            Icon: "support_agent",
            Eyebrow: "Customer support",
            Heading: "Operational help that understands the counter, not just the software.",
            Introduction: "Get assistance with onboarding, outlet readiness, billing flows, inventory, permissions, printing and production health.",
            CardTitle: "Support workspace",
            CardText: "Clear routing for onboarding, operations and technical assistance.",
            VisualLabel: "Support overview",
            Metrics:
            [
                new Metric("Onboarding", "Guided"),
                new Metric("Operations", "Supported"),
                new Metric("Health", "Checked")
            ],
            FeatureHeading: "Help organized around the stage of your GaldaNo journey.",
            FeatureIntroduction: "Use the right support path for setup questions, live operational assistance or technical diagnostics.",
            Features:
            [
                new Feature("rocket_launch", "Onboarding assistance", "Get help preparing the tenant, owner, outlets, series, staff and initial catalog."),
                new Feature("point_of_sale", "POS workflow support", "Resolve billing, payment, discount, coupon, shift or parked-sale questions."),
                new Feature("inventory", "Inventory assistance", "Review receiving, stock movement, variants, serials, batches and adjustments."),
                new Feature("print", "Printing and Print Bridge", "Configure routes, templates, receipt sizes and local bridge connectivity."),
                new Feature("admin_panel_settings", "Access and permissions", "Understand role permissions, outlet scope and owner-admin controls."),
                new Feature("health_and_safety", "Production health", "Check website, API, database readiness and service availability.")
            ],
            FlowHeading: "Give support the context needed to help quickly.",
            FlowText: "Include the tenant, outlet, user, time and exact workflow whenever reporting an operational issue.",
            Steps:
            [
                new FlowStep("Identify the workspace", "Share the tenant and outlet where the issue occurred."),
                new FlowStep("Describe the workflow", "Explain the action, expected result and visible message."),
                new FlowStep("Attach useful evidence", "Provide a screenshot, time and affected user without sharing passwords."),
                new FlowStep("Validate the resolution", "Repeat the workflow and confirm the operational record is correct.")
            ],
            CtaHeading: "Need help with your GaldaNo workspace?",
            CtaText: "Contact the GaldaNo team with the business and outlet context so we can route your request correctly.");

        // Plan links from the pricing grid land here. Their query string does not affect the
        // lookup, so this record is shown whatever plan or cycle the link carried.
        pages["contact"] = new MarketingPage(
            Path: "/contact",
            Title: "Contact GaldaNo",
            Description: "Contact GaldaNo for a product demo, onboarding discussion, pricing review or support for restaurant and retail billing operations.",
            Icon: "forum",
            Eyebrow: "Talk to GaldaNo",
            Heading: "Tell us how your counters work. We’ll show you the right GaldaNo flow.",
            Introduction: "Whether you run food service, retail or multiple outlets, start with a focused conversation about billing, stock, staff and reporting.",
            CardTitle: "Start the conversation",
            CardText: "Email support@pos-product.example with your business profile and city.",
            VisualLabel: "Contact overview",
            Metrics:
            [
                new Metric("Email", "Open"),
                new Metric("Demo", "Guided"),
                new Metric("Nagpur", "India")
            ],
            FeatureHeading: "A better demo starts with your real workflow.",
            FeatureIntroduction: "Share a few operational details so the session can focus on the screens and controls that matter to your team.",
            Features:
            [
                new Feature("business", "Business profile", "Tell us whether you operate restaurants, cafes, bakeries, mobile retail, garments or another trade."),
                new Feature("storefront", "Outlet footprint", "Share the number of current outlets and the locations you plan to add."),
                new Feature("groups", "Team structure", "Estimate owners, managers, cashiers and operational users."),
                new Feature("inventory_2", "Inventory depth", "Mention variants, serials, batches, recipes, purchasing or expiry requirements."),
                new Feature("receipt_long", "Billing needs", "Describe GST registration, invoice formats, payments, discounts and coupons."),
                new Feature("mail", "Direct contact", "Email support@pos-product.example to schedule the next conversation.")
            ],
            FlowHeading: "From discovery to a useful product walkthrough.",
            FlowText: "We use the information you share to prepare a relevant demonstration instead of a generic tour.",
            Steps:
            [
                new FlowStep("Send your profile", "Email the business type, city, outlet count and contact details."),
                new FlowStep("Confirm priorities", "Choose the billing, inventory, reporting and staff workflows to review."),
                new FlowStep("Attend the demo", "See the relevant food-service or retail experience with your use cases."),
                new FlowStep("Plan the pilot", "Agree the first outlet, onboarding inputs and readiness checks.")
            ],
            CtaHeading: "Let’s design the right first GaldaNo rollout.",
            CtaText: "Email support@pos-product.example and include your business name, city and preferred contact time.");

        return pages;
    }

    /// <summary>
    /// Holds all text for one page. Path feeds the canonical URL and the pricing check. The list
    /// members feed the metric, feature and step loops, which render whatever counts they hold.
    /// </summary>
    private sealed record MarketingPage(
        string Path,
        string Title,
        string Description,
        string Icon,
        string Eyebrow,
        string Heading,
        string Introduction,
        string CardTitle,
        string CardText,
        string VisualLabel,
        IReadOnlyList<Metric> Metrics,
        string FeatureHeading,
        string FeatureIntroduction,
        IReadOnlyList<Feature> Features,
        string FlowHeading,
        string FlowText,
        IReadOnlyList<FlowStep> Steps,
        string CtaHeading,
        string CtaText);

    /// <summary>
    /// One label and value pair in the hero card's metrics grid; both are rendered as encoded text.
    /// </summary>
    private sealed record Metric(string Label, string Value);
    /// <summary>
    /// Icon is a material-icons glyph name rendered as text. Title and Description fill the heading
    /// and paragraph of one feature article.
    /// </summary>
    private sealed record Feature(string Icon, string Title, string Description);
    /// <summary>
    /// One step in the flow list. Its displayed number comes from its position in Steps, so
    /// reordering the list renumbers the steps.
    /// </summary>
    private sealed record FlowStep(string Title, string Description);

    /// <summary>
    /// One pricing card. Outlets, Users and Devices are display strings for the capacity tiles, and
    /// Code is matched exactly by the class, caption and link helpers. Recommended defaults to
    /// false, so only plans that pass true get the badge and the raised card style.
    /// </summary>
    private sealed record MarketingPlan(
        string Code,
        string Name,
        string Description,
        string Icon,
        string CommercialLabel,
        string Outlets,
        string Users,
        string Devices,
        IReadOnlyList<string> Features,
        string ActionLabel,
        bool Recommended = false);
}
