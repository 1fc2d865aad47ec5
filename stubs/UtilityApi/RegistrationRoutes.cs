// Stand-in for the utility's servers: registration for online access (account holder check, id digits, profile).
using Garmenix.Com.Models.UserRegistration;
using Garmenix.Com.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Garmenix.UtilityApi
{
    internal static class RegistrationRoutes
    {
        internal static void Map(WebApplication app)
        {
            app.MapPost(Routes.RegistrationAuthenticate, async (HttpContext context) =>
            {
                var request = (await Api.Body<UserAuthenticationRequest>(context))?.authenticateResidentialCustomerRequest;
                var account = Api.FindAccount(request?.AccountId);
                var person = account == null ? null : Api.FindPerson(account.PersonId);
                if (person == null || !string.Equals(person.LastName, request.LastName?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return Api.Json(new UserAuthenticationResponse
                    {
                        returnCode = "REG_ERR_ACCNOTFOUND",
                        returnMessage = "We could not find an account with that number and last name.",
                    });
                }
                var holder = UserOf(person.PersonId);
                return Api.Json(new UserAuthenticationResponse
                {
                    idTypeDescr = person.IdTypeDescr,
                    jointAccountHolders = new JointAccountHolders { personDetailsList = new List<PersonDetailsList>() },
                    oldAccountToNewAccountIDValue = account.AccountId,
                    personId = person.PersonId,
                    personName = $"{person.LastName},{person.FirstName}",
                    webUserId = holder?.WebUserId ?? "",
                    returnCode = "0",
                    returnMessage = "",
                });
            });

            app.MapPost(Routes.RegistrationVerifyAccount, async (HttpContext context) =>
            {
                var request = (await Api.Body<SSNRequest>(context))?.AuthenticateResCustomerForRegistrationRequest;
                var account = Api.FindAccount(request?.AccountId);
                var person = Api.FindPerson(string.IsNullOrEmpty(request?.PersonId) ? account?.PersonId : request.PersonId);
                if (person == null || person.IdLastDigits != request.LastDigitsOfId?.Trim())
                {
                    return Api.Json(new SsnResponse
                    {
                        acountDetailsList = new List<SsnAccountDetails>(),
                        returnCode = "REG_ERR_IDMISMATCH",
                        returnMessage = "The ID digits do not match our records.",
                    });
                }
                lock (Api.Data)
                {
                    return Api.Json(new SsnResponse
                    {
                        acountDetailsList = Api.Data.Accounts.Where(a => a.PersonId == person.PersonId)
                            .Select(a => new SsnAccountDetails { AccountId = a.AccountId }).ToList(),
                        returnCode = "0",
                        returnMessage = "",
                    });
                }
            });

            app.MapPost(Routes.RegistrationValidateUsername, async (HttpContext context) =>
            {
                var name = (await Api.Body<ValidateUsernameRequest>(context))?.Username?.Trim();
                var free = !string.IsNullOrEmpty(name) && Api.FindUser(name) == null;
                return Api.Json(new ValidateUsernameResponseVo
                {
                    validateUsernameResponse = new ValidateUsernameResponse { isSuccess = free, ReturnMessage = free ? "" : "That username is already taken. Please choose another." },
                });
            });

            app.MapPost(Routes.RegistrationValidateEmail, async (HttpContext context) =>
            {
                var email = (await Api.Body<ValidateEmailAddressRequest>(context))?.EmailAddress?.Trim();
                var free = !string.IsNullOrEmpty(email) && Api.FindUserByEmail(email) == null;
                return Api.Json(new ValidateEmailAddressResponse
                {
                    validateEmailAddressResponse = new ValidateEmailAddressResult { isSuccess = free, ReturnMessage = free ? "" : "That email address is already in use." },
                });
            });

            app.MapPost(Routes.RegistrationCompleteProfile, async (HttpContext context) =>
            {
                var request = (await Api.Body<CompleteUserProfileRequest>(context))?.createGarmenixCustomerProfileRequest;
                var password = UtilityApiServer.DecryptPassword(request?.Password);
                var person = Api.FindPerson(request?.PersonId);
                string failure = null;
                if (person == null)
                {
                    failure = "We could not find an account with that number and last name.";
                }
                else if (string.IsNullOrWhiteSpace(request.Username) || Api.FindUser(request.Username) != null)
                {
                    failure = "That username is already taken. Please choose another.";
                }
                else if (string.IsNullOrWhiteSpace(request.EmailAddress) || Api.FindUserByEmail(request.EmailAddress) != null)
                {
                    failure = "That email address is already in use.";
                }
                else if (password == null || password.Length < 8)
                {
                    failure = "Password should have min 8 characters.";
                }
                else if (!Verification.TakeVerified(request.EmailAddress))
                {
                    failure = "The email address has not been verified.";
                }
                if (failure != null)
                {
                    return Api.Json(new CreateGARMENIXCustomerProfileResponse3 { isSuccess = false, returnMessage = failure });
                }
                lock (Api.Data)
                {
                    var ids = Api.Data.Accounts.Where(a => a.PersonId == person.PersonId).ToList();
                    foreach (var account in ids)
                    {
                        account.Registered = true;
                    }
                    Api.Data.Users.Add(new SeedUser
                    {
                        Username = request.Username.Trim(),
                        Password = password,
                        Email = request.EmailAddress.Trim(),
                        FirstName = person.FirstName,
                        LastName = person.LastName,
                        PersonId = person.PersonId,
                        WebUserId = "WU" + person.PersonId,
                        Role = "Full Access",
                        Accounts = ids.Select(a => a.AccountId).ToList(),
                        Phones = person.Phones,
                        MailingAddress = person.MailingAddress,
                    });
                }
                UtilityApiServer.Write($"EMAIL to {request.EmailAddress.Trim()}: welcome to Garmenix, {person.FirstName}. Your username is {request.Username.Trim()}");
                return Api.Json(new CreateGARMENIXCustomerProfileResponse3 { isSuccess = true, returnMessage = "" });
            });
        }

        private static SeedUser UserOf(string personId)
        {
            lock (Api.Data)
            {
                return Api.Data.Users.FirstOrDefault(u => u.PersonId == personId);
            }
        }
    }
}
