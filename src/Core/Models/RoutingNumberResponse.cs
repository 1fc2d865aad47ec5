namespace Garmenix.Com.Models;

/// <summary>
/// Holds ValidateRoutingNumberResponse as its single property.
/// </summary>
public class RoutingNumberResponse
{
    public ValidateRoutingNumberResponse ValidateRoutingNumberResponse { get; set; }
}
