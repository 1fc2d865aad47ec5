/*
 * A label and value pair, both kept as plain text.
 */
namespace Garmenix.Com.Models.AddressEntry;

public class Prefix
{
    public string label { get; set; }
    public string value { get; set; }
}
