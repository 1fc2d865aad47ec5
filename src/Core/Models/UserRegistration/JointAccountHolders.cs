/*
 * Holds a list of PersonDetailsList entries, one per person.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class JointAccountHolders
{
    public List<PersonDetailsList> personDetailsList { get; set; }
}
