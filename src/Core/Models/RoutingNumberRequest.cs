namespace Garmenix.Com.Models;

/// <summary>
/// Carries the RoutingNumber to look up as its only field.
/// </summary>
public class RoutingNumberRequest
{
    public string RoutingNumber { get; set; }
}
