/*
 * A usage alert given as a Code with its Message text.
 */
namespace Garmenix.Com.Models.Dashboard;

public class CcbUsageAlert
{
    public string Code { get; set; }
    public string Message { get; set; }
}
