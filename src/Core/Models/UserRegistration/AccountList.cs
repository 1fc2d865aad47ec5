/*
 * Account identifier entry whose serialized key AccountId differs in casing from
 * AccountDetailsList's AccountID.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class AccountList
{
    public string AccountId { get; set; }
}
