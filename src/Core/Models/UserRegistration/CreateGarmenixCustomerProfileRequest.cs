/*
 * Profile-creation payload: the login credentials, email, person and revising user, plus the
 * account set. Accounts are given both as two id lists and as single current and default ids.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class CreateGarmenixCustomerProfileRequest
{
    public List<AccountDetailsList> AccountDetailsList { get; set; }
    public string AccountId { get; set; }
    public List<AccountList> AccountList { get; set; }
    public string DefaultAccountId { get; set; }
    public string EmailAddress { get; set; }
    public string Password { get; set; }
    public string PersonId { get; set; }
    public string RevisedBy { get; set; }
    public string Username { get; set; }
}
