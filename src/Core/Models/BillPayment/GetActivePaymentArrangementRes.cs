/*
 * Active arrangement result holding agreed and remaining installment amounts and counts, a
 * ReturnCode, and PasaList entries whose field is spelled AgreedInstalmntAmnt.
 */
namespace Garmenix.Com.Models.BillPayment;

public class GetActivePaymentArrangementRes
{
    public string AgreedInstalmntAmt { get; set; }
    public string AgreedInstalmntNumber { get; set; }
    public List<PasaList> PasaList { get; set; }
    public string RemainingInstalmntAmount { get; set; }
    public string RemainingInstalmntNumber { get; set; }
    public string ReturnCode { get; set; }
}
