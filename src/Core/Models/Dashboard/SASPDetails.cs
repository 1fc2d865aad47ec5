/*
 * Per-service entry listed under PremiseDetails: SaId, rate plan code, description and effective
 * date, type and status, service address, meter type and ProdMeterNumber, all as strings.
 */
namespace Garmenix.Com.Models.Dashboard;

public class SASPDetails
{
    public string SaId { get; set; }
    public string SaRatePlancCode { get; set; }
    public string SaRatePlanDescription { get; set; }
    public string SaRatePlanEffDate { get; set; }
    public string SaTypeCode { get; set; }
    public string SaStatus { get; set; }
    public string ServiceAddress { get; set; }
    public string MeterType { get; set; }
    public string ProdMeterNumber { get; set; }
}
