// Stand-in for the utility's sign-in servers (IDAM): login, tokens, user details, forgotten username and password.
using System.Security.Cryptography;
using Garmenix.Com.Models.Account;
using Garmenix.Com.Models.ForgetUsername;
using Garmenix.Com.Models.ManualLogin;
using Garmenix.Com.Models.ResetPassword;
using Garmenix.Com.Models.UpdateAccountPassword;
using Garmenix.Com.Models.UserRegistration;
using Garmenix.Com.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Garmenix.UtilityApi
{
    /// <summary>Six-digit codes sent by email: made, logged, checked (10 minutes, 5 tries).</summary>
    internal static class Verification
    {
        private class Entry
        {
            public string Code;
            public DateTime Expires;
            public int Failures;
            public bool Verified;
        }

        private static readonly Dictionary<string, Entry> Codes = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

        internal static void Send(string email, string purpose)
        {
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("000000");
            lock (Codes)
            {
                Codes[email.Trim()] = new Entry { Code = code, Expires = DateTime.Now.AddMinutes(10) };
            }
            UtilityApiServer.Write($"EMAIL to {email.Trim()}: your Garmenix verification code for {purpose} is {code}");
        }

        /// <summary>Null when the code is right; else the failure text the app knows.</summary>
        internal static string Check(string email, string code)
        {
            lock (Codes)
            {
                if (email == null || !Codes.TryGetValue(email.Trim(), out var entry))
                {
                    return "Email not found or expired";
                }
                if (entry.Failures >= 5)
                {
                    return "Exceeded number of allowed attempts";
                }
                if (DateTime.Now > entry.Expires)
                {
                    return "Verification code expired";
                }
                if (entry.Code != code?.Trim())
                {
                    entry.Failures++;
                    return entry.Failures >= 5 ? "Exceeded number of allowed attempts" : "Incorrect verification code";
                }
                entry.Verified = true;
                return null;
            }
        }

        /// <summary>True once, when a code for the email was verified; the verification is then used up.</summary>
        internal static bool TakeVerified(string email)
        {
            lock (Codes)
            {
                if (email != null && Codes.TryGetValue(email.Trim(), out var entry) && entry.Verified)
                {
                    Codes.Remove(email.Trim());
                    return true;
                }
                return false;
            }
        }
    }

    internal static class AuthRoutes
    {
        private static readonly Dictionary<string, string> RefreshTokens = new Dictionary<string, string>();

        internal static void Map(WebApplication app)
        {
            app.MapPost(Routes.Login, async (HttpContext context) =>
            {
                var request = await Api.Body<LoginRequest>(context) ?? new LoginRequest();
                var password = UtilityApiServer.DecryptPassword(request.Password);
                var user = Api.FindUser(request.Username);
                if (user == null || password == null || password != user.Password)
                {
                    throw Api.Fail("Invalid username or password", 401);
                }
                UtilityApiServer.Write($"Sign-in: {user.Username} logged in");
                return Api.Json(Tokens(user));
            });

            app.MapPost(Routes.RefreshToken, async (HttpContext context) =>
            {
                var request = await Api.Body<RefreshTokenRequest>(context) ?? new RefreshTokenRequest();
                string username = null;
                lock (RefreshTokens)
                {
                    if (request.RefreshToken != null && RefreshTokens.TryGetValue(request.RefreshToken, out username))
                    {
                        RefreshTokens.Remove(request.RefreshToken);
                    }
                }
                var user = Api.FindUser(username);
                if (user == null)
                {
                    throw Api.Fail("login_expired", 401);
                }
                return Api.Json(Tokens(user));
            });

            app.MapGet(Routes.UserDetails, (HttpContext context) =>
            {
                var user = Api.User(context);
                lock (Api.Data)
                {
                    var accounts = user.Accounts.Select(Api.FindAccount).Where(a => a != null).Select(a => new UserAccount
                    {
                        AccountId = a.AccountId,
                        FriendlyName = a.Premises.First().AddressLine1,
                        Address = a.Premises.First().FullAddress,
                        PersonId = a.PersonId,
                        UserType = a.PersonId == user.PersonId ? "AccountHolder" : "GuestUser",
                        PremiseId = a.Premises.First().PremiseId,
                        SaId = a.Premises.First().Said,
                    }).ToList();
                    return Api.Json(new UserDetailsResponse
                    {
                        UserId = user.WebUserId,
                        UserName = user.Username,
                        FirstName = user.FirstName,
                        EmailAddress = user.Email,
                        PersonId = user.PersonId,
                        Phone = user.Phones.FirstOrDefault(p => p.IsPreferred)?.Number ?? user.Phones.FirstOrDefault()?.Number,
                        Role = user.Role,
                        UserType = accounts.FirstOrDefault()?.UserType,
                        DefaultAccountId = user.Accounts.FirstOrDefault(),
                        Accounts = accounts,
                    });
                }
            });

            app.MapPost(Routes.ForgetUsername, async (HttpContext context) =>
            {
                var request = await Api.Body<ForgetUsernameRequestVo>(context) ?? new ForgetUsernameRequestVo();
                var user = Api.FindUserByEmail(request.EmailID);
                if (user == null)
                {
                    throw Api.Fail("No user has this email address");
                }
                UtilityApiServer.Write($"EMAIL to {user.Email}: your Garmenix username is {user.Username}");
                return Api.Json(new ForgetUsernameResponseVo { IsSuccess = true, ReturnMessage = "Username sent" });
            });

            app.MapPost(Routes.ResetPasswordSendCode, async (HttpContext context) =>
            {
                var request = await Api.Body<SendVerificationCodeRequestResetPassword>(context);
                var email = request?.sendVerificationCodeRequest?.EmailAddress;
                if (Api.FindUserByEmail(email) == null)
                {
                    return Api.Json(new SendVerificationCodeResult { IsSuccess = false, ReturnMessage = "Email not found" });
                }
                Verification.Send(email, "password reset");
                return Api.Json(new SendVerificationCodeResult { IsSuccess = true, ReturnMessage = "Code sent" });
            });

            app.MapPost(Routes.ResetPasswordValidateCode, async (HttpContext context) =>
            {
                var request = await Api.Body<ValidateVerificationCodeRequest>(context);
                var failure = Verification.Check(request?.validateVerificationCode?.EmailAddress, request?.validateVerificationCode?.VerificationCode);
                if (failure != null)
                {
                    throw Api.Fail(failure);
                }
                return Api.Json(new VerifyCodeForResetResponse { isVerified = true, ReturnMessage = "Verified" });
            });

            app.MapPost(Routes.ResetPassword, async (HttpContext context) =>
            {
                var request = await Api.Body<ResetUserPasswordRequest>(context);
                var email = request?.resetUserPassword?.EmailAddress;
                var user = Api.FindUserByEmail(email);
                var password = UtilityApiServer.DecryptPassword(request?.resetUserPassword?.Password);
                if (user == null || password == null || !Verification.TakeVerified(email))
                {
                    return Api.Json(new ResetPasswordResponse { IsSuccess = false });
                }
                lock (Api.Data)
                {
                    user.Password = password;
                }
                UtilityApiServer.Write($"EMAIL to {user.Email}: your Garmenix password was reset");
                return Api.Json(new ResetPasswordResponse { IsSuccess = true });
            });

            app.MapPost(Routes.ChangePassword, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var request = (await Api.Body<LoggedInUserDetails>(context))?.changeUserPassword;
                var current = UtilityApiServer.DecryptPassword(request?.CurrentPassword);
                var next = UtilityApiServer.DecryptPassword(request?.NewPassword);
                if (current == null || current != user.Password)
                {
                    throw Api.Fail("Invalid user name or Password");
                }
                if (next == null || next.Length < 8)
                {
                    return Api.Json(new ResetPasswordResponse { IsSuccess = false });
                }
                lock (Api.Data)
                {
                    user.Password = next;
                }
                UtilityApiServer.Write($"EMAIL to {user.Email}: your Garmenix password was changed");
                return Api.Json(new ResetPasswordResponse { IsSuccess = true });
            });

            app.MapPost(Routes.SendVerificationCode, async (HttpContext context) =>
            {
                var request = (await Api.Body<SendVerificationCodetRequest>(context))?.sendVerificationCodeRequest;
                if (string.IsNullOrWhiteSpace(request?.EmailAddress))
                {
                    throw Api.Fail("Email address is required");
                }
                Verification.Send(request.EmailAddress, string.IsNullOrEmpty(request.OperationType) ? "email verification" : request.OperationType);
                return Api.Json(new SendVerificationCodeResponseVo
                {
                    sendVerificationCodeResponse = new SendVerificationCodeResponse { isSuccess = true, ReturnMessage = "Code sent" },
                });
            });

            app.MapPost(Routes.VerifyCode, async (HttpContext context) =>
            {
                var request = (await Api.Body<VerifyCodeRequest>(context))?.verifyCodeForResetRequest;
                var failure = Verification.Check(request?.EmailAddress, request?.VerificationCode);
                if (failure != null)
                {
                    throw Api.Fail(failure);
                }
                return Api.Json(new VerifyCodeResponse
                {
                    verifyCodeForResetResponse = new VerifyCodeForResetResponse { isVerified = true, ReturnMessage = "Verified" },
                });
            });
        }

        private static LoginResponse Tokens(SeedUser user)
        {
            var refresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            lock (RefreshTokens)
            {
                RefreshTokens[refresh] = user.Username;
            }
            return new LoginResponse { AccessToken = Api.Issue(user), RefreshToken = refresh };
        }
    }
}
