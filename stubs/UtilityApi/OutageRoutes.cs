// Stand-in for the utility's outage servers: outage reports and tickets, outage status, alert subscriptions, streetlights.
using Garmenix.Com.Models.OutageAlerts;
using Garmenix.Com.Models.OutageAlerts.FetchModel;
using Garmenix.Com.Models.OutageAlerts.UpdateModel;
using Garmenix.Com.Models.ReportOutage;
using Garmenix.Com.Models.StreetLightOutage;
using Garmenix.Com.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Garmenix.UtilityApi
{
    internal static class OutageRoutes
    {
        /// <summary>Alert subscriptions per account and notification type.</summary>
        private static readonly Dictionary<string, List<NotificationPrefList>> Subscriptions = new Dictionary<string, List<NotificationPrefList>>();

        internal static void Map(WebApplication app)
        {
            app.MapPost(Routes.ReportOutage, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var request = (await Api.Body<ReportOutageRequest>(context))?.ReportOutageAndTroubleCallRequest?.ReportOutageAndTroubleCallReq;
                return Api.Json(Report(request, user));
            });

            app.MapPost(Routes.ReportOutageAnonymous, async (HttpContext context) =>
            {
                var request = (await Api.Body<ReportOutageRequest>(context))?.ReportOutageAndTroubleCallRequest?.ReportOutageAndTroubleCallReq;
                return Api.Json(Report(request, null));
            });

            app.MapGet(Routes.OutageStatus, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                string premiseId = context.Request.Query["premiseId"];
                lock (Api.Data)
                {
                    var premise = Api.PremiseOf(account, premiseId);
                    var outage = Active(premise.PremiseId);
                    return Api.Json(new OutageStatusResponse
                    {
                        ActiveIncidentCallReply = outage == null ? null : new ActiveIncidentCallReply
                        {
                            CauseCode = outage.Cause,
                            CrewStatus = outage.CrewStatus,
                            EstimatedRestorationTime = Utc(outage.Etr),
                            ExtendedOutageFlag = outage.Extended ? "true" : "false",
                            IncidentType = outage.Source == "Planned" ? "Planned" : "Unplanned",
                            PowerWentOffTime = Utc(outage.PowerOff),
                        },
                    });
                }
            });

            app.MapPost(Routes.FetchOutageAlerts, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var fetch = (await Api.Body<OutageAlertsFetch>(context))?.ManageNotificationsPreferenceRequest?.ManageNotificationsPreferenceReq?.FetchNotifications;
                var account = Api.AccountOf(user, fetch?.AccountId);
                lock (Subscriptions)
                {
                    return Api.Json(Preference(user, account, context.Request.Query["notificationType"].ToString()));
                }
            });

            app.MapPost(Routes.UpdateOutageAlerts, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var update = (await Api.Body<OutageAlertsUpdate>(context))?.ManageNotificationsPreferenceRequest?.ManageNotificationsPreferenceReq?.UpdateBillNotifications
                    ?? throw Api.Fail("UpdateBillNotifications is required");
                var account = Api.AccountOf(user, update.AccountId);
                var type = "OUTAGE";
                lock (Subscriptions)
                {
                    foreach (var change in update.NotificationType ?? new List<NotificationTypes>())
                    {
                        type = change.NotificationType ?? "";
                        var list = List(account.AccountId, type);
                        var delivery = change.DeliveryType == "SMS" ? "SMS" : "EMAI";
                        var contact = delivery == "EMAI" ? "E-" + user.PersonId : change.ContactId;
                        list.RemoveAll(p => p.DeliveryType == delivery && (p.ContactID == contact || p.NotificationPrefID == change.NotificationPrefId));
                        if (change.SubscriptionFlag == "C1AC")
                        {
                            list.Add(new NotificationPrefList
                            {
                                ContactDetail = delivery == "EMAI" ? user.Email : Phone(user, contact),
                                ContactID = contact,
                                DeliveryType = delivery,
                                NotificationElements = change.NotificationElements ?? new List<NotificationElement> { new NotificationElement { Label = "Days", Seq = "1", Value = "1" } },
                                NotificationPrefID = Api.NextId("NP"),
                            });
                        }
                        UtilityApiServer.Write($"Alerts: {type} {delivery} {(change.SubscriptionFlag == "C1AC" ? "on" : "off")} for account {account.AccountId} ({contact})");
                    }
                    return Api.Json(Preference(user, account, type));
                }
            });

            app.MapPost(Routes.ReportStreetLight, async (HttpContext context) =>
            {
                Api.User(context);
                return Api.Json(StreetLight((await Api.Body<StreetLightOutageRequest>(context))?.CreateSRRequest?.ServiceRequest));
            });

            app.MapPost(Routes.ReportStreetLightAnonymous, async (HttpContext context) =>
            {
                return Api.Json(StreetLight((await Api.Body<StreetLightOutageRequest>(context))?.CreateSRRequest?.ServiceRequest));
            });
        }

        private static string Utc(DateTime local) => local.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");

        private static SeedOutage Active(string premiseId)
        {
            return Api.Data.Outages.FirstOrDefault(o => o.Status == "Active" && o.PremiseIds.Contains(premiseId) && o.Etr > DateTime.Now.AddHours(-12));
        }

        private static ReportOutageResponse Report(ReportOutageAndTroubleCallReq request, SeedUser user)
        {
            if (request == null)
            {
                throw Api.Fail("ReportOutageAndTroubleCallReq is required");
            }
            var phone = ContactRoutes.Digits(request.TroubleTickets?.LocalNumber);
            // The address form sends its parts; the other screens send a whole line.
            var street = string.IsNullOrWhiteSpace(request.AddressLine1)
                ? string.Join(" ", new[] { request.StreetNumber, request.StreetPrefixCode, request.StreetName, request.StreetSuffixCode, request.UnitDesignator, request.UnitNumber }.Where(w => !string.IsNullOrWhiteSpace(w)))
                : request.AddressLine1;
            var entered = string.IsNullOrWhiteSpace(request.AddressLine1) ? $"{street}, {request.CityName}, {request.StateCode} {request.ZipCode}" : request.AddressLine1;
            lock (Api.Data)
            {
                var premises = Api.Data.Accounts.SelectMany(a => a.Premises).ToList();
                List<SeedPremise> matches;
                if (!string.IsNullOrEmpty(request.PremiseId))
                {
                    matches = premises.Where(p => p.PremiseId == request.PremiseId).ToList();
                }
                else
                {
                    var line = Normal(street);
                    var words = line.Split(' ');
                    matches = premises.Where(p => words.Length >= 2 && ((Normal(p.AddressLine1) + " ").StartsWith(line + " ") || (line + " ").StartsWith(Normal(p.AddressLine1) + " ")
                            || Normal(p.AddressLine1).StartsWith(line)))
                        .Where(p => string.IsNullOrEmpty(request.ZipCode) || p.Zip == request.ZipCode.Trim()).ToList();
                }
                // Without a call-back number the report is not filed yet: the premises to choose
                // from lead to the screen that asks for one.
                if (matches.Count > 1 || phone.Length == 0 && (matches.Count == 1 || request.AddressValidationRequired == "N"))
                {
                    return new ReportOutageResponse
                    {
                        ReportOutgEligibilityChkResponse = new ReportOutgEligibilityChkResponse
                        {
                            ReportOutgEligibilityChkRes = new ReportOutgEligibilityChkRes
                            {
                                MessageStatus = matches.Count > 1 ? "MULTIPLE" : "SINGLE",
                                SearchPremiseResponse = new SearchPremiseResponse
                                {
                                    SearchResult = new SearchResult
                                    {
                                        PremiseList = matches.Select(p => new PremiseList { isSelected = false, PremiseID = p.PremiseId, PremiseInfo = p.FullAddress })
                                            .DefaultIfEmpty(new PremiseList { isSelected = false, PremiseInfo = entered }).ToList(),
                                    },
                                },
                            },
                        },
                    };
                }
                if (matches.Count == 0 && request.AddressValidationRequired != "N")
                {
                    var parts = ContactRoutes.Parse(street);
                    var near = premises.FirstOrDefault(p => p.Zip == request.ZipCode?.Trim() && ContactRoutes.Parse(p.AddressLine1).Name.Equals(parts.Name, StringComparison.OrdinalIgnoreCase));
                    var details = near == null ? Details(street, request.CityName, request.StateCode, request.ZipCode) : Details(near.AddressLine1, near.City, near.State, near.Zip);
                    return new ReportOutageResponse
                    {
                        ReportOutgEligibilityChkResponse = new ReportOutgEligibilityChkResponse
                        {
                            ReportOutgEligibilityChkRes = new ReportOutgEligibilityChkRes
                            {
                                MessageStatus = "AddressValidationFailed",
                                ValidateAddressResponse = new ValidateAddressResponse { AddressDetails = details, ReturnCode = near == null ? "NoMatch" : "SuggestedAddress" },
                            },
                        },
                    };
                }
                if (phone.Length < 10)
                {
                    throw Api.Fail("RPT_LBL_INVCONTNO");
                }
                var premise = matches.FirstOrDefault();
                var outage = premise == null ? null : Active(premise.PremiseId);
                if (outage == null)
                {
                    outage = new SeedOutage
                    {
                        IncidentId = Api.NextId("INC-"),
                        PremiseIds = premise == null ? new List<string>() : new List<string> { premise.PremiseId },
                        Status = "Active",
                        PowerOff = DateTime.Now,
                        Etr = DateTime.Now.AddHours(3),
                        Cause = "",
                        CrewStatus = "Assigned",
                        CustomersAffected = 1,
                        Source = "Customer report",
                    };
                    Api.Data.Outages.Add(outage);
                }
                var ticket = new SeedTicket { TicketId = Api.NextId("TT"), Phone = phone, Name = request.TroubleTickets?.FirstName ?? user?.FirstName, Created = DateTime.Now };
                outage.Tickets.Add(ticket);
                UtilityApiServer.Write($"Outage: ticket {ticket.TicketId} on incident {outage.IncidentId} at {premise?.FullAddress ?? entered}, call back {phone}");
                return new ReportOutageTrueResponse
                {
                    OutageResponse = new OutageResponse
                    {
                        TroubleTickets = new List<TroubleTicketResult>
                        {
                            new TroubleTicketResult
                            {
                                IncidentRecord = new IncidentRecord
                                {
                                    CauseCode = outage.Cause,
                                    EstimatedRestorationTime = Utc(outage.Etr),
                                    ExtendedOutageFlag = outage.Extended ? "true" : "false",
                                    PowerWentOffTime = Utc(outage.PowerOff),
                                },
                            },
                        },
                    },
                };
            }
        }

        private static string Normal(string text) => string.Join(" ", (text ?? "").ToUpperInvariant().Replace(".", "").Replace(",", "").Split(' ', StringSplitOptions.RemoveEmptyEntries));

        private static AddressDetails Details(string line, string city, string state, string zip)
        {
            var parts = ContactRoutes.Parse(line);
            return new AddressDetails
            {
                AddrLine1 = (line ?? "").Trim().ToUpperInvariant(),
                CityName = city?.Trim().ToUpperInvariant(),
                CountryCode = "USA",
                StateCode = string.IsNullOrEmpty(state) ? "AZ" : state.Trim().ToUpperInvariant(),
                StreetName = parts.Name.ToUpperInvariant(),
                StreetNumber = parts.Number,
                StreetPrefixCode = parts.Prefix.ToUpperInvariant(),
                StreetSuffixCode = parts.Suffix.ToUpperInvariant(),
                UnitDesignator = parts.UnitDesignator.ToUpperInvariant(),
                UnitNumber = parts.Unit,
                ZIPCode = zip?.Trim(),
            };
        }

        private static List<NotificationPrefList> List(string accountId, string type)
        {
            var key = accountId + "|" + type;
            if (!Subscriptions.TryGetValue(key, out var list))
            {
                Subscriptions[key] = list = new List<NotificationPrefList>();
            }
            return list;
        }

        private static string Phone(SeedUser user, string contactId) => user.Phones.FirstOrDefault(p => "P-" + p.Number == contactId)?.Number ?? contactId;

        private static NotificationPreference Preference(SeedUser user, SeedAccount account, string type)
        {
            var list = List(account.AccountId, type);
            var eligible = new List<DeliveryTypeDetail> { new DeliveryTypeDetail { ContactDetail = user.Email, ContactId = "E-" + user.PersonId, DeliveryType = "GARMENIX.COM EMAIL" } };
            eligible.AddRange(user.Phones.Where(p => p.Type == "CELL").Select(p => new DeliveryTypeDetail { ContactDetail = p.Number, ContactId = "P-" + p.Number, DeliveryType = "SMS" }));
            return new NotificationPreference
            {
                ElligNtfcDelvryType = new ElligNtfcDelvryType { DeliveryTypeDetails = eligible },
                IsNotifyActive = list.Count > 0 ? "true" : "false",
                NotificationPrefList = list.ToList(),
                NotificationType = type,
                RequiredNotfcElements = new RequiredNotfcElements { NotificationElements = new List<NotificationElement> { new NotificationElement { Label = "Days", Seq = "1", Value = "1" } } },
            };
        }

        private static StreetLightOutageResponse StreetLight(ServiceRequest request)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.FirstName) || ContactRoutes.Digits(request.PhoneNumber).Length < 10)
            {
                throw Api.Fail("SLGT_LBL_RQDALRT");
            }
            var location = request.PoleApproxLocation?.Address is Address a && !string.IsNullOrEmpty(a.StreetName)
                ? $"{a.StreetNumber} {a.StreetName}, {a.City}"
                : $"{request.CrossStreetOne?.AddressStreet?.StreetName} & {request.CrossStreetTwo?.AddressStreet?.StreetName}";
            var ticket = new SeedStreetlight
            {
                TicketId = Api.NextId("SL"),
                Location = location,
                Problem = request.LightProblem,
                Name = request.FirstName,
                Phone = ContactRoutes.Digits(request.PhoneNumber),
                Created = DateTime.Now,
            };
            lock (Api.Data)
            {
                Api.Data.Streetlights.Add(ticket);
            }
            UtilityApiServer.Write($"Streetlight: ticket {ticket.TicketId} at {location} ({request.LightProblem}), call back {ticket.Phone}");
            if (!string.IsNullOrWhiteSpace(request.EmailAddress))
            {
                UtilityApiServer.Write($"EMAIL to {request.EmailAddress.Trim()}: streetlight report {ticket.TicketId} received");
            }
            return new StreetLightOutageResponse { CreateSRResponse = new CreateSRResponse { TicketId = ticket.TicketId } };
        }
    }
}
