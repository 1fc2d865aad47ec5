/*
 * An account of the user; Utils finds the selected one by its AccountId and reads its PersonId and
 * UserType.
 */
namespace Garmenix.Com.Models.Account;

public class UserAccount
{
    public string AccountId { get; set; }
    public string FriendlyName { get; set; }
    public string Address { get; set; }
    public string PersonId { get; set; }
    public string UserType { get; set; }
    public string PremiseId { get; set; }
    public string SaId { get; set; }
}
