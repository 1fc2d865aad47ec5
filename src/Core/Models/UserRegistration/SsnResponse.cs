/*
 * Identity-check result: return code, message, and the matched account ids under
 * acountDetailsList.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class SsnResponse
{
    public List<SsnAccountDetails> acountDetailsList { get; set; }
    public string returnCode { get; set; }
    public string returnMessage { get; set; }
}
