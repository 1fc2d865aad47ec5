namespace Garmenix.Com.Services
{
    /// <summary>Every route of the mobile API the app calls, relative to AppSettings.ApiBaseUrl. Query names are given as ?name=.</summary>
    public static class Routes
    {
        /// <summary>POST Garmenix.Com.Models.ManualLogin.LoginRequest → Garmenix.Com.Models.ManualLogin.LoginResponse: checks Username and the RSA-encrypted Password (base64, public key from settings), issues AccessToken/RefreshToken; 401 {"message"} when wrong.</summary>
        public const string Login = "api/auth/login";

        /// <summary>POST Garmenix.Com.Models.ManualLogin.RefreshTokenRequest → Garmenix.Com.Models.ManualLogin.LoginResponse: trades a stored RefreshToken for new tokens; 401 {"message":"login_expired"} when unknown.</summary>
        public const string RefreshToken = "api/auth/refresh";

        /// <summary>GET (bearer) → Garmenix.Com.Models.Account.UserDetailsResponse: the signed-in user, the accounts the user may see and the default account; 401 without a valid token.</summary>
        public const string UserDetails = "api/user/details";

        /// <summary>POST Garmenix.Com.Models.ForgetUsername.ForgetUsernameRequestVo → Garmenix.Com.Models.ForgetUsername.ForgetUsernameResponseVo: when EmailID belongs to a user, logs an email with the username; 400 {"message"} otherwise.</summary>
        public const string ForgetUsername = "api/auth/forgot-username";

        /// <summary>POST Garmenix.Com.Models.ResetPassword.SendVerificationCodeRequestResetPassword → Garmenix.Com.Models.ResetPassword.SendVerificationCodeResult: makes a verification code for the email and logs it; IsSuccess false for an unknown email.</summary>
        public const string ResetPasswordSendCode = "api/auth/reset-password/send-code";

        /// <summary>POST Garmenix.Com.Models.ResetPassword.ValidateVerificationCodeRequest → Garmenix.Com.Models.UserRegistration.VerifyCodeForResetResponse: isVerified when the code matches the last one sent to the email; 400 {"message"} "Email not found or expired" / "Verification code expired" / "Incorrect verification code".</summary>
        public const string ResetPasswordValidateCode = "api/auth/reset-password/validate-code";

        /// <summary>POST Garmenix.Com.Models.ResetPassword.ResetUserPasswordRequest → Garmenix.Com.Models.ResetPassword.ResetPasswordResponse: sets the (RSA-encrypted) password of the user with that email, only after a verified code.</summary>
        public const string ResetPassword = "api/auth/reset-password";

        /// <summary>POST (bearer) Garmenix.Com.Models.UpdateAccountPassword.LoggedInUserDetails → Garmenix.Com.Models.ResetPassword.ResetPasswordResponse: changes the password when CurrentPassword (RSA-encrypted) matches, else 400 {"message":"Invalid user name or Password"}; IsSuccess false for a new password under 8 characters.</summary>
        public const string ChangePassword = "api/user/change-password";

        /// <summary>POST Garmenix.Com.Models.UserRegistration.UserAuthenticationRequest → Garmenix.Com.Models.UserRegistration.UserAuthenticationResponse: finds the account holder by AccountId and name; returnCode "0" with personId, personName ("Last,First"), idTypeDescr, the account id, the joint holders and the webUserId of an existing profile when found.</summary>
        public const string RegistrationAuthenticate = "api/registration/authenticate";

        /// <summary>POST Garmenix.Com.Models.UserRegistration.SSNRequest → Garmenix.Com.Models.UserRegistration.SsnResponse: checks the last digits of the id for the person; returnCode "0" and the person's accounts when they match.</summary>
        public const string RegistrationVerifyAccount = "api/registration/verify-account";

        /// <summary>POST Garmenix.Com.Models.UserRegistration.ValidateUsernameRequest → Garmenix.Com.Models.UserRegistration.ValidateUsernameResponseVo: isSuccess when the username is free.</summary>
        public const string RegistrationValidateUsername = "api/registration/validate-username";

        /// <summary>POST Garmenix.Com.Models.UserRegistration.ValidateEmailAddressRequest → Garmenix.Com.Models.UserRegistration.ValidateEmailAddressResponse: isSuccess when no user has the email yet.</summary>
        public const string RegistrationValidateEmail = "api/registration/validate-email";

        /// <summary>POST Garmenix.Com.Models.UserRegistration.SendVerificationCodetRequest → Garmenix.Com.Models.UserRegistration.SendVerificationCodeResponseVo: makes a code for the email and logs it.</summary>
        public const string SendVerificationCode = "api/verification/send-code";

        /// <summary>POST Garmenix.Com.Models.UserRegistration.VerifyCodeRequest → Garmenix.Com.Models.UserRegistration.VerifyCodeResponse: isVerified when the code matches the last one sent to the email; else 400 with the failure text ("Incorrect verification code", "Verification code expired", "Email not found or expired", "Exceeded number of allowed attempts").</summary>
        public const string VerifyCode = "api/verification/verify-code";

        /// <summary>POST Garmenix.Com.Models.UserRegistration.CompleteUserProfileRequest → Garmenix.Com.Models.UserRegistration.CreateGARMENIXCustomerProfileResponse3: creates the user (username, RSA-encrypted password, email, accounts); isSuccess false with returnMessage when taken.</summary>
        public const string RegistrationCompleteProfile = "api/registration/complete-profile";

        /// <summary>GET → List&lt;Garmenix.Com.Models.LabelData&gt;: the CMS label dictionary (Key, ShortDescription, LongDescription).</summary>
        public const string Labels = "api/labels";

        /// <summary>GET → Garmenix.Com.Models.ServerStatus.ServerStatusResponse: Enabled true while the API serves requests.</summary>
        public const string Status = "api/status";

        /// <summary>GET (bearer) ?accountId=&amp;saId= → Garmenix.Com.Models.Dashboard.AccountDashboardResponse: balance, due date (DelinquentDebit "0" when nothing is past due), flags, the pay-in-person BarcodeStr, premises and service agreements of the account (saId picks the service address; empty = first).</summary>
        public const string AccountDashboard = "api/account/dashboard";

        /// <summary>GET (bearer) ?accountId= → Garmenix.Com.Models.Dashboard.CcbAlertsResponse: the account's alert texts (general, payment arrangement, budget billing, usage).</summary>
        public const string CcbAlerts = "api/account/alerts";

        /// <summary>GET (bearer) ?accountId=&amp;saId= → Garmenix.Com.Models.ViewBill.BillDetailsResponse: latest bill, the one before it and the same month a year earlier.</summary>
        public const string BillDetails = "api/account/bill-details";

        /// <summary>GET (bearer) ?accountId=&amp;saId= → Garmenix.Com.Models.Dashboard.EstimatedChargesDetails: charges so far in the open bill cycle, from the stored readings.</summary>
        public const string EstimatedCharges = "api/account/estimated-charges";

        /// <summary>GET (bearer) ?accountId= → Garmenix.Com.Models.BudgetEnrolment.BudgetEnrolmentDetailsResponse: EligibleForBudget "true"/"false".</summary>
        public const string BudgetEnrolment = "api/account/budget";

        /// <summary>GET (bearer) ?accountId= → Garmenix.Com.Models.BillPayment.PaymentScheduleResponse: the account's scheduled payments.</summary>
        public const string PaymentSchedule = "api/payments/schedule";

        /// <summary>POST (bearer) Garmenix.Com.Models.BillPayment.PaymentScheduleRequest → Garmenix.Com.Models.BillPayment.PaymentScheduleResponse: AddPaymentSchedule adds a payment (a date of today pays at once: balance drops, history gets it), UpdatePaymentSchedule changes amount/date by ReferenceId, CancelPaymentSchedule removes it; answers the affected payment in PaymentDetails[0], ReturnCode "" (a non-blank code is an error the app shows).</summary>
        public const string ManagePaymentSchedule = "api/payments/schedule";

        /// <summary>GET (bearer) ?accountId= → Garmenix.Com.Models.BillPayment.LastUsedBankAccountResponse: the bank account of the account's last payment (masked AccountNumber).</summary>
        public const string LastUsedBankAccount = "api/payments/last-bank-account";

        /// <summary>POST Garmenix.Com.Models.RoutingNumberRequest → Garmenix.Com.Models.RoutingNumberResponse: Results lists the bank(s) with that routing number (empty when unknown).</summary>
        public const string ValidateRoutingNumber = "api/payments/routing-number";

        /// <summary>POST (bearer) Garmenix.Com.Models.BillPayment.ValidateBankInfoRequest → Garmenix.Com.Models.BillPayment.ValidateBankInfoResponse: IsMatchFound "Yes" when the routing number passes the ABA checksum and the account number is 4-17 digits, else "No".</summary>
        public const string ValidateBankInfo = "api/payments/validate-bank";

        /// <summary>GET (bearer) ?accountId=&amp;mode= → Garmenix.Com.Models.PaymentUS.PaymentusUrlResponse: the payment processor page for mode E (enroll autopay), D (change autopay), P (pay now) or S (edit a scheduled payment).</summary>
        public const string PaymentusUrl = "api/payments/paymentus-url";

        /// <summary>GET (bearer) ?accountId= → Garmenix.Com.Models.BillPayment.GetActivePaymentArrngResponse: the active payment arrangement (ReturnCode "0") or ReturnCode "1" when none.</summary>
        public const string ActivePaymentArrangement = "api/payments/arrangement";

        /// <summary>GET (bearer) ?accountId= → Garmenix.Com.Models.BillPayment.ProcessPayArrangementResponse: eligibility for an arrangement (IsEligible "true"/"false", installments offered, OutstandingBalance).</summary>
        public const string PaymentArrangementEligibility = "api/payments/arrangement/eligibility";

        /// <summary>POST (bearer) Garmenix.Com.Models.BillPayment.UpdatePaymentArrangementRequest → Garmenix.Com.Models.BillPayment.ProcessPayArrangementResponse: creates the arrangement with the selected installments; IsEligible is "" in this answer, ReferenceId set on success, ReasonMessage otherwise.</summary>
        public const string ProcessPaymentArrangement = "api/payments/arrangement";

        /// <summary>GET (bearer) ?accountId= → Garmenix.Com.Models.AutoPay.UpdateAutoPayResponse: the account's autopay setup (MainData.AutoPayInfo null when none).</summary>
        public const string ReadAutoPay = "api/autopay";

        /// <summary>POST (bearer) Garmenix.Com.Models.AutoPay.UpdateAutoPayRequest → Garmenix.Com.Models.AutoPay.UpdateAutoPayResponse: enrolls or changes autopay (ShouldCancelAutoPay "true"/"Y" cancels); answers the stored setup, or the cancelled one after a cancel.</summary>
        public const string EnrollAutoPay = "api/autopay";

        /// <summary>POST (bearer) Garmenix.Com.Models.AutoPay.PauseAutoPayRequest → Garmenix.Com.Models.AutoPay.PauseAutoPayResponse: skips the autopay payment of BillId; Output.ReferenceId set on success.</summary>
        public const string PauseAutoPay = "api/autopay/pause";

        /// <summary>GET (bearer) ?accountId= → Garmenix.Com.Models.ViewBill.BillHistoryResponse: past bills and payments, newest first.</summary>
        public const string BillHistory = "api/bills/history";

        /// <summary>GET (bearer) ?{query of the bill's BillPdfUrl, e.g. billId=..} → application/pdf bytes of that bill.</summary>
        public const string BillPdf = "api/bills/pdf";

        /// <summary>GET ?url= → application/pdf bytes of a public document (terms, bill guide) named by its URL.</summary>
        public const string GenericPdf = "api/documents/pdf";

        /// <summary>GET (bearer) ?accountId=&amp;personId= → Garmenix.Com.Models.ContactInfo.ManagePhnNumResponse: the person's phone numbers (one PrimaryFlag "true").</summary>
        public const string PhoneNumbers = "api/contact/phones";

        /// <summary>POST (bearer) Garmenix.Com.Models.ContactInfo.ManagePhnNumRequest → Garmenix.Com.Models.ContactInfo.ManagePhnNumResponse: applies each PhoneInfo (Action "ADD"/"UPDATE"/"DELETE"), answers the new phone list; ReturnCategory "" on success.</summary>
        public const string ManagePhoneNumbers = "api/contact/phones";

        /// <summary>POST (bearer) Garmenix.Com.Models.ContactInfo.UpdateEmailRequest → Garmenix.Com.Models.ContactInfo.UpdateEmailResponse: changes the user's email; IsSuccess "true"/"false".</summary>
        public const string UpdateEmail = "api/contact/email";

        /// <summary>GET (bearer) ?accountId= → Garmenix.Com.Models.ContactInfo.ManageMailingAddrResponse: the account's mailing address.</summary>
        public const string MailingAddress = "api/contact/mailing-address";

        /// <summary>POST (bearer) Garmenix.Com.Models.ContactInfo.ManageMailingAddrRequest → Garmenix.Com.Models.ContactInfo.ManageMailingAddrResponse: stores the new mailing address and answers it.</summary>
        public const string UpdateMailingAddress = "api/contact/mailing-address";

        /// <summary>POST (bearer) Garmenix.Com.Models.NewServiceAddress.ValidateAddressRequest → Garmenix.Com.Models.NewServiceAddress.ValidateAddressResponseVo: the address normalised (upper case, split into parts); returnCode "SingleResponseExactMatch" when valid, else "AddressNotFound".</summary>
        public const string ValidateMailingAddress = "api/contact/validate-address";

        /// <summary>POST Garmenix.Com.Models.NewServiceAddress.AutoSuggest → List&lt;Garmenix.Com.Models.NewServiceAddress.Value&gt;: known addresses whose text contains Q.</summary>
        public const string PlaceSuggestions = "api/places/suggest";

        /// <summary>POST (bearer) Garmenix.Com.Models.ReportOutage.ReportOutageRequest → Garmenix.Com.Models.ReportOutage.ReportOutageTrueResponse: checks the premise/address; with a single premise files a ticket (OutageResponse.TroubleTickets), with several answers MessageStatus "MULTIPLE" and SearchResult.</summary>
        public const string ReportOutage = "api/outage/report";

        /// <summary>POST Garmenix.Com.Models.ReportOutage.ReportOutageRequest → Garmenix.Com.Models.ReportOutage.ReportOutageTrueResponse: same as ReportOutage, signed out (address and phone only).</summary>
        public const string ReportOutageAnonymous = "api/outage/report-anonymous";

        /// <summary>GET (bearer) ?accountId=&amp;premiseId= → Garmenix.Com.Models.ReportOutage.OutageStatusResponse: the open incident at the premise (ActiveIncidentCallReply null when none).</summary>
        public const string OutageStatus = "api/outage/status";

        /// <summary>POST (bearer) ?notificationType= Garmenix.Com.Models.OutageAlerts.FetchModel.OutageAlertsFetch → Garmenix.Com.Models.OutageAlerts.NotificationPreference: the account's notification settings of that type ("12" outage alerts; any other type, payment due).</summary>
        public const string FetchOutageAlerts = "api/outage/alerts/fetch";

        /// <summary>POST (bearer) Garmenix.Com.Models.OutageAlerts.UpdateModel.OutageAlertsUpdate → Garmenix.Com.Models.OutageAlerts.NotificationPreference: stores the subscription changes and answers the new settings.</summary>
        public const string UpdateOutageAlerts = "api/outage/alerts/update";

        /// <summary>POST (bearer) Garmenix.Com.Models.StreetLightOutage.StreetLightOutageRequest → Garmenix.Com.Models.StreetLightOutage.StreetLightOutageResponse: files a street light ticket; CreateSRResponse.TicketId is its number.</summary>
        public const string ReportStreetLight = "api/streetlight/report";

        /// <summary>POST Garmenix.Com.Models.StreetLightOutage.StreetLightOutageRequest → Garmenix.Com.Models.StreetLightOutage.StreetLightOutageResponse: same as ReportStreetLight, signed out.</summary>
        public const string ReportStreetLightAnonymous = "api/streetlight/report-anonymous";

        /// <summary>GET (bearer) ?accountId=&amp;saId= → List&lt;Garmenix.Com.Models.Usage.Bill&gt;: billed usage per bill cycle (last 25 months), oldest first, summed from the stored readings.</summary>
        public const string BilledUsageHistory = "api/usage/bills";

        /// <summary>GET (bearer) ?accountId=&amp;saId= → Garmenix.Com.Models.Usage.BillingReadUsageResponse: peak interval demand (kW) of the current cycle and when it happened.</summary>
        public const string BillingReadUsage = "api/usage/billing-read";

        /// <summary>GET (bearer) ?accountId=&amp;saId=&amp;displayType=D|M&amp;billDate=yyyy-MM-dd&amp;isEnergyFrom=&amp;isBillAvailable=&amp;isCurrentCycle= → Garmenix.Com.Models.Usage.IntervalUsageModelResponse: D = hourly usage of billDate (DailyRatePlansUsage), M = daily usage of the current or previous bill cycle (UsageByDate); isEnergyFrom true = energy delivered to the grid.</summary>
        public const string IntervalUsage = "api/usage/interval";
    }
}
