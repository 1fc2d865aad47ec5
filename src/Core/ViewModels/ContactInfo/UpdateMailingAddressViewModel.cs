/*
 * Three commands, each with its own success and error collection. Reading queries by
 * Session.AccountId, caches the answer and sets IsReadMailingAddrApiLoaded. Validating posts a
 * ValidateAddressRequest and caches the answer before showing it. Updating posts a
 * ManageMailingAddrRequest and only shows the answer. No command checks that another has run
 * first, so an update can be posted without a validation.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.Models.NewServiceAddress;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.ContactInfo;

/// <summary>The account's mailing address: read it (Session.ReadMailingAddrResponseCache), validate a new one (Session.validateAddressResponsesCache), store it.</summary>
public class UpdateMailingAddressViewModel
{
    public ObservableCollection<ManageMailingAddrResponse> ReadUpdatedAddressSuccessResponse { get; } = new();
    public ObservableCollection<string> ReadUpdatedAddressErrorResponse { get; } = new();
    public ObservableCollection<ManageMailingAddrResponse> UpdateAddressSuccessResponse { get; } = new();
    public ObservableCollection<string> UpdateAddressErrorResponse { get; } = new();
    public ObservableCollection<ValidateAddressResponseVo> ValidateAddressSuccessRespose { get; } = new();
    public ObservableCollection<string> ValidateAddressFailureResponse { get; } = new();
    public ICommand ReadMailingAddressCommand { get; }
    public ICommand ValidateAddressCommand { get; }
    public ICommand UpdateMailingAddrCommand { get; }

    public UpdateMailingAddressViewModel()
    {
        ReadMailingAddressCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<ManageMailingAddrResponse>(Results.Query(Routes.MailingAddress, ("accountId", Session.AccountId))),
            address =>
            {
                // The address is cached before the flag is set and the result is shown, so
                // anything reacting to ReadUpdatedAddressSuccessResponse can already read it from
                // the session.
                Results.Cache(Session.ReadMailingAddrResponseCache, address);
                Session.IsReadMailingAddrApiLoaded = true;
                Results.Show(ReadUpdatedAddressSuccessResponse, address);
            },
            ReadUpdatedAddressErrorResponse));
        ValidateAddressCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<ValidateAddressResponseVo>(Routes.ValidateMailingAddress, (ValidateAddressRequest)request),
            validation =>
            {
                // The validation answer goes to the session before it is shown, so a screen opened
                // afterwards can read it from Session.validateAddressResponsesCache instead of
                // from this view model.
                Results.Cache(Session.validateAddressResponsesCache, validation);
                Results.Show(ValidateAddressSuccessRespose, validation);
            },
            ValidateAddressFailureResponse));
        // A successful update leaves Session.ReadMailingAddrResponseCache as it was; running
        // ReadMailingAddressCommand again refreshes it.
        UpdateMailingAddrCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<ManageMailingAddrResponse>(Routes.UpdateMailingAddress, (ManageMailingAddrRequest)request),
            address => Results.Show(UpdateAddressSuccessResponse, address),
            UpdateAddressErrorResponse));
    }
}
