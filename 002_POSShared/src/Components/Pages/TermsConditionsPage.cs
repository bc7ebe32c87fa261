/*
 * Serves a public terms-and-conditions page as a Blazor component whose entire output is fixed
 * HTML held in string constants. BuildRenderTree sets the browser tab title through PageTitle and
 * sends meta and canonical-link tags to the document head through HeadContent. It then writes the
 * page body and a style block straight into the render tree as raw markup. The component has no
 * parameters, fields that change, injected services or event handlers, so every render produces
 * identical output. Because the markup strings are inserted unencoded, any edit to them must
 * itself be valid, correctly escaped HTML.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace POS.Shared.Components.Pages;

/// <summary>
/// AllowAnonymous lets an authorization-aware router show this page to visitors who are not signed
/// in. Layout wraps it in AuthLayout instead of the default layout, and Route binds it to this
/// exact path. The page is reachable only if the router scans the assembly that contains this
/// class.
/// </summary>
[AllowAnonymous]
[Layout(typeof(POS.Shared.Components.Layout.AuthLayout))]
[Route("/terms-and-conditions")]
public class TermsConditionsPage : ComponentBase
{
    /// <summary>
    /// Passed to AddContent rather than AddMarkupContent, so the text is HTML-encoded when
    /// rendered; the pipe and spaces need no escaping, but tags typed here would show up as literal
    /// text.
    /// </summary>
    private const string PageTitleText = "Terms and Conditions | GaldaNo";

    /// <summary>
    /// Emitted unencoded inside HeadContent, so it appears in the document head only where the app
    /// renders a HeadOutlet. The \r\n and leading spaces are only whitespace between tags and have
    /// no effect on how the browser reads them. Every attribute quote is escaped as \" because the
    /// value is a C# string literal.
    /// </summary>
    private const string HeadMarkup =
        "<meta name=\"description\" content=\"Review the terms and conditions governing access to and use of the GaldaNo platform and related services.\">\r\n" +
        "    <meta name=\"robots\" content=\"index,follow\">\r\n" +
        "    <link rel=\"canonical\" href=\"https://vendor.example/terms-and-conditions\">";

    /// <summary>
    /// Whole visible page body, inserted verbatim by AddMarkupContent. Every class it uses
    /// (policy-page, policy-header, policy-card, policy-alert, policy-danger, policy-contact-grid
    /// and the others) is styled only by StyleMarkup below, so renaming a class here requires the
    /// same rename there. The privacy link is a root-relative app route, while the mailto and tel
    /// links leave the app. The "Last updated" line in the hero section is plain text; nothing in
    /// the code keeps it in step with the rest of the content, so it has to be edited by hand along
    /// with the terms.
    /// </summary>
    private const string PageMarkup =
        "<main class=\"policy-page\"><header class=\"policy-header\"><a class=\"policy-brand\" href=\"/\" aria-label=\"GaldaNo home\"><img src=\"branding/galdano-wordmark-dark.svg\" alt=\"GaldaNo\"></a>\r\n" +
        "        <a class=\"policy-back\" href=\"/\">Back to website</a></header>\r\n\r\n" +
        "    <article class=\"policy-card\"><section class=\"policy-hero\"><span>Terms and Conditions</span>\r\n" +
        "            <h1>Terms and Conditions</h1>\r\n" +
        "            <p>Last updated: July 13, 2026</p></section>\r\n\r\n" +
        "        <div class=\"policy-alert\"><strong>Important notice:</strong>\r\n" +
        "            These Terms and Conditions govern your access to and use of the GaldaNo website, applications, POS, billing, inventory, accounting, GST, reporting, digital ordering and related services. By using GaldaNo, you agree to these terms.\r\n" +
        "        </div>\r\n\r\n" +
        "        <section><h2>1. Introduction</h2>\r\n" +
        "            <p>GaldaNo is a business billing and operations platform for restaurants, cafes, bakeries, cloud kitchens, QSRs, takeaway counters, mobile phone retailers, garment stores, grocery and marts, service counters and other retail businesses.</p>\r\n" +
        "            <p>GaldaNo is a product of <strong>Syrenix Software LLP</strong>, Nagpur, Maharashtra, India. References to \"GaldaNo\", \"we\", \"our\" or \"us\" mean Syrenix Software LLP and the GaldaNo product, unless the context requires otherwise.</p>\r\n" +
        "            <p>If you do not agree with these Terms, please do not access or use GaldaNo.</p></section>\r\n\r\n" +
        "        <section><h2>2. Definitions</h2>\r\n" +
        "            <ul><li><strong>Services</strong> means the GaldaNo website, POS, billing, KOT, inventory, GST, accounting, reporting, digital ordering, outlet management, support and related services.</li>\r\n" +
        "                <li><strong>Customer</strong> or <strong>you</strong> means the business, outlet owner, staff member, counter user, administrator or other person using the Services.</li>\r\n" +
        "                <li><strong>Business Data</strong> means data entered, generated or processed through GaldaNo, including products, prices, taxes, invoices, KOTs, orders, payments, customer records, stock and reports.</li>\r\n" +
        "                <li><strong>Account</strong> means your registered GaldaNo workspace, outlet, counter, user or subscription access.</li></ul></section>\r\n\r\n" +
        "        <section><h2>3. Eligibility and Account Registration</h2>\r\n" +
        "            <p>You may use GaldaNo only for lawful business purposes. You are responsible for providing accurate account, business, outlet, tax and contact information, and for keeping it updated.</p>\r\n" +
        "            <ul><li>You are responsible for all activity under your account, outlet, counter and staff users.</li>\r\n" +
        "                <li>You must keep login credentials confidential and restrict access to authorized users only.</li>\r\n" +
        "                <li>You must promptly notify us of unauthorized access, misuse or security concerns.</li>\r\n" +
        "                <li>We may suspend access if account information is false, incomplete, risky or used in violation of these Terms.</li></ul></section>\r\n\r\n" +
        "        <section><h2>4. License to Use GaldaNo</h2>\r\n" +
        "            <p>Subject to these Terms and payment of applicable fees, we grant you a limited, non-exclusive, non-transferable and revocable right to use GaldaNo for your internal business operations.</p>\r\n" +
        "            <p>You may not copy, resell, sublicense, reverse engineer, modify, misuse or attempt to gain unauthorized access to the Services, source code, databases, infrastructure or other customer accounts.</p></section>\r\n\r\n" +
        "        <section><h2>5. Acceptable Use</h2>\r\n" +
        "            <p>You agree to use GaldaNo responsibly and in compliance with applicable laws, including tax, GST, accounting, consumer, employment, data protection and payment-related requirements.</p>\r\n" +
        "            <ul><li>Do not use GaldaNo for illegal, fraudulent, harmful, deceptive or abusive activities.</li>\r\n" +
        "                <li>Do not upload malicious code, disrupt services, bypass security or interfere with other users.</li>\r\n" +
        "                <li>Do not submit false invoices, fake transactions or misleading business records.</li>\r\n" +
        "                <li>Do not use GaldaNo to send spam, unauthorized marketing or unlawful communications.</li>\r\n" +
        "                <li>Do not misuse demo, trial, support, integration or payment workflows.</li></ul></section>\r\n\r\n" +
        "        <section><h2>6. Business Data and Compliance</h2>\r\n" +
        "            <p>Your Business Data belongs to your business. You are responsible for verifying the accuracy of products, prices, discounts, tax/GST rates, invoices, purchase entries, stock values, customer records, staff records and reports generated through GaldaNo.</p>\r\n" +
        "            <p>GaldaNo helps you manage billing, inventory, GST, accounting and reporting workflows, but it does not replace professional tax, legal or accounting advice. You should review important records before filing returns, issuing final invoices or making business decisions.</p></section>\r\n\r\n" +
        "        <section><h2>7. Payments, Subscription and Billing</h2>\r\n" +
        "            <ul><li>Some GaldaNo features may require a paid subscription, plan, setup fee, renewal fee, usage fee or integration charge.</li>\r\n" +
        "                <li>Fees, plan limits, features and renewal terms may vary by business type, outlet count, modules, users, counters, devices and integrations.</li>\r\n" +
        "                <li>Taxes, GST, payment gateway fees or other statutory charges may be added where applicable.</li>\r\n" +
        "                <li>Unless agreed otherwise in writing, fees paid for subscriptions, setup, customization, onboarding or renewals are non-refundable.</li>\r\n" +
        "                <li>We may suspend or restrict services for overdue payments, failed renewals or payment disputes.</li></ul></section>\r\n\r\n" +
        "        <section><h2>8. Trials, Demos and Beta Features</h2>\r\n" +
        "            <p>We may offer demos, trials, pilot access, beta modules or early features. These may be limited, changed, withdrawn or discontinued at any time. Trial or beta features may not include all production safeguards and should not be relied on for critical business use unless we confirm otherwise in writing.</p></section>\r\n\r\n" +
        "        <section><h2>9. Integrations and Third-Party Services</h2>\r\n" +
        "            <p>GaldaNo may connect with payment providers, printers, delivery platforms, WhatsApp or SMS providers, analytics tools, hosting services, accounting tools and other third-party systems. Third-party services are governed by their own terms, charges and policies.</p>\r\n" +
        "            <p>We are not responsible for delays, outages, errors, pricing changes, data handling or service failures caused by third-party platforms, networks, devices, operating systems, printers or payment providers.</p></section>\r\n\r\n" +
        "        <section><h2>10. Hardware, Devices and Local Setup</h2>\r\n" +
        "            <p>GaldaNo may be used across desktops, tablets, mobiles, counters, printers and related hardware where supported. You are responsible for maintaining compatible devices, browsers, internet, local network, printer configuration and operating system updates.</p>\r\n" +
        "            <p>Performance can be affected by device quality, network speed, browser settings, local printer drivers, power issues and third-party software installed on your systems.</p></section>\r\n\r\n" +
        "        <section><h2>11. Intellectual Property</h2>\r\n" +
        "            <p>GaldaNo, its software, website, designs, workflows, logos, brand assets, reports, templates, code, documentation and related materials are owned by Syrenix Software LLP or its licensors. These Terms do not transfer any intellectual property rights to you.</p>\r\n" +
        "            <p>You may not use GaldaNo branding, screenshots, marketing material or product assets in a misleading way or without permission, except for reasonable internal business use.</p></section>\r\n\r\n" +
        "        <section><h2>12. Confidentiality</h2>\r\n" +
        "            <p>Both parties may receive confidential business, technical, pricing, product, customer or operational information. Each party agrees to protect confidential information with reasonable care and use it only for purposes related to the Services.</p></section>\r\n\r\n" +
        "        <section><h2>13. Privacy</h2>\r\n" +
        "            <p>Our collection and use of personal and business information is described in our <a href=\"/privacy-policy\">Privacy Policy</a>. By using GaldaNo, you agree that we may process information as described there and as required to provide the Services.</p></section>\r\n\r\n" +
        "        <section><h2>14. Service Availability and Support</h2>\r\n" +
        "            <p>We work to keep GaldaNo reliable and secure, but we do not guarantee uninterrupted, error-free or always-available service. Maintenance, upgrades, network issues, hosting incidents, device problems or third-party outages may affect access.</p>\r\n" +
        "            <p>Support may be provided by email, phone, remote assistance or other channels based on your plan and business requirements.</p></section>\r\n\r\n" +
        "        <section><h2>15. Disclaimer</h2>\r\n" +
        "            <div class=\"policy-danger\"><strong>As-is basis:</strong>\r\n" +
        "                GaldaNo is provided on an \"as is\" and \"as available\" basis to the maximum extent permitted by law. We disclaim warranties of merchantability, fitness for a particular purpose, non-infringement, uninterrupted operation, error-free results, financial outcome, tax accuracy or business profitability.\r\n" +
        "            </div></section>\r\n\r\n" +
        "        <section><h2>16. Limitation of Liability</h2>\r\n" +
        "            <p>To the maximum extent permitted by law, Syrenix Software LLP and GaldaNo will not be liable for indirect, incidental, special, consequential, punitive or exemplary damages, including loss of profit, revenue, goodwill, data, business opportunity, customers or expected savings.</p>\r\n" +
        "            <p>Our total liability for any claim related to the Services will not exceed the amount paid by you to GaldaNo for the affected paid service during the three months immediately before the event giving rise to the claim.</p></section>\r\n\r\n" +
        "        <section><h2>17. Suspension and Termination</h2>\r\n" +
        "            <p>We may suspend or terminate access if you violate these Terms, fail to pay fees, misuse the Services, create security risk, breach law, infringe rights or use GaldaNo in a way that harms the platform or other users.</p>\r\n" +
        "            <p>You may stop using GaldaNo at any time. Certain legal, payment, tax, audit, confidentiality and liability obligations may continue after termination.</p></section>\r\n\r\n" +
        "        <section><h2>18. Changes to These Terms</h2>\r\n" +
        "            <p>We may update these Terms from time to time. Updated Terms will be posted on this page with a revised \"Last updated\" date. Continued use of GaldaNo after changes are posted means you accept the updated Terms.</p></section>\r\n\r\n" +
        "        <section><h2>19. Governing Law and Jurisdiction</h2>\r\n" +
        "            <p>These Terms are governed by the laws of India. Subject to applicable law, courts located in Nagpur, Maharashtra, India will have jurisdiction over disputes arising from or relating to these Terms or the Services.</p></section>\r\n\r\n" +
        "        <section><h2>20. Contact Us</h2>\r\n" +
        "            <div class=\"policy-contact-grid\"><div><strong>Support</strong>\r\n" +
        "                    <a href=\"mailto:support@vendor.example\">support@vendor.example</a></div>\r\n" +
        "                <div><strong>Sales</strong>\r\n" +
        "                    <a href=\"mailto:sales@vendor.example\">sales@vendor.example</a></div>\r\n" +
        "                <div><strong>Compliance</strong>\r\n" +
        "                    <a href=\"mailto:compliance@vendor.example\">compliance@vendor.example</a></div>\r\n" +
        "                <div><strong>Phone</strong>\r\n" +
        "                    <a href=\"tel:+910000000000\">+91 0000000000</a></div></div>\r\n" +
        "            <p><strong>Syrenix Software LLP</strong><br>Nagpur, Maharashtra, India</p></section></article></main>\r\n\r\n";

    /// <summary>
    /// A plain style element rendered into the page body, not CSS isolation, so these rules are
    /// global. They apply to any element carrying a policy-* class anywhere on the page while this
    /// component is shown, including elements in the layout. Under the 680px media query, page
    /// padding drops from 28px to 16px and card padding from 42px to 24px. The contact grid also
    /// goes from two columns to one: its four cells render as four rows instead of a 2×2 block. The
    /// header switches from flex to a single-column grid, which stacks the brand link above the
    /// back link. The grid-template-columns rule on .policy-header only takes effect because
    /// display: grid is set in the same query.
    /// </summary>
    private const string StyleMarkup =
        "<style>\r\n" +
        "    .policy-page {\r\n" +
        "        min-height: 100vh;\r\n" +
        "        padding: 28px;\r\n" +
        "        color: #101725;\r\n" +
        "        font-family: \"Public Sans\", Arial, sans-serif;\r\n" +
        "        background:\r\n" +
        "            radial-gradient(circle at 80% 10%, rgba(20, 184, 166, .12), transparent 22%),\r\n" +
        "            linear-gradient(135deg, #f8fafc, #eefaf7);\r\n" +
        "    }\r\n\r\n" +
        "    .policy-header {\r\n" +
        "        display: flex;\r\n" +
        "        align-items: center;\r\n" +
        "        justify-content: space-between;\r\n" +
        "        gap: 24px;\r\n" +
        "        max-width: 1060px;\r\n" +
        "        margin: 0 auto 22px;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-brand img {\r\n" +
        "        display: block;\r\n" +
        "        width: 168px;\r\n" +
        "        height: 44px;\r\n" +
        "        object-fit: contain;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-back {\r\n" +
        "        min-height: 44px;\r\n" +
        "        padding: 0 18px;\r\n" +
        "        border: 1px solid rgba(8, 123, 116, .18);\r\n" +
        "        border-radius: 999px;\r\n" +
        "        display: inline-flex;\r\n" +
        "        align-items: center;\r\n" +
        "        color: #087b74;\r\n" +
        "        font-weight: 700;\r\n" +
        "        text-decoration: none;\r\n" +
        "        background: rgba(255, 255, 255, .86);\r\n" +
        "    }\r\n\r\n" +
        "    .policy-card {\r\n" +
        "        max-width: 1060px;\r\n" +
        "        margin: 0 auto;\r\n" +
        "        padding: 42px;\r\n" +
        "        border: 1px solid rgba(16, 23, 37, .08);\r\n" +
        "        border-radius: 24px;\r\n" +
        "        background: rgba(255, 255, 255, .96);\r\n" +
        "        box-shadow: 0 34px 90px rgba(16, 23, 37, .1);\r\n" +
        "    }\r\n\r\n" +
        "    .policy-hero {\r\n" +
        "        padding-bottom: 26px;\r\n" +
        "        border-bottom: 1px solid rgba(8, 123, 116, .18);\r\n" +
        "    }\r\n\r\n" +
        "    .policy-hero span {\r\n" +
        "        color: #087b74;\r\n" +
        "        font-size: 13px;\r\n" +
        "        font-weight: 700;\r\n" +
        "        letter-spacing: .13em;\r\n" +
        "        text-transform: uppercase;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-hero h1 {\r\n" +
        "        margin: 10px 0 0;\r\n" +
        "        font-size: clamp(36px, 4vw, 54px);\r\n" +
        "        line-height: 1.06;\r\n" +
        "        font-weight: 600;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-hero p {\r\n" +
        "        margin: 12px 0 0;\r\n" +
        "        color: #657084;\r\n" +
        "        font-weight: 650;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-card section {\r\n" +
        "        margin-top: 30px;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-card h2 {\r\n" +
        "        margin: 0 0 12px;\r\n" +
        "        padding-left: 14px;\r\n" +
        "        border-left: 4px solid #087b74;\r\n" +
        "        color: #087b74;\r\n" +
        "        font-size: 24px;\r\n" +
        "        line-height: 1.22;\r\n" +
        "        font-weight: 600;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-card p,\r\n" +
        "    .policy-card li {\r\n" +
        "        color: #334155;\r\n" +
        "        font-size: 15px;\r\n" +
        "        line-height: 1.74;\r\n" +
        "        font-weight: 550;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-card a {\r\n" +
        "        color: #087b74;\r\n" +
        "        font-weight: 700;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-card ul {\r\n" +
        "        display: grid;\r\n" +
        "        gap: 7px;\r\n" +
        "        margin: 12px 0 0;\r\n" +
        "        padding-left: 22px;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-alert {\r\n" +
        "        margin-top: 24px;\r\n" +
        "        padding: 16px 18px;\r\n" +
        "        border: 1px solid rgba(245, 158, 11, .28);\r\n" +
        "        border-left: 4px solid #f59e0b;\r\n" +
        "        border-radius: 12px;\r\n" +
        "        background: #fffbeb;\r\n" +
        "        color: #78350f;\r\n" +
        "        line-height: 1.65;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-danger {\r\n" +
        "        margin-top: 16px;\r\n" +
        "        padding: 18px;\r\n" +
        "        border: 1px solid rgba(239, 68, 68, .24);\r\n" +
        "        border-left: 4px solid #ef4444;\r\n" +
        "        border-radius: 14px;\r\n" +
        "        background: #fef2f2;\r\n" +
        "        color: #7f1d1d;\r\n" +
        "        line-height: 1.7;\r\n" +
        "        font-weight: 600;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-contact-grid {\r\n" +
        "        display: grid;\r\n" +
        "        grid-template-columns: repeat(2, minmax(0, 1fr));\r\n" +
        "        gap: 14px;\r\n" +
        "        margin: 18px 0;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-contact-grid div {\r\n" +
        "        padding: 18px;\r\n" +
        "        border: 1px solid rgba(8, 123, 116, .14);\r\n" +
        "        border-radius: 14px;\r\n" +
        "        background: #ecfdf5;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-contact-grid strong,\r\n" +
        "    .policy-contact-grid a {\r\n" +
        "        display: block;\r\n" +
        "    }\r\n\r\n" +
        "    .policy-contact-grid strong {\r\n" +
        "        margin-bottom: 6px;\r\n" +
        "        color: #101725;\r\n" +
        "        font-weight: 600;\r\n" +
        "    }\r\n\r\n" +
        "    @media (max-width: 680px) {\r\n" +
        "        .policy-page {\r\n" +
        "            padding: 16px;\r\n" +
        "        }\r\n\r\n" +
        "        .policy-header,\r\n" +
        "        .policy-contact-grid {\r\n" +
        "            grid-template-columns: 1fr;\r\n" +
        "        }\r\n\r\n" +
        "        .policy-header {\r\n" +
        "            display: grid;\r\n" +
        "        }\r\n\r\n" +
        "        .policy-card {\r\n" +
        "            padding: 24px;\r\n" +
        "            border-radius: 18px;\r\n" +
        "        }\r\n" +
        "    }\r\n" +
        "</style>";

    /// <summary>
    /// Writes the render tree by hand instead of from a .razor template. The sequence numbers 0–9
    /// are fixed literals that rise in source order. Blazor's diff matches frames between renders
    /// by these numbers, so any edit must keep each call's number constant and must not compute
    /// them at run time. The nested builders inside the two lambdas (numbers 2 and 6) belong to
    /// separate child fragments with their own frame sequences.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // PageTitle takes its title through a parameter named ChildContent. The attribute name on
        // the next line is a string, so a typo there compiles but throws at run time when Blazor
        // tries to set an unknown parameter.
        builder.OpenComponent<PageTitle>(0);
        // The explicit RenderFragment cast gives the lambda a delegate type. Without it,
        // AddAttribute's overloads have no target type to infer from and the call does not
        // compile. The lambda's builder writes the title as encoded text.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, PageTitleText)));
        // Closes the frame opened by OpenComponent<PageTitle>; each OpenComponent needs exactly
        // one matching CloseComponent, or the later frames would be nested inside PageTitle.
        builder.CloseComponent();
        // Whitespace-only markup between the two head components; it only formats the output and
        // has no visible effect.
        builder.AddMarkupContent(3, "\r\n");

        // HeadContent moves its ChildContent out of the page body and into the HeadOutlet. The
        // tags therefore end up in the document head, not where this component sits in the page.
        builder.OpenComponent<HeadContent>(4);
        // AddMarkupContent inserts HeadMarkup as raw HTML, unlike the encoded title above. That is
        // what lets the meta and link tags become real elements rather than escaped text.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(headBuilder => headBuilder.AddMarkupContent(6, HeadMarkup)));
        // Ends the HeadContent frame so that the body markup below stays in the page and is not
        // sent to the head.
        builder.CloseComponent();
        // Whitespace spacing in the output only; it does not change the layout.
        builder.AddMarkupContent(7, "\r\n\r\n");

        // The whole body is one markup frame. Because the string is constant, the diff finds
        // nothing to update on later renders. Splitting it into several frames would need new
        // sequence numbers placed after 7 and before the style frame.
        builder.AddMarkupContent(8, PageMarkup);
        // Emitted after the body, so the style element follows the main element in the DOM. It is
        // last in sequence, so a new frame inserted before it needs a number between 8 and 9's
        // neighbours, which means renumbering this call.
        builder.AddMarkupContent(9, StyleMarkup);
    }
}
