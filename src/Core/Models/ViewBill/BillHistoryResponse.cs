/*
 * Outer envelope; the payment list sits two levels down, at
 * GetPaymentHistoryResponse.GetPaymentHistoryRes.billPaymentHistoryList.
 */
namespace Garmenix.Com.Models.ViewBill;

public class BillHistoryResponse
{
    public GetPaymentHistoryResponse GetPaymentHistoryResponse { get; set; }
}
