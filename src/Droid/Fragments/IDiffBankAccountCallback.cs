/*
 * Callback contract that passes bank account details and a save choice.
 */
namespace Garmenix.Com.Droid.Fragments
{
    public interface IDiffBankAccountCallback
    {
        void OnBankAccountSent(string accountNo, string routingNo, bool saveAccount, string bankAccountType);
    }
}
