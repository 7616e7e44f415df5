/*
 * Shows legal and privacy text inside a settings page, choosing one of two layouts when the page
 * is constructed. If the dependency container has an IPrivacyPolicyHelper registered, the
 * constructor asks it for an HTML string, shows that string in a full-size web view, and returns.
 * Otherwise it calls Build, which replaces the page content with a scrollable stack of styled
 * labels holding a built-in policy text. One heading in that text includes the app name taken from
 * the injected INamesAndIdentifiers. The choice is made once, and nothing later switches between
 * the two layouts. The only interactive element is a tappable span near the end of the built-in
 * text, which opens the device's email composer through Xamarin.Essentials.
 */
using System;
using Caltalia.Core.Helpers;
using Caltalia.NET.Resx;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caltalia.NET.Pages.Settings.ItemPages
{
	/// <summary>
	/// Settings page for legal and privacy content. All layout work happens in the constructor, so
	/// the content is fixed for the life of the instance. A change to the helper registration only
	/// affects pages created after that change.
	/// </summary>
	public class LegalPage : CaltaliaPage, ILegalPage
    {
        /// <summary>
        /// Read only by Build, which takes AppName from it for one heading; the web view path never
        /// uses it. It must be assigned before Build runs, because the heading concatenation
        /// dereferences it and would throw a null reference exception if it were still unset or if
        /// a null object were injected.
        /// </summary>
        INamesAndIdentifiers _namesAndIdentifiers;

        /// <summary>
        /// The messaging helper is passed straight to the base page and is not kept here. The
        /// container helper is used only inside this constructor to choose the layout, so it is not
        /// stored either.
        /// </summary>
        public LegalPage(INamesAndIdentifiers namesAndIdentifiers, IMessagingHelper messagingHelper, IContainerHelper containerHelper) : base(messagingHelper)
        {
            // Assigned before the branch, so it is set whichever layout is chosen, even though
            // only the Build path reads it.
            _namesAndIdentifiers = namesAndIdentifiers;
            // This attached property is read by a hosting NavigationPage. Setting it to true keeps
            // the bar and its back button visible when this page is pushed. That bar is the way
            // the user leaves this page, since neither layout adds its own close control.
            NavigationPage.SetHasNavigationBar(this,true);
            // The title is set before the branch, so the web view variant gets a title as well as
            // the built-in text variant.
            Title = "Legal and Privacy".T();
            // Checking registration first means Resolve is never asked for a type the container
            // does not know. When no helper is registered, the page falls back to the text laid
            // out in Build. For example, an app that registers a helper shows that helper's HTML,
            // while an app that registers nothing shows the built-in labels.
            if (containerHelper.IsRegistered<IPrivacyPolicyHelper>()) {
                // Resolved once and used only to fetch the HTML. The helper instance is not kept
                // after the constructor ends, so later calls on this page never consult it again.
                var helper = containerHelper.Resolve<IPrivacyPolicyHelper>();
                // An HtmlWebViewSource carries markup inline rather than a URL. The web view
                // therefore renders exactly the string the helper returns, instead of loading an
                // address.
                var source = new HtmlWebViewSource();
                // Whatever string the helper returns becomes the whole document shown, so
                // formatting and content on this path are entirely the helper's responsibility.
                source.Html = helper.GetPrivacyPolicy();
                // Both the stack and the web view use FillAndExpand in each direction, so the web
                // view stretches over all the space the stack layout receives. A web view has no
                // natural content height, so inside a stack layout it can end up with little or no
                // visible area unless it is told to expand. The 5-unit padding keeps the rendered
                // HTML off the screen edges.
                Content = new StackLayout()
                          .VerticalOptions(LayoutOptions.FillAndExpand)
                          .HorizontalOptions(LayoutOptions.FillAndExpand)
                          .Padding(5)
                          .AddChild(new WebView()
                               .VerticalOptions(LayoutOptions.FillAndExpand)
                               .HorizontalOptions(LayoutOptions.FillAndExpand)
                               .Source(source));
                // This return stops Build from running afterwards and replacing the web view with
                // the label layout. Without it, the helper's HTML would be fetched but never
                // shown.
                return;
            }
            // Reached only when no privacy policy helper is registered, so this built-in text is
            // the fallback content.
            Build();
        }

        /// <summary>
        /// Builds the fallback policy screen and assigns it to Content in a single expression.
        /// Calling it again would rebuild and replace the whole tree rather than add to it. Section
        /// headings use the TitleBold style, subheadings use the Bold modifier, and body paragraphs
        /// are plain labels. Bulleted items are separate labels whose text starts with a dash, not
        /// entries in a list control, so adding an item means inserting another label at the right
        /// point in the chain.
        /// </summary>
        private void Build()
        {
            // A ScrollView wraps the stack because the policy runs to dozens of labels, far taller
            // than a phone screen, and a bare stack would clip whatever does not fit. Margin 24
            // sets the outer gap, and Spacing 16 puts the same 16-unit gap between every pair of
            // consecutive labels. Labels appear in the order they are added, which is the reading
            // order. Only the second heading is built from data. The final label joins three spans
            // so that only the middle one, the contact address, carries a tap gesture. That tap
            // calls Email.ComposeAsync with a subject, an empty body and one recipient, and a
            // caught exception shows an alert that includes its message.
            Content = new ScrollView()
                .Content(new StackLayout()
                    .Margin(24)
                    .Spacing(16)
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Last Updated: 09/05/2018"))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text(_namesAndIdentifiers.AppName + " Privacy Policy"))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Introduction"))
                    .AddChild(new Label().Text("This privacy and cookie policy (“Policy”) describes how Contoso Education Ltd (“Company”, “we”, and “our”) collects, uses and shares personal data when using this website www.contoso-education.example (the “Site”) and our applications (the “Applications”), together (the “Services”) Please read the following information carefully to understand our views and practices regarding your personal data and how we will treat it."))
                    .AddChild(new Label().Text("Who we are: For the purpose of applicable data protection legislation, the data controller of your personal data is Contoso Education Ltd of 1 Example Street, Exampletown, England, EX1 1AA."))
                    .AddChild(new Label().Text("Changes to this Policy: We will post any modifications or changes to the Policy on www.contoso-education.example. We reserve the right to modify the Policy at any time, so we encourage you to review it frequently. The “Last Updated” legend above indicates when this Policy was last changed. If we make any material change(s) to the Policy, we will notify you via email prior to such changes(s) taking effect."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Purposes of Processing"))
                    .AddChild(new Label().Text("What is personal data?"))
                    .AddChild(new Label().Text("We collect information about you in a range of forms, including personal data. As used in this Policy, “personal data” is as defined in the European Data Protection Directive 95/46/EC until 25 May 2018, and from 25 May 2018 onwards, as defined in the General Data Protection Regulation 2016/679 (“GDPR”) and any successor legislation, including, to the extent that the GDPR is no longer applicable in the United Kingdom, any implementing legislation or legislation having legal effect in the United Kingdom. This includes any information which, either alone or in combination with other information we hold about you, identifies you as an individual, including, for example, your name, postal address, email address and telephone number."))
                    .AddChild(new Label().Text("Why do we need your personal data?"))
                    .AddChild(new Label().Text("We will only process your personal data in accordance with applicable data protection and privacy laws. We need certain personal data in order to provide you with access to the Services and complete requests that you make via the Site, such as requesting a free trial (see ‘Using Your Personal Data’ for more information). If you have created a profile/registered with us, you will have been asked to tick to agree to provide this information in order to access our Services. This consent provides us with the legal basis we require under applicable law to process your data. You maintain the right to withdraw such consent at any time. If you do not agree to our use of your personal data in line with this Policy, please do not use our Services."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Collecting Your Personal Data"))
                    .AddChild(new Label().Text("We collect information about you in the following ways:"))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text("Information You Give Us."))
                    .AddChild(new Label().Text("This includes:"))
                    .AddChild(new Label().Text(" - the personal data you provide when you register to receive a free trial of our Applications, or when you complete our online enquiry form, including your\u200E first name, last name, school, position, and email address;"))
                    .AddChild(new Label().Text(" - the personal data you upload to our Applications;"))
                    .AddChild(new Label().Text(" - the personal data you provide when you report a problem with our Services or when we provide you with customer support;"))
                    .AddChild(new Label().Text(" - the personal data you provide when you correspond with us by phone, email or otherwise."))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text("Information Automatically Collected."))
                    .AddChild(new Label().Text("We automatically log information about you and your computer or mobile device when you access our Services. For example, when visiting our Site, we log your computer or mobile device operating system name and version, manufacturer and model, browser type, browser language, screen resolution, the website you visited before browsing to our Site, pages you viewed, how long you spent on a page, access times and information about your use of and actions on our Site."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Using Your Personal Data"))
                    .AddChild(new Label().Text("We may use your personal data as follows:"))
                    .AddChild(new Label().Text(" - to operate, maintain, and improve Services;"))
                    .AddChild(new Label().Text(" - if you have an account with us, to manage your account, including to communicate with you regarding your account;"))
                    .AddChild(new Label().Text(" - to respond to your comments and questions and to provide customer service;"))
                    .AddChild(new Label().Text(" - to send information including technical notices, updates, security alerts, and support and administrative messages;"))
                    .AddChild(new Label().Text(" - with your consent, to send you marketing e-mails about upcoming promotions, and other news, including information about products and services offered by us and our affiliates.  You may opt-out of receiving such information at any time: such marketing emails tell you how to “opt-out.” Please note, even if you opt out of receiving marketing emails, we may still send you non-marketing emails. Non-marketing emails include emails about your account with us (if you have one) and our business dealings with you;"))
                    .AddChild(new Label().Text(" - to link or combine user information with other personal data;"))
                    .AddChild(new Label().Text(" - as we believe necessary or appropriate (a) to comply with applicable laws; (b) to comply with lawful requests and legal process, including to respond to requests from public and government authorities; (c) to enforce our Policy; and (d) to protect our rights, privacy, safety or property, and/or that of you or others; and"))
                    .AddChild(new Label().Text(" - as described in the “Sharing of your Personal Data” section below."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Sharing Your Personal Data"))
                    .AddChild(new Label().Text("We may share your personal data as follows:"))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text(" - Third Parties Designated by You."))
                    .AddChild(new Label().Text("We may share your personal data with third parties where you have provided your consent to do so. Your personal data will be made available to appropriate users within the school community that have been authorised by you."))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text(" - Our Third Party Service Providers."))
                    .AddChild(new Label().Text("We may share your personal data with our third party service providers who provide services such as data analysis, information technology and related infrastructure provision, customer service, email delivery, auditing and other similar services. These third parties are only permitted to use your personal data to the extent necessary to enable them to provide their services to us. They are required to follow our express instructions and to comply with appropriate security measures to protect your personal data"))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text(" - Corporate Restructuring."))
                    .AddChild(new Label().Text("We may share personal data when we do a business deal, or negotiate a business deal, involving the sale or transfer of all or a part of our business or assets. These deals can include any merger, financing, acquisition, or bankruptcy transaction or proceeding."))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text(" - Other Disclosures."))
                    .AddChild(new Label().Text("We may share personal data as we believe necessary or appropriate: (a) to comply with applicable laws; (b) to comply with lawful requests and legal process, including to respond to requests from public and government authorities to meet national security or law enforcement requirements; (c) to enforce our Policy; and (d) to protect our rights, privacy, safety or property, and/or that of you or others."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Anonymous Data"))
                    .AddChild(new Label().Text("When we use the term “anonymous data”, we are referring to data and information that does not permit you to be identified or identifiable, either alone or when combined with any other information available to a third party."))
                    .AddChild(new Label().Text("We may create anonymous data from the personal data we receive about you and other individuals whose personal data we collect. Anonymous data might include analytics information and information collected by us using cookies.\u00A0\u00A0We make personal data into anonymous data by excluding information (such as your name) that makes the data personally identifiable to you.\u00A0 We use this anonymous data to analyse usage patterns in order to make improvements to our Services."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Third Party Sites"))
                    .AddChild(new Label().Text("Our Site may contain links to third party websites and features. This Policy does not cover the privacy practices of such third parties. These third parties have their own privacy policies and we do not accept any responsibility or liability for their websites, features or policies.  Please read their privacy policies before you submit any data to them."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("User Generated Content"))
                    .AddChild(new Label().Text("You may share personal data with us when you submit user generated content to our Services. Please note that any information you post or disclose on our Services will be available to other users of our Services that you have authorised. We urge you to be very careful when deciding to disclose your personal data, or any other information, on our Services.  Such personal data and other information will not be private or confidential once it is published on our Services."))
                    .AddChild(new Label().Text("If you provide feedback to us, we may use and disclose such feedback on our Services, provided we do not associate such feedback with your personal data."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("International Data Transfer"))
                    .AddChild(new Label().Text("Your information, including personal data that we collect from you, may be transferred to, stored at and processed by us and other third parties outside the country in which you reside, including, but not limited to the United States and Australia, where data protection and privacy regulations may not offer the same level of protection as in other parts of the world. We will take all steps reasonably necessary to ensure that your data is treated securely and in accordance with this Policy."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Security"))
                    .AddChild(new Label().Text("We seek to use reasonable organisational, technical and administrative measures to protect personal data within our organisation. Unfortunately, no transmission or storage system can be guaranteed to be completely secure, and transmission of information via the internet is not completely secure. If you have reason to believe that your interaction with us is no longer secure (for example, if you feel that the security of any account you might have with us has been compromised), please immediately notify us of the problem by contacting us using the details in the Contact Information section below."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Retention"))
                    .AddChild(new Label().Text("We will only retain your personal data for 2 years unless a longer retention period is required or permitted by law (for example for regulatory purposes)."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Our Policy on Children"))
                    .AddChild(new Label().Text("Many aspects of our Services are aimed at children under 13. We obtain parental consent to the processing for children under the age of 13 and make reasonable efforts to verify that the person providing consent holds parental responsibility for the child.  [We make reasonable efforts (taking into account the available technology and the risks inherent in the processing) to verify that anyone who provides their own consent is at least 13 years old].  Children are therefore able to register with our Services to view content, upload content, and receive communications from other users and so on. We will not require a child to provide more information than is reasonably necessary to allow them to register and use our Services."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Your Rights"))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text(" - Opt-out."))
                    .AddChild(new Label().Text("You may contact us anytime to opt-out of: (i) direct marketing communications; (ii) automated decision-making and/or profiling; (iii) our collection of sensitive personal data; (iv) any new processing of your personal data that we may carry out beyond the original purpose; or (v) the transfer of your personal data outside the EEA. Please note that your use of some of the Services may be ineffective upon opt-out."))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text(" - Access."))
                    .AddChild(new Label().Text("You may access the information we hold about you at any time [via your profile/account] or by contacting us directly."))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text(" - Amend."))
                    .AddChild(new Label().Text("You can also contact us to update or correct any inaccuracies in your personal data."))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text(" - Move."))
                    .AddChild(new Label().Text("Your data is portable – i.e. you to have the flexibility to move your data to other service providers as you wish."))
                    .AddChild(new Label().SetStyle(CaltaliaStyleModifier.Bold).Text(" - Erase and forget."))
                    .AddChild(new Label().Text("In certain situations, for example when the information we hold about you is no longer relevant or is incorrect, you can request that we erase your data."))
                    .AddChild(new Label().Text("If you wish to exercise any of these rights, please contact us using the details in the Contact Information section below. In your request, please make clear: (i) what personal data is concerned; and (ii) which of the above rights you would like to enforce.  For your protection, we may only implement requests with respect to the personal data associated with the particular email address that you use to send us your request, and we may need to verify your identity before implementing your request. We will try to comply with your request as soon as reasonably practicable and in any event, within one month of your request. Please note that we may need to retain certain information for recordkeeping purposes and/or to complete any transactions that you began prior to requesting such change or deletion."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Complaints"))
                    .AddChild(new Label().Text("We are committed to resolve any complaints about our collection or use of your personal data. If you would like to make a complaint regarding this Policy or our practices in relation to your personal data, please contact us at: hi@contoso-education.example. We will reply to your complaint as soon as we can and in any event, within 45 days. We hope to resolve any complaint brought to our attention, however if you feel that your complaint has not been adequately resolved, you reserve the right to contact your local data protection supervisory authority, which for the UK, is the Information Commissioner’s Office."))
                    .AddChild(new Label().SetStyle(CaltaliaStyle.TitleBold).Text("Contact Information"))
                    .AddChild(new Label().FormattedText(new FormattedString().AddSpan(new Span().Text("We welcome your comments or questions about this Policy. You may contact us in writing at "))
                              .AddSpan(new Span().Text("hi@contoso-education.example").AddTapGestureRecognizer(() => { try { Email.ComposeAsync(new EmailMessage("Contoso App Legal", "", "hi@contoso-education.example")); }catch(Exception e) { DisplayAlert("Unable to send email", e.Message + " Please ensure the email service is setup on your device before using this feature or email hi@contoso-education.example directly.", "Cancel"); } }).SetStyleModifiers(new CaltaliaStyleModifier[1]))
                              .AddSpan(new Span().Text(" or Example House, 1 Example Street, Exampletown, EX1 1AA, UK.")))));
                              
        }
    }
}
