/*
 * List of RoutingBank matches from a routing number lookup.
 */
namespace Garmenix.Com.Models;

public class ValidateRoutingNumberRes
{
    public List<RoutingBank> Results { get; set; }
}
