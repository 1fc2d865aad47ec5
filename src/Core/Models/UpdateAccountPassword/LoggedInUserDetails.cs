/*
 * Wrapper whose single property nests a ChangeUserPassword under the changeUserPassword JSON key.
 */
namespace Garmenix.Com.Models.UpdateAccountPassword;

public class LoggedInUserDetails
{
    public ChangeUserPassword changeUserPassword { get; set; }
}
