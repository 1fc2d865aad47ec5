/*
 * Envelope that nests the routing number results under the ValidateRoutingNumberRes key.
 */
namespace Garmenix.Com.Models;

public class ValidateRoutingNumberResponse
{
    public ValidateRoutingNumberRes ValidateRoutingNumberRes { get; set; }
}
