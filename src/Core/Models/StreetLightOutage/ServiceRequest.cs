namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Street light problem report: the reporter's name, email and phone, the problem and its
/// description, pole number and extra details, an approximate pole address, two cross streets, and
/// area access fields, mostly as strings.
/// </summary>
public class ServiceRequest
{
    public string AreaBusinessOrHOAName { get; set; }
    public string AreaGateCode { get; set; }
    public string AreaLocation { get; set; }
    public string AreaPublic { get; set; }
    public CrossStreetOne CrossStreetOne { get; set; }
    public CrossStreetTwo CrossStreetTwo { get; set; }
    public string EmailAddress { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string LightProblem { get; set; }
    public string PhoneNumber { get; set; }
    public string PoleAdditionalInfo { get; set; }
    public PoleApproxLocation PoleApproxLocation { get; set; }
    public string PoleNumber { get; set; }
    public string ProblemDescription { get; set; }
    /// <summary>
    /// A TicketID field on the request itself, separate from the TicketId returned in
    /// CreateSRResponse.
    /// </summary>
    public string TicketID { get; set; }
    public string Unit { get; set; }
}
