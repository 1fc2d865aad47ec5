/*
 * One account id entry within SsnResponse.acountDetailsList.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class SsnAccountDetails
{
    public string AccountId { get; set; }
}
