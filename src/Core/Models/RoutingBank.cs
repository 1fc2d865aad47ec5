namespace Garmenix.Com.Models;

/// <summary>
/// Pairs a RoutingNumber with its BankName.
/// </summary>
public class RoutingBank
{
    public string RoutingNumber { get; set; }
    public string BankName { get; set; }
}
