/*
 * Schedule result with a list of PaymentDetail entries and a string ReturnCode.
 */
namespace Garmenix.Com.Models.BillPayment;

public class ManagePaymentScheduleRes
{
    public List<PaymentDetail> PaymentDetails { get; set; }
    public string ReturnCode { get; set; }
}
