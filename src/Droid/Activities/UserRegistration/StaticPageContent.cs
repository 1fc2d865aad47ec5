/*
 * Shows one of two fixed legal texts, a privacy policy or terms of use, as formatted text with
 * working links, on a portrait screen whose toolbar has a back arrow. The caller picks the text
 * with an integer intent extra named "condition": 1 selects the privacy policy, while 2, 0, a
 * missing extra or any other number selects the terms. OnCreate does all the work in one pass. It
 * inflates the layout, installs the toolbar as the action bar, fetches the title through
 * DataDictionary.GetShortSiteCoreDescription, picks the HTML body from literals held in the code,
 * and parses that body into the content view. Tapping the back arrow finishes the activity through
 * OnOptionsItemSelected.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using Garmenix.Com.Helpers;
using Newtonsoft.Json;


namespace Garmenix.Com.Droid.Activities.UserRegistration
{
    /// <summary>
    /// Label is empty, so the window title carries no text; the header shows the TextView inside
    /// the toolbar, which OnCreate fills. Orientation is fixed to portrait. Since API level 13 a
    /// rotation also changes the screen size, so ConfigurationChanges lists ScreenSize as well as
    /// Orientation; together they keep Android from destroying and recreating the activity on those
    /// changes, and OnCreate with its HTML parse is not rerun. With LaunchMode.SingleInstance
    /// Android keeps at most one instance, alone in its own task. Starting it again while it is
    /// alive delivers the new intent to OnNewIntent, not OnCreate, so OnCreate does not read that
    /// later intent's "condition" extra.
    /// </summary>
    [Activity(Label ="", Theme = "@style/RegistrationTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class StaticPageContent : BaseActivity
    {

        /// <summary>
        /// Runs its steps in a fixed order: the base call, then SetContentView, then the view
        /// lookups, then the action bar setup. Only after the switch has chosen a title and a body
        /// does it write to the views. savedInstanceState goes only to the base call; the page
        /// keeps no state of its own to restore, because each creation rebuilds both texts from the
        /// intent.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Android requires the base OnCreate call; if it is skipped, the framework throws
            // SuperNotCalledException once OnCreate returns. Calling it first lets the base
            // classes, AppCompat included, prepare the window before the layout is attached.
            base.OnCreate(savedInstanceState);

            // Inflates the layout. Until this runs there is no view tree, and every FindViewById
            // below would return null.
            SetContentView(Resource.Layout.StaticPageContent);
            // Looked up by the ToolbarDetail id in the activity's own layout. The result is null
            // when that layout has no view with this id, which is the case the check below tests
            // for.
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.ToolbarDetail);
            // The search starts at the toolbar, so the TxtTitle id is resolved only among the
            // toolbar's descendants, not in the rest of the layout. The non-generic FindViewById
            // returns a plain View, so the cast to TextView is needed before Text can be set.
            var txtToolbarTitle = (TextView)toolbar.FindViewById(Resource.Id.TxtTitle);

            // Only the action bar calls sit inside this check.
            if (toolbar != null)
            {
                // Makes the toolbar the activity's action bar. It has to come before any
                // SupportActionBar access, because SupportActionBar can be null until an action
                // bar is installed. It also routes taps on the toolbar's navigation icon into
                // OnOptionsItemSelected.
                SetSupportActionBar(toolbar);
                // Swaps the default up arrow for the app's own mipmap icon. Only the drawable
                // changes; a tap on it still arrives with the Home id.
                SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.icon_arrow_left);
                // Lets the home area of the action bar respond to taps.
                SupportActionBar.SetHomeButtonEnabled(true);
                // Draws the up indicator set two lines above. Without it no icon is shown, there
                // is nothing to tap, and OnOptionsItemSelected would not receive
                // Android.Resource.Id.Home.
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
               
            }

            // Reads which document to show. GetIntExtra returns the given default, 0, when the
            // intent has no "condition" extra, and 0 falls to the default branch, so a launch with
            // no extras shows the terms. The caller must store the extra as an int. If it is
            // stored under another type, for example the string "1", Android's getIntExtra returns
            // the default instead of converting it, and the terms appear instead of the privacy
            // policy.
            var condition = Intent.GetIntExtra("condition", 0);
            // The TextView that receives the parsed body. It is looked up in the activity layout,
            // not inside the toolbar.
            TextView txtContentNew = FindViewById<TextView>(Resource.Id.txtContentNew);

            // Both start empty, but every path through the switch below assigns both, because the
            // default branch covers every value besides 1 and 2.
            string title = string.Empty, content = string.Empty;
            // Chooses the title and body from condition. For example, condition 1 gives the title
            // for key "REG_LBL_PPLCY" and the privacy text. Condition 2 gives the title for
            // "REG_LBL_TNC" and the terms text. Condition 0 or 7 takes the default branch, which
            // uses the same "REG_LBL_TNC" key and its own copy of the terms markup.
            switch (condition)
            {
                // Privacy policy branch, reached only when the caller passes exactly 1.
                case 1:
                    // Only the title goes through DataDictionary.GetShortSiteCoreDescription,
                    // looked up by the key "REG_LBL_PPLCY". The body below is a literal in the
                    // code, so it does not depend on that lookup.
                    title = DataDictionary.GetShortSiteCoreDescription("REG_LBL_PPLCY");
                    // The + signs join only string literals, so the whole body is one constant
                    // expression, a single string that is not pieced together at run time.
                    // string.Format receives that string with no arguments and returns it
                    // unchanged only while it contains no braces. Any literal { or } added to the
                    // text must be written {{ or }}, otherwise string.Format throws
                    // FormatException and OnCreate fails. Quotes inside HTML attributes are
                    // escaped as \" so they stay within the C# literal.
                    content = string.Format("<h2 align=\"left\">Effective: July 21, 2021</h2>" +
                    "Our postal address is: <br/>" +
                    "P.O. Box 10001 <br/>" +
                    "Riverton, ZZ 00001-0001 <br/><br/>" +
                    "Our physical address is: <br/>" +
                    "100 Main Street <br/>" +
                    "Riverton, ZZ 00002 <br/><br/>" +
                    "<b>Contact Info:</b> <br/>" +
                    "We can be reached by email at <a href=\"mailto: garmenix@garmenix.example\">garmenix@garmenix.example</a> or by telephone at 555-010-0001 in the Riverton area, or 800-555-0102. Business customers may call 555-010-0003 in the Riverton area, or 800-555-0104. <br/><br/>" +
                    "This website is developed and maintained by Bluepeak Power Corporation (hereinafter \"GARMENIX,\" \"we\" or \"us\").  When you use our website (\"Website\"), mobile apps, or other online properties, all collectively hereafter referred to as the \"Sites,\" GARMENIX may collect and use certain information about you.  We recognize that privacy is important to you. This Privacy Policy describes our privacy practices relating to how we may collect ,use, and disclose your information obtained through your interaction with the Sites." +
                    "<br/><br/>Residents of California should be aware that California law provides them certain rights regarding their personal information. Residents of California should review the California Privacy Notice that supplements and forms a part of this Privacy Policy. The California Privacy Notice is available at, <a href=\"https://www.garmenix.example/en/Utility/Regulatory-and-Legal/Privacy-Policy/California-Privacy-Notice\">California Privacy Notice.</a><br/><br/>" +
                    "<b>Changes to this Privacy Policy</b> <br/>GARMENIX reserves the right to change this Privacy Policy at any time and encourages you to periodically review this Privacy Policy for any such changes. If GARMENIX makes material changes to this Privacy Policy that affect personal information we have previously collected about you, we will notify you by email or as otherwise required by applicable law. We will post any adjustments to the Privacy Policy on this web page, and the revised version will be effective immediately when it is posted (or upon notice if applicable). By your continued use of any of the Sites, you acknowledge that you have read, understood and agreed to be bound by the current Privacy Policy posted on the Sites.<br/><br/>If you have any questions or concerns about our Privacy Policy, you may contact us at the above address or phone number. " +
                    "<br/><br/>The <a href=\"https://www.garmenix.example/en/Utility/Regulatory-and-Legal/Terms-of-Use\">Terms of Use</a> provide additional information that governs your use of the Sites, and the GARMENIX Mobile Application End User License Agreement provides additional information that is specific to the use of the app.<br/><br/>" +
                    "<b>Information We Collect About You</b> <br/>" +
                    "<b><i>Information You Provide</i></b> <br/>" +
                    "We collect personal information you provide, such as your name, mailing address, phone number, survey responses, site activations, and the email address of those who seek to communicate with us via email. We also collect other information that you choose to provide on the Sites, such as information about your home. <br/><br/>" +
                    "If you contact us, request customer service, or otherwise provide us with information about yourself, we will maintain records of your correspondence. This may include any of your questions, comments, or suggestions. " +
                    "<br/><br/><b><i>Information Automatically Collected</i></b>" +
                    "<br/>If you create an account on the Sites, we collect information about your use of our services. For example, to process payments, we may require information such as your name, amount of payment, (bank account information, including account numbers, routing numbers), your address and similar information. Other information that we collect includes your transaction history, payment history, and account status. <br/><br/>" +
                    "We or those on our behalf may automatically collect certain information about your visits to our Sites, including your IP address, browser type, access times, and the pages you request. <br/><br/>" +
                    "We may also collect technical data and related information obtained from your device, such as the type of device you use, your device's unique Device ID, your mobile operating system, the type of mobile Internet browser you use, and information about the way you use our Sites.<br/><br/>" +
                    "We may also collect information about your location and the location of your device.  However, location functionality will not be activated unless you consent, via opt-in, to allow such functionality of the App to be used on your device." +
                    "<br/><br/><b><i>Use of Cookies</i></b> <br/>The Sites may use cookies and analogous technologies such as web beacons, pixel tags, locally shared objects and clear GIFs (hereinafter collectively referred to as \"cookies\") to obtain certain types of information about your activity while on the Sites. Cookies often involve storing information that are stored by your browser on your computer's hard drive. For example, if you select the option for our Sites to remember your username and password, a cookie file will be stored on your hard drive after you log in. This allows us to re-populate your username and password on our login form, saving you the trouble of remembering it. You can choose to de-select this option at any time, which will delete the cookie file after you log in. Most web browsers automatically accept cookies, but you can usually change your web browser to not accept cookies.<br/><br/>Cookies enable us to provide our Sites, such as facilitating access to different aspects of your account across our Sites, to understand how our Sites are being used, to improve your web browsing experience, and to personalize your experience.<br/><br/>" +
                    "Some content or applications on the Sites may be provided by third parties, including advertising companies, ad networks and servers, analytics companies, and application providers. We may also offer social media widgets and features, as explained in greater detail in the \"Social Network Account Data\" section." +
                    "<br/><br/>" +
                    "These third parties may use cookies to collect information, potentially including personal information, about your activities over time and across different websites when you use our Sites. Those third parties may provide GARMENIX with data collection, reporting, ad response measurement, analytical information, and assist with delivery of relevant marketing messages and advertisements. The tracking technologies may also allow the third parties to deliver targeted advertisements of our products and services on other websites or on social media networks and gauge their effectiveness.<br/><br/>" +
                    "GARMENIX does not control these third-party technologies and their use is governed by the privacy policies of those third parties. For example, we use Google Analytics to better understand use of our Sites and to optimize web browsing experience. Google's processing of your data is subject to Google's privacy policy, found here: <a href=\"https://www.google.com/policies/privacy/partners\">www.google.com/policies/privacy/partners/</a>. If you have any questions about an advertisement or other targeted content, you should contact the responsible provider directly. For more information about third-party advertising networks and similar entities that use these technologies, including information and resources to opt out of interest-based advertising from participating providers," +
                    "<br/>see <a href=\"https://www.aboutads.info/consumers\">www.aboutads.info/consumers</a> and <a href=\"https://www.networkadvertising.org/choices\">www.networkadvertising.org/choices</a>." +
                    "<br/><br/>" +
                    "You may also opt out of tracking and receiving tailored advertisements on your mobile device by some mobile advertising companies and other similar entities by downloading the App Choices app at <a href=\"https://www.aboutads.info/appchoices\">www.aboutads.info/appchoices</a>.  Please note that opting out through these mechanisms does not opt you out all advertising. You may continue to receive generic ads while visiting our Sites and elsewhere online, or personalized advertisements from third parties that do not participate in the programs mentioned above. <br/><br/>" +
                    "The Sites do not respond to \"Do Not Track\" signals, and as such we do not alter our data practices upon receipt of such a signal.<br/><br/>We have implemented Google's Invisible reCAPTCHA technology on our Sites. Use of the Invisible reCAPTCHA is subject to the Google Privacy Policy and Terms of Use." +
                    "<br/><br/>" +
                    "<b>How We Use The Information We Collect About You</b><br/>" +
                    "GARMENIX may use the information we receive or collect for a number of purposes, including for example to:<br/><br/>" +
                    "<ul><li> Provide you with the products or services that you request" +
                    "</li>" +
                    "<li> Operate, maintain, and improve the efficiency or effectiveness of the Sites or our products and services" +
                    "</li>" +
                    "<li> Perform analytics and conduct customer research" +
                    "</li>" +
                    "<li> Notify you about updates to our Sites or the products or services that you obtain from us" +
                    "</li>" +
                    "<li> Respond to your inquiries" +
                    "</li>" +
                    "<li> Contact you for informational or marketing purposes" +
                    "</li>" +
                    "<li> Prevent fraud or other illegal activities" +
                    "</li>" +
                    "<li> Enforce the Sites' Terms of Use, end user license, and other agreements we have with you or to otherwise defend our rights or the rights of others" +
                    "</li>" +
                    "<li> Comply with applicable laws and GARMENIX's corporate reporting obligations" +
                    "</li>" +
                    "<li> Conduct other internal business purposes" +
                    "</li></ul>" +
                    "<br/><b>How We Share Your Information</b>" +
                    "<br/>We may share your information with third parties, including: <br/><br/>" +
                    "<ul>" +
                    "<li> To a parent company, subsidiaries, joint ventures, or other companies under common control with us" +
                    "</li>" +
                    "<li> With other companies that perform certain business-related services on behalf of GARMENIX (\"Vendors\") including, for example, communicating with you or payment collection" +
                    "</li>" +
                    "<li> Where we determine that doing so is appropriate to enforce our Terms of Use, this Privacy Policy, or any other terms or contracts governing our relationship with you or our services; protect our property, services, and legal rights; prevent physical harm to the persons or property of others; or prevent fraud or other illegal activities against GARMENIX and others" +
                    "</li>" +
                    "<li> To support auditing, compliance, reporting, and corporate governance functions" +
                    "</li>" +
                    "<li> To comply with subpoenas, court orders, or similar legal processes" +
                    "</li>" +
                    "<li> To respond to requests from law enforcement agencies, regulators, and courts as allowed by or to comply with any and all applicable laws and regulations" +
                    "</li>" +
                    "<li> In connection with a merger, acquisition, consolidation, change of control, or sale of all or a portion of our assets or business, or if we undergo bankruptcy or liquidation; or" +
                    "</li>" +
                    "<li> When you explicitly consent to the disclosure of your information to a third party." +
                    "</li></ul>" +
                    "<br/><b>How We Protect Your Information</b> <br/>" +
                    "We strive to make the Sites secure by implementing an information security program that contains administrative, technical, and physical controls. But, information transmitted via the Internet and mobile platform channels is not always secure. Also, it may be possible for an unauthorized person to gain access to information about you notwithstanding our use of security measures. Therefore, please note that you enter information in the Sites at your own risk.<br/><br/>" +
                    "You can help protect yourself by being careful and responsible when you are online and by being aware that you are responsible for maintaining the secrecy of any passwords and account information you have regarding the Sites. We also advise that you use up-to-date virus scanning software on your computer to reduce the risk of encountering a virus through emails. GARMENIX accepts no responsibility or liability for any loss or damage arising from your transmissions of data, the use of email or their attachments, or for any viruses or errors or delays in the contents that result from such email and data transmissions." +
                    "<br/><br/>" +
                    "<b>Marketing Opt-Out</b><br/>" +
                    "If you do not want to receive marketing emails from us in the future, please let us know by emailing us at <a href=\"mailto: garmenix@garmenix.example\">garmenix@garmenix.example</a>. We will opt out you out of future marketing efforts consistent with applicable law. GARMENIX reserves the right to contact you should it become necessary for administrative purposes.<br/><br/>" +
                    "<b>Correcting Your Information</b><br/>" +
                    "Upon request, we may correct inaccurate contact information. Consumers can have this information corrected by calling us at the above telephone number or writing to us at the above address.<br/><br/>" +
                    "<b>Protection of Children's Privacy</b>" +
                    "<br/>Our Sites are general audience sites not directed at children under the age of 13. If we obtain actual knowledge that any information we collect has been provided by a child under the age of 13, we will take steps to promptly delete that information." +
                    "<br/><br/>" +
                    "<b>Links to Third Party Sites</b><br/>" +
                    "The Sites may contain links to other sites that are not operated or controlled by GARMENIX (\"Third Party Sites\"). Use of any information you provide to or on these Third Party Sites is governed by the privacy policy of the operator of those sites. Therefore, we encourage you to review that Third Party Site's privacy policy and terms of use whenever you visit such sites. GARMENIX is not responsible for the privacy practices or the content of Third Party Sites." +
                    "<br/><br/>" +
                    "<b>Social Network Account Data</b><br/>" +
                    "Our Sites may allow you to sign into and associate your social network accounts including, but not limited to, Twitter and Facebook, with GARMENIX. By using this functionality, you give GARMENIX permission to access all of the elements of your social network profile information that you have made available to be shared and to use such information in accordance with the this Privacy Policy. Please refer to the privacy settings in your social network account for information about what data is shared with GARMENIX and other connected applications and to manage the data that is shared through your account, including information about your activities using our Sites.  GARMENIX does not retain your username or password for social networking platforms for any longer than is necessary to complete an interaction. If you would like to disconnect a social media account from GARMENIX, refer to the settings of that social media account and its provider. <br/><br/>" +
                    "Our Sites may include social media plugins and widgets (\"Features\"). These Features may collect your IP address, which page you are visiting on our Sites, the date and time of your visit, and other browser- and device-related information whether or not you are logged into the relevant social media account. If you are logged into the relevant social media account, this data may be associated with your user name and may be used by the parties providing such Features for advertising purposes. Your interactions with these features are governed by the privacy policies of the relevant social media networks whose Features are included on the Site.  Please see these policies for more information about the collection and use of your information by these Features.<br/><br/>" +
                    "<b>Applicable Law</b><br/>" +
                    "This Privacy Policy is governed by the laws of the State of Arizona, without regard to conflicts of laws rules." +
                    "<br/><br/>");
                    // Ends case 1. C# forbids falling through into the next case, so each section
                    // needs its own break.
                    break;
                // Terms branch, taken only for an explicit 2; the default branch shows the same
                // kind of page for every other value.
                case 2:
                    // Uses the same key, "REG_LBL_TNC", as the default branch, so both routes put
                    // the same title in the toolbar.
                    title = DataDictionary.GetShortSiteCoreDescription("REG_LBL_TNC");
                    // Follows the same rule as the privacy text: a single constant string passed
                    // to string.Format with no arguments, so any brace must be doubled. The
                    // numbered notice requirements are written out as "1.&nbsp;" and so on with
                    // <br/> between them, so the numbers appear exactly as typed. The default
                    // branch holds its own separate literal, so a change to the terms must be made
                    // there too for both routes to show the same text.
                    content = string.Format("<h2 align=\"left\">Revision: August 13, 2019</h2>" +
                    "Welcome to Bluepeak Power Corporation (GARMENIX) and thank you for visiting garmenix.example (Site). These Terms of Use (Agreement) contain the terms and conditions that govern your use of this Site. GARMENIX reserves the right to change this Agreement at any time, without notice or liability, by updating the posting of this Agreement on this Site." +
                    "<br/>By using this Site, you agree to be legally bound by the terms and conditions of this Agreement current at the time of your use. Therefore, you should periodically review this Agreement. If you do not wish to be bound by this Agreement, you may not use this Site." +
                    "<br/><br/>The word \"Content\" as used in this Agreement means any and all information, data, software, content, materials, documents, text, photographs, audio, video, sounds, music, illustrations, graphics, logos, functions, processes and the like that are available on, in or through this Site.<br/><br/>" +
                    "This Site is owned and operated by GARMENIX. Please direct any questions or comments you have concerning the Site or this Agreement to <a href=\"mailto: garmenix@garmenix.example\">garmenix@garmenix.example</a>; or call 555-010-0005 in the Riverton area or 800-555-0106 elsewhere; GARMENIX' Customer Service Mailing Address is PO Box 10001, Riverton, ZZ 00001-0001. Physical address: 100 Main Street Riverton, ZZ 00002.<br/><br/>" +
                    "<b>Disclaimers and limitation of damages</b><br/>" +
                    "ALL CONTENT ON THIS SITE IS PROVIDED ON AN \"AS IS\", \"AS AVAILABLE\" BASIS WITHOUT ANY WARRANTY WHATSOEVER. AS TO THE CONTENT AND OPERATION OF THIS SITE, AND ANY GOODS AND SERVICES OBTAINED THROUGH THIRD PARTIES REFERENCED OR MADE AVAILABLE ON OR THROUGH THIS SITE, GARMENIX HEREBY DISCLAIMS ALL WARRANTIES, EXPRESS, IMPLIED OR STATUTORY, OR ARISING FROM CUSTOM OR TRADE, INCLUDING WITHOUT LIMITATION THE IMPLIED WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE, SUITABILITY, ACCURACY, COMPLETENESS, NON-INFRINGEMENT OF THIRD PARTY RIGHTS AND TITLE. CUSTOMER SHALL HOLD GARMENIX HARMLESS AND INDEMNIFY GARMENIX FOR ANY AND ALL THIRD PARTY CLAIMS ARISING OUT OF OR RESULTING FROM THEIR USE OF ANY GOODS OR SERVICES OBTAINED FROM THIRD PARTY REFERRALS OR MADE AVAILABLE THROUGH THIS SITE.<br/><br/>" +
                    "GARMENIX DOES NOT WARRANT THAT THE CONTENT AND OPERATION OF THIS SITE WILL BE UNINTERRUPTED OR ERROR FREE, THAT DEFECTS WILL BE CORRECTED OR THAT THIS SITE, ITS CONTENT OR ANY SERVER USED TO OPERATE THIS SITE ARE FREE FROM VIRUSES OR OTHER HARMFUL COMPONENTS." +
                    "<br/><br/>" +
                    "TO THE MAXIMUM EXTENT PERMITTED BY APPLICABLE LAW, IN NO EVENT SHALL GARMENIX, ITS PARENT, SUBSIDIARY AND AFFILIATE COMPANIES, BE LIABLE FOR ANY DAMAGES (WHETHER DIRECT, INDIRECT, PUNITIVE, INCIDENTAL, SPECIAL, CONSEQUENTIAL OR OTHERWISE, OR WHETHER RESULTING FROM TORT, CONTRACT OR OTHER THEORIES OF LAW) IN CONNECTION WITH, OR IN ANY WAY ARISING OUT OF, THE USE OR INABILITY TO USE THIS SITE, ITS CONTENT, OR ANY GOODS OR SERVICES OBTAINED THROUGH THIRD PARTIES REFERENCED OR MADE AVAILABLE ON OR THROUGH THIS SITE, EVEN IF GARMENIX IS ADVISED OF THE POSSIBILITY THEREOF." +
                    "<br/><br/>" +
                    "IF YOU BECOME DISSATISFIED WITH THIS SITE, OR THE TERMS, CONDITIONS OR POLICIES GOVERNING THIS SITE, YOUR SOLE REMEDY IS TO DISCONTINUE USING THIS SITE." +
                    "<br/><br/>SOME JURISDICTIONS DO NOT ALLOW THE EXCLUSION OF IMPLIED WARRANTIES, OR CONSEQUENTIAL OR INCIDENTAL DAMAGES, SO PORTIONS OF THE ABOVE EXCLUSIONS MAY NOT APPLY TO YOU." +
                    "<br/><br/>NOTWITHSTANDING THE FOREGOING, IN NO EVENT SHALL THE TOTAL LIABILITY OF GARMENIX, ITS PARENT, SUBSIDIARIES, AFFILIATES, EMPLOYEES, AGENTS, INSURERS, LICENSORS, OR THIRD PARTY PROVIDERS OF CONTENT, GOODS OR SERVICES FOR ALL DAMAGES, LOSSES AND CAUSES OF ACTION ARISING OUT OF USE OF THIS SITE, WHETHER IN CONTRACT, TORT, INCLUDING NEGLIGENCE, OR OTHERWISE, EITHER JOINTLY OR SEVERALLY, EXCEED THE DOLLAR AMOUNT OF ONE HUNDRED DOLLARS ($100). THE FOREGOING PROVISIONS OF THIS SECTION ARE FOR THE BENEFIT OF GARMENIX, ITS PARENT, SUBSIDIARIES, AFFILIATES, EMPLOYEES, AGENTS, INSURERS, LICENSORS, AND THIRD PARTY PROVIDERS OF CONTENT, GOODS OR SERVICES, AND EACH SHALL HAVE THE RIGHT TO ASSERT AND ENFORCE THE PROVISIONS DIRECTLY ON THEIR OWN BEHALF." +
                    "<br/><br/><b>Rights in content</b><br/>" +
                    "Unless otherwise indicated in the Site, all Content is the property of, or licensed to, GARMENIX and is protected under U.S. and foreign copyright, trademark and other intellectual property laws. Other than as stated in this Agreement, use of the Site is not a grant, nor shall it be construed as a grant by implication or estoppel, of a license or any other right to the Content.<br/><br/>" +
                    "Unless otherwise indicated in this Site, GARMENIX grants you the limited right to use the Site and Content for your personal, noncommercial use, and to copy and print the Content, provided that all copyright notices located on the visual Content appear on the printed and stored versions. This limited right automatically terminates without notice to you if you breach this Agreement. GARMENIX reserves all rights and title to all Content, including that which is copied, printed or displayed." +
                    "<br/><br/><b>Framing, copying, distributing and linking restrictions</b><br/>" +
                    "Other than as stated in this Agreement, you may not copy, modify, frame, mirror, or distribute the Content in any form (including by email or by incorporating it in another site) without written permission from GARMENIX. GARMENIX encourages you instead to tell others about the Site and direct them to the Site.<br/><br/>" +
                    "Commercial use, broadcasting or otherwise disseminating any Content in any media, without the prior written consent of GARMENIX, is strictly prohibited. For example, you may not post any Content from the Site to news groups, list serves or electronic bulletin boards, or copy, transcribe, redistribute, retransmit or rebroadcast any webcasts or other audio Content, in all or in part. GARMENIX reserves the right to restrict access to this Site and add, discontinue or modify any authorizations to use the Site.<br/><br/>" +
                    "You may create a hypertext link to the home page of this Site provided you do not use our trademarked logo for the link, and you do not state or imply that GARMENIX sponsors or endorses your site.<br/><br/>" +
                    "<b>Personal information and security</b><br/>" +
                    "Personal information you enter in this Site is governed by GARMENIX' Privacy Policy. By use of this Site, you acknowledge that you have read and agree to this Privacy Policy, which is incorporated herein by reference. Because the standards and laws regarding privacy are evolving, GARMENIX may change the Privacy Policy at any time without notice or obligation. You should therefore periodically review the <a href=\"https://www.garmenix.example/en/Utility/Regulatory-and-Legal/Privacy-Policy\">privacy policy.</a><br/><br/>" +
                    "GARMENIX takes reasonable steps to protect your personal information from unauthorized parties by using secure servers when dealing with such information. However, technology is not fail proof. It may be possible for an unauthorized person to gain access to your information notwithstanding the use of a secure server. Therefore, please note that you provide information on the Site and otherwise use the Site at your own risk.<br/><br/>" +
                    "<b>Password restricted areas</b><br/>" +
                    "Certain areas of our Site, such as those regarding your account information, are restricted to authorized users through the use of passwords. If we grant you authorization by way of a password to use a restricted area, you agree that you are responsible for maintaining the confidentiality of your password and account information and not allowing any other person to use your password. GARMENIX is not liable for any harm related to your disclosure of your password in violation of this Agreement or your authorization of another person or entity to access and use the Site using your password. You agree to notify GARMENIX if your password is stolen, lost or disclosed to an unauthorized third party, or if the password otherwise may have been compromised. You also agree to immediately notify GARMENIX of your knowledge of any unauthorized use of your account or any other breach of security in relation to the Site. Unauthorized users who access, or attempt to access, the restricted areas may be subject to prosecution. GARMENIX reserves the right, in its sole discretion, to terminate your access to this Site and the restricted areas of the Site at any time without notice.<br/><br/>" +
                    "<b>Age restrictions</b><br/>" +
                    "The Site is intended only for, and may only be accessed by, persons 18 years of age and older.<br/><br/>" +
                    "<b>Links to other sites (third party sites)</b><br/>" +
                    "Many links on our Site will take you to sites that are not owned and operated by GARMENIX, but are owned and operated by third parties (Third Party Sites). GARMENIX is not an agent, partner, sales representative or distributor for the owners or operators of these Third Party Sites.<br/><br/>" +
                    "When you visit Third Party Sites, you will be subject to the privacy policy and terms of use that are posted on that Third Party Site. We encourage you to review the Third Party Site's privacy policy and terms of use whenever you visit these sites.<br/><br/>" +
                    "Although these Third Party Sites offer content, goods or services (Third Party Goods and Services), GARMENIX provides these links only as a convenience and GARMENIX' inclusion of a link to a Third Party Site does not imply GARMENIX' endorsement of that Third Party Site, or the Third Party Goods and Services. GARMENIX reserves the right to change or discontinue, without prior notice, any link or program it has with such Third Party Sites.<br/><br/>" +
                    "The purchase of any Third Party Goods and Services arising from or related to your visit to any Third Party Site is solely between you and the third party owning or operating the Third Party Site, and GARMENIX shall have no obligation regarding any such transaction. GARMENIX does not represent or warrant the correctness, validity, accuracy, or reliability of any Third Party Sites or Third Party Goods and Services. You bear all risks and responsibilities associated with your use of Third Party Sites and Third Party Goods and Services, and you agree that GARMENIX shall not be directly or indirectly liable for any damages that arise from your use of Third Party Sites or Third Party Goods and Services.<br/><br/>" +
                    "<b>Email and other information submissions</b><br/>" +
                    "All information submitted to GARMENIX via this Site shall be deemed and remain the property of GARMENIX, and GARMENIX shall be free to use, for any purpose, any idea, concept, know-how or technique contained in information a visitor to this Site provides GARMENIX through this Site. GARMENIX shall not be subject to any obligations of confidentiality regarding submitted information except as may be expressly agreed in writing by GARMENIX or as otherwise specifically required by law.<br/><br/>" +
                    "While we appreciate receiving email from our Site visitors, please note that information transmitted via email is not secure and will not be treated as confidential, unless otherwise indicated by us. Although GARMENIX takes reasonable precautions to ensure no viruses are present in emails it sends and receives, we advise you to use up-to-date virus scanning software on your computer to further reduce the risk of encountering a virus. Please note that GARMENIX accepts no responsibility or liability for any loss or damage arising from the use of email or their attachments, or for any viruses or errors or delays in the contents that result from email transmissions.<br/><br/>" +
                    "<b>Online conduct</b><br/>" +
                    "You agree to use this Site only for lawful purposes. As such, you are prohibited from posting on or transmitting through this Site any unlawful, infringing, harmful, threatening, abusive, harassing, defamatory, vulgar, obscene, sexually explicit, profane, hateful, racially, ethnically, or otherwise objectionable or illegal material of any kind. If GARMENIX is notified of any allegedly infringing, defamatory, damaging, illegal, or offensive material provided by you, GARMENIX may investigate and in its sole discretion remove or request the removal of such material.<br/><br/>" +
                    "You agree that you accept sole responsibility for your use of the Site. Your use of the Site is limited to the intended functions of the Site, and you may not use the Site in a manner that:<br/><br/>" +
                    "<ul><li> is unlawful, fraudulent, or deceptive;" +
                    "</li>" +
                    "<li> uses or launches any automated system, including without limitation, \"robots,\" \"spiders,\" or \"offline readers,\" or other technology to attempt to gain unauthorized access to GARMENIX user accounts, content, computer networks, or systems;" +
                    "</li>" +
                    "<li> attempts to introduce viruses or any other computer code, files, or programs that interrupt, destroy, or limit the functionality of any computer software, hardware, or telecommunications equipment;" +
                    "</li>" +
                    "<li> encourages conduct that would constitute a criminal offense or that gives rise to civil liability;" +
                    "</li>" +
                    "<li> violates this Agreement, any other GARMENIX policies, or any applicable third-party terms; or" +
                    "</li>" +
                    "<li> attempts to damage, disable, overburden, or impair GARMENIX servers or networks." +
                    "</li></ul>GARMENIX reserves the right to prohibit your conduct, communication, and material on this Site that it deems in its sole discretion to be harmful or that violates any applicable law or this Agreement. Notwithstanding the foregoing, GARMENIX cannot ensure prompt removal of questionable material after online posting. Accordingly, neither GARMENIX, nor its parent, subsidiaries, affiliates, officers, directors, employees, suppliers or agents shall assume liability for any action or inaction with respect to conduct, communication, or user material on this Site." +
                    "<br/><br/>" +
                    "<b>Policy on infringement claims</b><br/>" +
                    "GARMENIX will process and investigate proper notices of alleged copyright or other intellectual property infringement related to the Content on this Site and will respond in accordance with the applicable laws, regulations and GARMENIX policies regarding such notices. If you believe that any Content accessible through this Site infringes your copyright, you should send written notice of alleged copyright infringement to GARMENIX' designated agent for such notices:<br/><br/>" +
                    "IP Attorney<br/>Law Department<br/>Bluepeak Power Corporation<br/>100 Main Street<br/>Riverton, ZZ 00002-0002<br/>Phone: (555) 010-0007<br/>Fax: (555) 010-0008<br/>Email: <a href=\"mailto: lawdept@garmenix.example\">LawDept@garmenix.example</a><br/><br/>" +
                    "Any notice of claimed copyright infringement must satisfy all of the requirements set forth in 17 U.S.C. Section 512(c)(3), including, but not limited to:<br/><br/>" +
                    "1.&nbsp; A physical or electronic signature of a person authorized to act on behalf of the owner of an exclusive right that is allegedly infringed.<br/>" +
                    "2.&nbsp; Identification of the copyrighted work claimed to have been infringed or, if multiple copyrighted works at a single online site are covered by a single notification, a representative list of such works at that site.<br/>" +
                    "3.&nbsp; Identification of the material that is claimed to be infringing or to be the subject of infringing activity and that is to be removed or access to which is to be disabled, and information reasonably sufficient to permit GARMENIX to locate the material.<br/>" +
                    "4.&nbsp; Information reasonably sufficient to permit GARMENIX to contact you, such as an address, telephone number, and, if available, an electronic mail address at which you may be contacted.<br/>" +
                    "5.&nbsp; A statement that you have a good faith belief that use of the material in the manner complained of is not authorized by the copyright owner, its agent, or the law.<br/>" +
                    "6.&nbsp; A statement that the information in the notification is accurate and, under penalty of perjury, that you are authorized to act on behalf of the owner of an exclusive right that is allegedly infringed.<br/><br/>" +
                    "GARMENIX will act expeditiously to remove, or disable access to, the Content claimed to be infringing. Also, GARMENIX will take reasonable steps to promptly notify the person responsible for the Content that we have removed or have disabled access.<br/><br/>" +
                    "If GARMENIX receives a sufficient counter notification from the person responsible for the Content you claim is infringing, GARMENIX will provide you a copy of the counter notification. Also, GARMENIX will inform you that, in ten (10) business days, GARMENIX will replace, or cease disabling access to, the material or activity claimed to be infringing unless you first provide GARMENIX' Designated Agent written notice sufficient to show that you are seeking a court order to restrain the responsible party from engaging in the copyright infringement you believe has occurred on this Site.<br/><br/>" +
                    "<b>Governing law</b><br/>" +
                    "GARMENIX operates this Site from its offices in the state of Arizona, USA. GARMENIX makes no representation that the information, goods and services on or available through this Site are appropriate or available for use in other locations, or to individuals or entities outside of GARMENIX' service territory. This Site is not intended for distribution to, or use by, any person or entity in any jurisdiction or country where such distribution or use would be contrary to local law or regulation.<br/><br/>" +
                    "This Agreement is entered into in the State of Arizona and it shall be interpreted, construed and governed by the laws of the State of Arizona, without reference to its laws relating to conflicts of law. Venue for all disputes arising under this Agreement or resulting from a Site visitor's access or use of the Site shall lie exclusively in the State and Federal Courts located in Maricopa County, Arizona, and you hereby consent to the personal jurisdiction of such courts. Any cause of action you may have with respect to this Site, its Content, or any Third Party Goods and Services must be commenced within one (1) year after the claim or cause of action arises.<br/><br/>" +
                    "<b>General provisions</b><br/>" +
                    "GARMENIX' failure to require or enforce strict performance of any term or condition of this Agreement or to exercise any right under this Agreement shall not be construed as a waiver or relinquishment to any extent of GARMENIX' right to assert or rely upon any such provision or right in that or any other instance.<br/><br/>" +
                    "In the event any portion of this Agreement (including any portion of any agreement that is referenced by, in or to this Agreement) is found to be illegal or unenforceable, that portion shall be severed from the Agreement, and the remaining terms shall be separately enforced to the maximum extent permissible so as to effect the intent of this Agreement.<br/><br/>" +
                    "Visitors to this Site shall at all times comply with all applicable laws, rules and regulations that may apply to a visitor's use of this Site.<br/><br/>" +
                    "GARMENIX reserves the right to modify or, temporarily or permanently, discontinue this Site with or without notice to you. You agree that GARMENIX shall not be liable to you or any third-party for any damage or loss caused or alleged to be caused by or in connection with the modification or discontinuance of this Site.<br/><br/>" +
                    "Your use of this Site is subject to the additional disclaimers and notices that may appear throughout the Site, and any other agreements between GARMENIX and you regarding information available on, in or through this Site. This Agreement, including all other documents, disclaimers, agreements and notices referenced herein and in the Site, represent the entire understanding between you and GARMENIX regarding your use of this Site, and supersedes any prior statements or representations. You agree to be bound to this Agreement by your use of the Site. " +
                    "<br/><br/>");
                    // Ends case 2.
                    break;
                // Catches 0, which is also what a missing extra yields, and every other number,
                // negative ones included, so the switch always assigns a title and a body.
                default:
                    // Uses the terms key, so an unknown condition still gets the terms title
                    // rather than an empty header.
                    title = DataDictionary.GetShortSiteCoreDescription("REG_LBL_TNC");
                    // Holds a full copy of the terms markup from case 2 as a separate literal,
                    // under the same brace rule for string.Format. Editing one copy does not
                    // change the other.
                    content = string.Format("<h2 align=\"left\">Revision: August 13, 2019</h2>" +
                    "Welcome to Bluepeak Power Corporation (GARMENIX) and thank you for visiting garmenix.example (Site). These Terms of Use (Agreement) contain the terms and conditions that govern your use of this Site. GARMENIX reserves the right to change this Agreement at any time, without notice or liability, by updating the posting of this Agreement on this Site." +
                    "<br/>By using this Site, you agree to be legally bound by the terms and conditions of this Agreement current at the time of your use. Therefore, you should periodically review this Agreement. If you do not wish to be bound by this Agreement, you may not use this Site." +
                    "<br/><br/>The word \"Content\" as used in this Agreement means any and all information, data, software, content, materials, documents, text, photographs, audio, video, sounds, music, illustrations, graphics, logos, functions, processes and the like that are available on, in or through this Site.<br/><br/>" +
                    "This Site is owned and operated by GARMENIX. Please direct any questions or comments you have concerning the Site or this Agreement to <a href=\"mailto: garmenix@garmenix.example\">garmenix@garmenix.example</a>; or call 555-010-0005 in the Riverton area or 800-555-0106 elsewhere; GARMENIX' Customer Service Mailing Address is PO Box 10001, Riverton, ZZ 00001-0001. Physical address: 100 Main Street Riverton, ZZ 00002.<br/><br/>" +
                    "<b>Disclaimers and limitation of damages</b><br/>" +
                    "ALL CONTENT ON THIS SITE IS PROVIDED ON AN \"AS IS\", \"AS AVAILABLE\" BASIS WITHOUT ANY WARRANTY WHATSOEVER. AS TO THE CONTENT AND OPERATION OF THIS SITE, AND ANY GOODS AND SERVICES OBTAINED THROUGH THIRD PARTIES REFERENCED OR MADE AVAILABLE ON OR THROUGH THIS SITE, GARMENIX HEREBY DISCLAIMS ALL WARRANTIES, EXPRESS, IMPLIED OR STATUTORY, OR ARISING FROM CUSTOM OR TRADE, INCLUDING WITHOUT LIMITATION THE IMPLIED WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE, SUITABILITY, ACCURACY, COMPLETENESS, NON-INFRINGEMENT OF THIRD PARTY RIGHTS AND TITLE. CUSTOMER SHALL HOLD GARMENIX HARMLESS AND INDEMNIFY GARMENIX FOR ANY AND ALL THIRD PARTY CLAIMS ARISING OUT OF OR RESULTING FROM THEIR USE OF ANY GOODS OR SERVICES OBTAINED FROM THIRD PARTY REFERRALS OR MADE AVAILABLE THROUGH THIS SITE.<br/><br/>" +
                    "GARMENIX DOES NOT WARRANT THAT THE CONTENT AND OPERATION OF THIS SITE WILL BE UNINTERRUPTED OR ERROR FREE, THAT DEFECTS WILL BE CORRECTED OR THAT THIS SITE, ITS CONTENT OR ANY SERVER USED TO OPERATE THIS SITE ARE FREE FROM VIRUSES OR OTHER HARMFUL COMPONENTS." +
                    "<br/><br/>" +
                    "TO THE MAXIMUM EXTENT PERMITTED BY APPLICABLE LAW, IN NO EVENT SHALL GARMENIX, ITS PARENT, SUBSIDIARY AND AFFILIATE COMPANIES, BE LIABLE FOR ANY DAMAGES (WHETHER DIRECT, INDIRECT, PUNITIVE, INCIDENTAL, SPECIAL, CONSEQUENTIAL OR OTHERWISE, OR WHETHER RESULTING FROM TORT, CONTRACT OR OTHER THEORIES OF LAW) IN CONNECTION WITH, OR IN ANY WAY ARISING OUT OF, THE USE OR INABILITY TO USE THIS SITE, ITS CONTENT, OR ANY GOODS OR SERVICES OBTAINED THROUGH THIRD PARTIES REFERENCED OR MADE AVAILABLE ON OR THROUGH THIS SITE, EVEN IF GARMENIX IS ADVISED OF THE POSSIBILITY THEREOF." +
                    "<br/><br/>" +
                    "IF YOU BECOME DISSATISFIED WITH THIS SITE, OR THE TERMS, CONDITIONS OR POLICIES GOVERNING THIS SITE, YOUR SOLE REMEDY IS TO DISCONTINUE USING THIS SITE." +
                    "<br/><br/>SOME JURISDICTIONS DO NOT ALLOW THE EXCLUSION OF IMPLIED WARRANTIES, OR CONSEQUENTIAL OR INCIDENTAL DAMAGES, SO PORTIONS OF THE ABOVE EXCLUSIONS MAY NOT APPLY TO YOU." +
                    "<br/><br/>NOTWITHSTANDING THE FOREGOING, IN NO EVENT SHALL THE TOTAL LIABILITY OF GARMENIX, ITS PARENT, SUBSIDIARIES, AFFILIATES, EMPLOYEES, AGENTS, INSURERS, LICENSORS, OR THIRD PARTY PROVIDERS OF CONTENT, GOODS OR SERVICES FOR ALL DAMAGES, LOSSES AND CAUSES OF ACTION ARISING OUT OF USE OF THIS SITE, WHETHER IN CONTRACT, TORT, INCLUDING NEGLIGENCE, OR OTHERWISE, EITHER JOINTLY OR SEVERALLY, EXCEED THE DOLLAR AMOUNT OF ONE HUNDRED DOLLARS ($100). THE FOREGOING PROVISIONS OF THIS SECTION ARE FOR THE BENEFIT OF GARMENIX, ITS PARENT, SUBSIDIARIES, AFFILIATES, EMPLOYEES, AGENTS, INSURERS, LICENSORS, AND THIRD PARTY PROVIDERS OF CONTENT, GOODS OR SERVICES, AND EACH SHALL HAVE THE RIGHT TO ASSERT AND ENFORCE THE PROVISIONS DIRECTLY ON THEIR OWN BEHALF." +
                    "<br/><br/><b>Rights in content</b><br/>" +
                    "Unless otherwise indicated in the Site, all Content is the property of, or licensed to, GARMENIX and is protected under U.S. and foreign copyright, trademark and other intellectual property laws. Other than as stated in this Agreement, use of the Site is not a grant, nor shall it be construed as a grant by implication or estoppel, of a license or any other right to the Content.<br/><br/>" +
                    "Unless otherwise indicated in this Site, GARMENIX grants you the limited right to use the Site and Content for your personal, noncommercial use, and to copy and print the Content, provided that all copyright notices located on the visual Content appear on the printed and stored versions. This limited right automatically terminates without notice to you if you breach this Agreement. GARMENIX reserves all rights and title to all Content, including that which is copied, printed or displayed." +
                    "<br/><br/><b>Framing, copying, distributing and linking restrictions</b><br/>" +
                    "Other than as stated in this Agreement, you may not copy, modify, frame, mirror, or distribute the Content in any form (including by email or by incorporating it in another site) without written permission from GARMENIX. GARMENIX encourages you instead to tell others about the Site and direct them to the Site.<br/><br/>" +
                    "Commercial use, broadcasting or otherwise disseminating any Content in any media, without the prior written consent of GARMENIX, is strictly prohibited. For example, you may not post any Content from the Site to news groups, list serves or electronic bulletin boards, or copy, transcribe, redistribute, retransmit or rebroadcast any webcasts or other audio Content, in all or in part. GARMENIX reserves the right to restrict access to this Site and add, discontinue or modify any authorizations to use the Site.<br/><br/>" +
                    "You may create a hypertext link to the home page of this Site provided you do not use our trademarked logo for the link, and you do not state or imply that GARMENIX sponsors or endorses your site.<br/><br/>" +
                    "<b>Personal information and security</b><br/>" +
                    "Personal information you enter in this Site is governed by GARMENIX' Privacy Policy. By use of this Site, you acknowledge that you have read and agree to this Privacy Policy, which is incorporated herein by reference. Because the standards and laws regarding privacy are evolving, GARMENIX may change the Privacy Policy at any time without notice or obligation. You should therefore periodically review the <a href=\"https://www.garmenix.example/en/Utility/Regulatory-and-Legal/Privacy-Policy\">privacy policy.</a><br/><br/>" +
                    "GARMENIX takes reasonable steps to protect your personal information from unauthorized parties by using secure servers when dealing with such information. However, technology is not fail proof. It may be possible for an unauthorized person to gain access to your information notwithstanding the use of a secure server. Therefore, please note that you provide information on the Site and otherwise use the Site at your own risk.<br/><br/>" +
                    "<b>Password restricted areas</b><br/>" +
                    "Certain areas of our Site, such as those regarding your account information, are restricted to authorized users through the use of passwords. If we grant you authorization by way of a password to use a restricted area, you agree that you are responsible for maintaining the confidentiality of your password and account information and not allowing any other person to use your password. GARMENIX is not liable for any harm related to your disclosure of your password in violation of this Agreement or your authorization of another person or entity to access and use the Site using your password. You agree to notify GARMENIX if your password is stolen, lost or disclosed to an unauthorized third party, or if the password otherwise may have been compromised. You also agree to immediately notify GARMENIX of your knowledge of any unauthorized use of your account or any other breach of security in relation to the Site. Unauthorized users who access, or attempt to access, the restricted areas may be subject to prosecution. GARMENIX reserves the right, in its sole discretion, to terminate your access to this Site and the restricted areas of the Site at any time without notice.<br/><br/>" +
                    "<b>Age restrictions</b><br/>" +
                    "The Site is intended only for, and may only be accessed by, persons 18 years of age and older.<br/><br/>" +
                    "<b>Links to other sites (third party sites)</b><br/>" +
                    "Many links on our Site will take you to sites that are not owned and operated by GARMENIX, but are owned and operated by third parties (Third Party Sites). GARMENIX is not an agent, partner, sales representative or distributor for the owners or operators of these Third Party Sites.<br/><br/>" +
                    "When you visit Third Party Sites, you will be subject to the privacy policy and terms of use that are posted on that Third Party Site. We encourage you to review the Third Party Site's privacy policy and terms of use whenever you visit these sites.<br/><br/>" +
                    "Although these Third Party Sites offer content, goods or services (Third Party Goods and Services), GARMENIX provides these links only as a convenience and GARMENIX' inclusion of a link to a Third Party Site does not imply GARMENIX' endorsement of that Third Party Site, or the Third Party Goods and Services. GARMENIX reserves the right to change or discontinue, without prior notice, any link or program it has with such Third Party Sites.<br/><br/>" +
                    "The purchase of any Third Party Goods and Services arising from or related to your visit to any Third Party Site is solely between you and the third party owning or operating the Third Party Site, and GARMENIX shall have no obligation regarding any such transaction. GARMENIX does not represent or warrant the correctness, validity, accuracy, or reliability of any Third Party Sites or Third Party Goods and Services. You bear all risks and responsibilities associated with your use of Third Party Sites and Third Party Goods and Services, and you agree that GARMENIX shall not be directly or indirectly liable for any damages that arise from your use of Third Party Sites or Third Party Goods and Services.<br/><br/>" +
                    "<b>Email and other information submissions</b><br/>" +
                    "All information submitted to GARMENIX via this Site shall be deemed and remain the property of GARMENIX, and GARMENIX shall be free to use, for any purpose, any idea, concept, know-how or technique contained in information a visitor to this Site provides GARMENIX through this Site. GARMENIX shall not be subject to any obligations of confidentiality regarding submitted information except as may be expressly agreed in writing by GARMENIX or as otherwise specifically required by law.<br/><br/>" +
                    "While we appreciate receiving email from our Site visitors, please note that information transmitted via email is not secure and will not be treated as confidential, unless otherwise indicated by us. Although GARMENIX takes reasonable precautions to ensure no viruses are present in emails it sends and receives, we advise you to use up-to-date virus scanning software on your computer to further reduce the risk of encountering a virus. Please note that GARMENIX accepts no responsibility or liability for any loss or damage arising from the use of email or their attachments, or for any viruses or errors or delays in the contents that result from email transmissions.<br/><br/>" +
                    "<b>Online conduct</b><br/>" +
                    "You agree to use this Site only for lawful purposes. As such, you are prohibited from posting on or transmitting through this Site any unlawful, infringing, harmful, threatening, abusive, harassing, defamatory, vulgar, obscene, sexually explicit, profane, hateful, racially, ethnically, or otherwise objectionable or illegal material of any kind. If GARMENIX is notified of any allegedly infringing, defamatory, damaging, illegal, or offensive material provided by you, GARMENIX may investigate and in its sole discretion remove or request the removal of such material.<br/><br/>" +
                    "You agree that you accept sole responsibility for your use of the Site. Your use of the Site is limited to the intended functions of the Site, and you may not use the Site in a manner that:<br/><br/>" +
                    "<ul><li> is unlawful, fraudulent, or deceptive;" +
                    "</li>" +
                    "<li> uses or launches any automated system, including without limitation, \"robots,\" \"spiders,\" or \"offline readers,\" or other technology to attempt to gain unauthorized access to GARMENIX user accounts, content, computer networks, or systems;" +
                    "</li>" +
                    "<li> attempts to introduce viruses or any other computer code, files, or programs that interrupt, destroy, or limit the functionality of any computer software, hardware, or telecommunications equipment;" +
                    "</li>" +
                    "<li> encourages conduct that would constitute a criminal offense or that gives rise to civil liability;" +
                    "</li>" +
                    "<li> violates this Agreement, any other GARMENIX policies, or any applicable third-party terms; or" +
                    "</li>" +
                    "<li> attempts to damage, disable, overburden, or impair GARMENIX servers or networks." +
                    "</li></ul>GARMENIX reserves the right to prohibit your conduct, communication, and material on this Site that it deems in its sole discretion to be harmful or that violates any applicable law or this Agreement. Notwithstanding the foregoing, GARMENIX cannot ensure prompt removal of questionable material after online posting. Accordingly, neither GARMENIX, nor its parent, subsidiaries, affiliates, officers, directors, employees, suppliers or agents shall assume liability for any action or inaction with respect to conduct, communication, or user material on this Site." +
                    "<br/><br/>" +
                    "<b>Policy on infringement claims</b><br/>" +
                    "GARMENIX will process and investigate proper notices of alleged copyright or other intellectual property infringement related to the Content on this Site and will respond in accordance with the applicable laws, regulations and GARMENIX policies regarding such notices. If you believe that any Content accessible through this Site infringes your copyright, you should send written notice of alleged copyright infringement to GARMENIX' designated agent for such notices:<br/><br/>" +
                    "IP Attorney<br/>Law Department<br/>Bluepeak Power Corporation<br/>100 Main Street<br/>Riverton, ZZ 00002-0002<br/>Phone: (555) 010-0007<br/>Fax: (555) 010-0008<br/>Email: <a href=\"mailto: lawdept@garmenix.example\">LawDept@garmenix.example</a><br/><br/>" +
                    "Any notice of claimed copyright infringement must satisfy all of the requirements set forth in 17 U.S.C. Section 512(c)(3), including, but not limited to:<br/><br/>" +
                    "1.&nbsp; A physical or electronic signature of a person authorized to act on behalf of the owner of an exclusive right that is allegedly infringed.<br/>" +
                    "2.&nbsp; Identification of the copyrighted work claimed to have been infringed or, if multiple copyrighted works at a single online site are covered by a single notification, a representative list of such works at that site.<br/>" +
                    "3.&nbsp; Identification of the material that is claimed to be infringing or to be the subject of infringing activity and that is to be removed or access to which is to be disabled, and information reasonably sufficient to permit GARMENIX to locate the material.<br/>" +
                    "4.&nbsp; Information reasonably sufficient to permit GARMENIX to contact you, such as an address, telephone number, and, if available, an electronic mail address at which you may be contacted.<br/>" +
                    "5.&nbsp; A statement that you have a good faith belief that use of the material in the manner complained of is not authorized by the copyright owner, its agent, or the law.<br/>" +
                    "6.&nbsp; A statement that the information in the notification is accurate and, under penalty of perjury, that you are authorized to act on behalf of the owner of an exclusive right that is allegedly infringed.<br/><br/>" +
                    "GARMENIX will act expeditiously to remove, or disable access to, the Content claimed to be infringing. Also, GARMENIX will take reasonable steps to promptly notify the person responsible for the Content that we have removed or have disabled access.<br/><br/>" +
                    "If GARMENIX receives a sufficient counter notification from the person responsible for the Content you claim is infringing, GARMENIX will provide you a copy of the counter notification. Also, GARMENIX will inform you that, in ten (10) business days, GARMENIX will replace, or cease disabling access to, the material or activity claimed to be infringing unless you first provide GARMENIX' Designated Agent written notice sufficient to show that you are seeking a court order to restrain the responsible party from engaging in the copyright infringement you believe has occurred on this Site.<br/><br/>" +
                    "<b>Governing law</b><br/>" +
                    "GARMENIX operates this Site from its offices in the state of Arizona, USA. GARMENIX makes no representation that the information, goods and services on or available through this Site are appropriate or available for use in other locations, or to individuals or entities outside of GARMENIX' service territory. This Site is not intended for distribution to, or use by, any person or entity in any jurisdiction or country where such distribution or use would be contrary to local law or regulation.<br/><br/>" +
                    "This Agreement is entered into in the State of Arizona and it shall be interpreted, construed and governed by the laws of the State of Arizona, without reference to its laws relating to conflicts of law. Venue for all disputes arising under this Agreement or resulting from a Site visitor's access or use of the Site shall lie exclusively in the State and Federal Courts located in Maricopa County, Arizona, and you hereby consent to the personal jurisdiction of such courts. Any cause of action you may have with respect to this Site, its Content, or any Third Party Goods and Services must be commenced within one (1) year after the claim or cause of action arises.<br/><br/>" +
                    "<b>General provisions</b><br/>" +
                    "GARMENIX' failure to require or enforce strict performance of any term or condition of this Agreement or to exercise any right under this Agreement shall not be construed as a waiver or relinquishment to any extent of GARMENIX' right to assert or rely upon any such provision or right in that or any other instance.<br/><br/>" +
                    "In the event any portion of this Agreement (including any portion of any agreement that is referenced by, in or to this Agreement) is found to be illegal or unenforceable, that portion shall be severed from the Agreement, and the remaining terms shall be separately enforced to the maximum extent permissible so as to effect the intent of this Agreement.<br/><br/>" +
                    "Visitors to this Site shall at all times comply with all applicable laws, rules and regulations that may apply to a visitor's use of this Site.<br/><br/>" +
                    "GARMENIX reserves the right to modify or, temporarily or permanently, discontinue this Site with or without notice to you. You agree that GARMENIX shall not be liable to you or any third-party for any damage or loss caused or alleged to be caused by or in connection with the modification or discontinuance of this Site.<br/><br/>" +
                    "Your use of this Site is subject to the additional disclaimers and notices that may appear throughout the Site, and any other agreements between GARMENIX and you regarding information available on, in or through this Site. This Agreement, including all other documents, disclaimers, agreements and notices referenced herein and in the Site, represent the entire understanding between you and GARMENIX regarding your use of this Site, and supersedes any prior statements or representations. You agree to be bound to this Agreement by your use of the Site. " +
                    "<br/><br/>");
                    // Ends the default section; C# requires the break even on the last section.
                    break;
            }
            // Sets the title only after the switch, once a branch has assigned it. The TextView
            // lives inside the toolbar, so this text, not the empty activity label, is what the
            // header shows.
            txtToolbarTitle.Text = title;
            // Html.FromHtml turns the markup into styled text: <b>, <i>, headings and line breaks
            // become spans, &nbsp; becomes a non-breaking space, and each anchor becomes a URL
            // span. The whole document is parsed on the UI thread in OnCreate. Longer text delays
            // the first frame of the screen by the time the parse takes.
            txtContentNew.TextFormatted = Html.FromHtml(content);
            // Lets the view take taps, so touches reach the movement method set on the next line,
            // which decides whether a tap lands on a link.
            txtContentNew.Clickable = true;
            // LinkMovementMethod finds the URL span under a tap and runs its click handler; for
            // the anchors here that opens the https and mailto targets through an Android view
            // intent. Without it the anchors are styled as links but taps do nothing. Because
            // LinkMovementMethod extends ScrollingMovementMethod, it also lets the text scroll
            // inside the view.
            txtContentNew.MovementMethod = LinkMovementMethod.Instance;

        }

        /// <summary>
        /// Handles taps on action bar items. Only the Home id gets its own action. Every item, Home
        /// included, is then passed to the base method, and the base method's return value becomes
        /// the result.
        /// </summary>
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // Switches on the tapped item's id. Ids that match no case skip the switch and go
            // straight to the base call.
            switch (item.ItemId)
            {
              
                // Android.Resource.Id.Home is the id the toolbar's up arrow reports once
                // SetDisplayHomeAsUpEnabled(true) has run in OnCreate.
                case Android.Resource.Id.Home:
                    // Closes this activity. It then goes through its destroy steps, so a later
                    // start creates a new instance and runs OnCreate with that intent's
                    // "condition" extra.
                    Finish();
                    // Leaves the switch so the base method still sees the Home item.
                    break;
            }

            // Also runs after Finish, because Finish only asks Android to close the activity and
            // returns at once. The base result is returned for every item, whether or not this
            // method handled it.
            return base.OnOptionsItemSelected(item);
        }
    }
}
