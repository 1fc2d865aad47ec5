/*
 * One person entry: id, display name, id type description and web user id.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class PersonDetailsList
{
    public string idTypeDescr { get; set; }
    public string personId { get; set; }
    public string personName { get; set; }
    public string webUserID { get; set; }
}
