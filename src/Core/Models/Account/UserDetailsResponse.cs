/*
 * A user's profile and the user's accounts as a list of UserAccount; the other members,
 * DefaultAccountId and Phone included, are plain strings.
 */
namespace Garmenix.Com.Models.Account;

public class UserDetailsResponse
{
    public string UserId { get; set; }
    public string UserName { get; set; }
    public string FirstName { get; set; }
    public string EmailAddress { get; set; }
    public string PersonId { get; set; }
    public string Phone { get; set; }
    public string Role { get; set; }
    public string UserType { get; set; }
    public string DefaultAccountId { get; set; }
    public List<UserAccount> Accounts { get; set; }
}
