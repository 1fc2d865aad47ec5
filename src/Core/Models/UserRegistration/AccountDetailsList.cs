/*
 * Single account identifier entry used in CreateGarmenixCustomerProfileRequest.AccountDetailsList.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class AccountDetailsList
{
    public string AccountID { get; set; }
}
