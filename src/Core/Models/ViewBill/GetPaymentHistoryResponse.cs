/*
 * Middle envelope that nests GetPaymentHistoryRes under a key of the same name.
 */
namespace Garmenix.Com.Models.ViewBill;

public class GetPaymentHistoryResponse
{
    public GetPaymentHistoryRes GetPaymentHistoryRes { get; set; }
}
