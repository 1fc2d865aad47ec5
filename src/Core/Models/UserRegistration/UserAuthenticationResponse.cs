/*
 * Account-holder lookup result: return code and message, the person found, and the other people on
 * the account via jointAccountHolders. It also carries oldAccountToNewAccountIDValue and webUserId
 * as plain strings.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class UserAuthenticationResponse
{
    public string idTypeDescr { get; set; }
    public JointAccountHolders jointAccountHolders { get; set; }
    public string oldAccountToNewAccountIDValue { get; set; }
    public string personId { get; set; }
    public string personName { get; set; }
    public string returnCode { get; set; }
    public string returnMessage { get; set; }
    public string webUserId { get; set; }
}
