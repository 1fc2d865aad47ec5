/*
 * Holds one property each for the add, cancel and update schedule actions; any left unset stays
 * null.
 */
namespace Garmenix.Com.Models.BillPayment;

public class ManagePaymentScheduleReq
{
    public AddPaymentSchedule AddPaymentSchedule { get; set; }
    public CancelPaymentSchedule CancelPaymentSchedule { get; set; }
    public UpdatePaymentSchedule UpdatePaymentSchedule { get; set; }
}
