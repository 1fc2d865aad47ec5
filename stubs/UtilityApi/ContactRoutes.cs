// Stand-in for the utility's servers: contact information (phones, email, mailing address) and address lookups.
using System.Text.RegularExpressions;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.Models.NewServiceAddress;
using Garmenix.Com.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Garmenix.UtilityApi
{
    internal static class ContactRoutes
    {
        private const int MaxPhones = 5;

        internal static void Map(WebApplication app)
        {
            app.MapGet(Routes.PhoneNumbers, (HttpContext context) =>
            {
                var user = Api.User(context);
                lock (Api.Data)
                {
                    return Api.Json(Phones(user, ""));
                }
            });

            app.MapPost(Routes.ManagePhoneNumbers, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var request = (await Api.Body<ManagePhnNumRequest>(context))?.ManagePhoneNumberRequest?.ManagePhoneNumberReq?.ManagePhoneNumber
                    ?? throw Api.Fail("ManagePhoneNumber is required");
                lock (Api.Data)
                {
                    foreach (var info in request.PhoneInfoList ?? new List<PhoneInfo>())
                    {
                        var action = info.Action?.Trim().ToUpperInvariant();
                        var old = user.Phones.FirstOrDefault(p => p.Number == Digits(info.OldPhoneNumber));
                        if (action == "DELETE")
                        {
                            if (old == null)
                            {
                                throw Api.Fail("Phone number not found");
                            }
                            user.Phones.Remove(old);
                            if (old.IsPreferred && user.Phones.Count > 0)
                            {
                                user.Phones[0].IsPreferred = true;
                            }
                            continue;
                        }
                        var number = Digits(info.NewPhoneNumber);
                        if (number.Length != 10)
                        {
                            throw Api.Fail("CTINF_PHN_ERR_INVPHN");
                        }
                        if (action == "ADD")
                        {
                            if (user.Phones.Count >= MaxPhones)
                            {
                                throw Api.Fail("CTINF_PHN_ERR_MAXPHN");
                            }
                            old = new SeedPhone();
                            user.Phones.Add(old);
                        }
                        else if (old == null)
                        {
                            throw Api.Fail("Phone number not found");
                        }
                        old.Number = number;
                        old.Type = string.IsNullOrEmpty(info.NewPhoneType) ? old.Type ?? "CELL" : info.NewPhoneType;
                        old.Extension = info.NewExtn ?? "";
                        if (string.Equals(info.PrimaryFlag, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(info.PrimaryFlag, "Y", StringComparison.OrdinalIgnoreCase) || user.Phones.Count == 1)
                        {
                            foreach (var phone in user.Phones)
                            {
                                phone.IsPreferred = phone == old;
                            }
                        }
                    }
                    UtilityApiServer.Write($"Contact: phone numbers of {user.Username} are now {string.Join(", ", user.Phones.Select(p => p.Number + (p.IsPreferred ? " (preferred)" : "")))}");
                    return Api.Json(Phones(user, ""));
                }
            });

            app.MapPost(Routes.UpdateEmail, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var request = (await Api.Body<UpdateEmailRequest>(context))?.UpdateEmailAddressRequest;
                var email = request?.NewEmailAddress?.Trim();
                string failure = null;
                if (string.IsNullOrEmpty(email) || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                {
                    failure = "CTINF_EML_INVALIDEMAIL";
                }
                else if (Api.FindUserByEmail(email) is SeedUser other && other != user)
                {
                    failure = "CTINF_EML_INUSEMAIL";
                }
                else if (!Verification.TakeVerified(email))
                {
                    failure = "CTINF_CODE_INCCODE";
                }
                if (failure != null)
                {
                    return Api.Json(new UpdateEmailResponse { UpdateEmailAddressResponse = new UpdateEmailAddressResponse { IsSuccess = "false", ReturnMessage = Api.Data.Labels.GetValueOrDefault(failure, failure) } });
                }
                string previous;
                lock (Api.Data)
                {
                    previous = user.Email;
                    user.Email = email;
                }
                UtilityApiServer.Write($"EMAIL to {previous}: the email address of {user.Username} was changed to {email}");
                return Api.Json(new UpdateEmailResponse { UpdateEmailAddressResponse = new UpdateEmailAddressResponse { IsSuccess = "true", ReturnMessage = "" } });
            });

            app.MapGet(Routes.MailingAddress, (HttpContext context) =>
            {
                var user = Api.User(context);
                lock (Api.Data)
                {
                    return Api.Json(Mailing(user.MailingAddress ?? new SeedAddress(), ""));
                }
            });

            app.MapPost(Routes.UpdateMailingAddress, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var update = (await Api.Body<ManageMailingAddrRequest>(context))?.manageMailingAddressRequest?.manageMailingAddressReq?.updateMailigAddress
                    ?? throw Api.Fail("updateMailigAddress is required");
                if (string.IsNullOrWhiteSpace(update.AddressLine1) || string.IsNullOrWhiteSpace(update.City) || string.IsNullOrWhiteSpace(update.Postal))
                {
                    throw Api.Fail("Street address, city and ZIP code are required");
                }
                lock (Api.Data)
                {
                    user.MailingAddress = new SeedAddress
                    {
                        AddressLine1 = update.AddressLine1.Trim(),
                        AddressLine2 = update.AddressLine2?.Trim() ?? "",
                        City = update.City.Trim(),
                        State = update.State?.Trim() ?? "",
                        Zip = update.Postal.Trim(),
                        Country = string.IsNullOrEmpty(update.Country) ? "USA" : update.Country.Trim(),
                    };
                    UtilityApiServer.Write($"Contact: mailing address of {user.Username} is now {user.MailingAddress.AddressLine1}, {user.MailingAddress.City} {user.MailingAddress.State} {user.MailingAddress.Zip}");
                    return Api.Json(Mailing(user.MailingAddress, "Success"));
                }
            });

            app.MapPost(Routes.ValidateMailingAddress, async (HttpContext context) =>
            {
                Api.User(context);
                var request = await Api.Body<ValidateAddressRequest>(context) ?? new ValidateAddressRequest();
                var parts = Parse(request.addressLine1);
                var valid = parts.Number.Length > 0 && parts.Name.Length > 0 && !string.IsNullOrWhiteSpace(request.city)
                    && Regex.IsMatch(request.zipcode?.Trim() ?? "", @"^\d{5}(-\d{4})?$");
                return Api.Json(new ValidateAddressResponseVo
                {
                    validateAddressResponse = new ValidateAddressResult
                    {
                        returnCode = valid ? "SingleResponseExactMatch" : "AddressNotFound",
                        addressDetails = valid
                            ? new ValidatedAddressDetails
                            {
                                addrLine1 = request.addressLine1.Trim().ToUpperInvariant(),
                                cityName = request.city.Trim().ToUpperInvariant(),
                                countryCode = string.IsNullOrEmpty(request.countrycode) ? "USA" : request.countrycode.ToUpperInvariant(),
                                stateCode = request.statecode?.Trim().ToUpperInvariant(),
                                streetName = parts.Name.ToUpperInvariant(),
                                streetNumber = parts.Number,
                                streetPrefixCode = parts.Prefix.ToUpperInvariant(),
                                streetSuffixCode = parts.Suffix.ToUpperInvariant(),
                                unitDesignator = parts.UnitDesignator.ToUpperInvariant(),
                                unitNumber = parts.Unit,
                                zIPCode = request.zipcode.Trim(),
                            }
                            : null,
                    },
                });
            });

            app.MapPost(Routes.PlaceSuggestions, async (HttpContext context) =>
            {
                var q = (await Api.Body<AutoSuggest>(context))?.Q?.Trim() ?? "";
                lock (Api.Data)
                {
                    var values = new List<Value>();
                    if (q.Length > 0)
                    {
                        foreach (var premise in Api.Data.Accounts.SelectMany(a => a.Premises))
                        {
                            if (premise.FullAddress.Contains(q, StringComparison.OrdinalIgnoreCase) && values.All(v => v.Text != premise.FullAddress))
                            {
                                values.Add(new Value
                                {
                                    AddressCountry = "USA",
                                    AddressLocality = premise.City,
                                    AddressRegion = Api.Data.StateNames[premise.State],
                                    AddressSubregion = "Maricopa",
                                    PostalCode = premise.Zip,
                                    StreetAddress = premise.AddressLine1,
                                    Text = premise.FullAddress,
                                });
                            }
                        }
                    }
                    return Api.Json(values);
                }
            });
        }

        internal static string Digits(string text) => new string((text ?? "").Where(char.IsDigit).ToArray());

        /// <summary>The parts of a street line: "1234 W Camelback Rd Apt 4" → 1234, W, Camelback, Rd, Apt, 4.</summary>
        internal static (string Number, string Prefix, string Name, string Suffix, string UnitDesignator, string Unit) Parse(string line)
        {
            var words = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            string unitDesignator = "", unit = "";
            var unitAt = words.FindIndex(w => new[] { "APT", "UNIT", "STE", "SUITE", "#" }.Contains(w.ToUpperInvariant()));
            if (unitAt >= 0)
            {
                unitDesignator = words[unitAt];
                unit = string.Join(" ", words.Skip(unitAt + 1));
                words = words.Take(unitAt).ToList();
            }
            var number = words.Count > 0 && words[0].All(char.IsDigit) ? words[0] : "";
            if (number.Length > 0)
            {
                words.RemoveAt(0);
            }
            var prefix = words.Count > 1 && new[] { "N", "S", "E", "W" }.Contains(words[0].ToUpperInvariant()) ? words[0] : "";
            if (prefix.Length > 0)
            {
                words.RemoveAt(0);
            }
            var suffix = words.Count > 1 && new[] { "ST", "RD", "AVE", "DR", "LN", "BLVD", "WAY", "CT", "PL", "PKWY" }.Contains(words[^1].ToUpperInvariant().TrimEnd('.')) ? words[^1] : "";
            if (suffix.Length > 0)
            {
                words.RemoveAt(words.Count - 1);
            }
            return (number, prefix, string.Join(" ", words), suffix, unitDesignator, unit);
        }

        private static ManagePhnNumResponse Phones(SeedUser user, string category)
        {
            var id = 0;
            return new ManagePhnNumResponse
            {
                ManagePhoneNumberResponse = new ManagePhoneNumberResponse
                {
                    ManagePhoneNumberRes = new ManagePhoneNumberRes
                    {
                        PhoneList = user.Phones.Select(p => new PhoneItem
                        {
                            Extention = p.Extension ?? "",
                            PhoneNumber = p.Number,
                            PhoneType = p.Type,
                            PrimaryFlag = p.IsPreferred ? "true" : "false",
                            TempId = ++id,
                        }).ToList(),
                        ReturnCategory = category,
                        ReturnCode = "0",
                    },
                },
            };
        }

        private static ManageMailingAddrResponse Mailing(SeedAddress address, string message) => new ManageMailingAddrResponse
        {
            manageMailingAddressResponse = new ManageMailingAddressResponse
            {
                manageMailingAddressRes = new ManageMailingAddressRes
                {
                    addressLine1 = address.AddressLine1,
                    addressLine2 = address.AddressLine2,
                    city = address.City,
                    country = address.Country,
                    postal = address.Zip,
                    state = address.State,
                    returnMessage = message,
                },
            },
        };
    }
}
