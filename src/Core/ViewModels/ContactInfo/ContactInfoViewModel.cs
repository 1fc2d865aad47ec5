/*
 * Three phone-number commands that share one response type. Reading (by Session.AccountId and
 * Session.PersonId) and adding/updating both pass the answer through Keep before showing it, and
 * only the read sets IsPreferedPhnNumApiLoaded. Deleting shows the answer without caching it.
 * Add/update and delete post a ManagePhnNumRequest to the same route, so they differ only in the
 * request the caller passes.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.ContactInfo;

/// <summary>The person's phone numbers: read them (kept in Session.ManagePhnNumResponseCache), add/update or delete.</summary>
public class ContactInfoViewModel
{
    public ObservableCollection<ManagePhnNumResponse> SuccessResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ObservableCollection<ManagePhnNumResponse> AddUpdateSuccessResponse { get; } = new();
    public ObservableCollection<string> AddUpdateErrorResponse { get; } = new();
    public ObservableCollection<ManagePhnNumResponse> DeleteSuccessResponse { get; } = new();
    public ObservableCollection<string> DeleteErrorResponse { get; } = new();
    public ICommand GetPreferredPhoneNumberCommand { get; }
    public ICommand AddUpdatePhoneNumberCmd { get; }
    public ICommand DeletePhoneNumberCmd { get; }

    public ContactInfoViewModel()
    {
        GetPreferredPhoneNumberCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<ManagePhnNumResponse>(Results.Query(Routes.PhoneNumbers, ("accountId", Session.AccountId), ("personId", Session.PersonId))),
            phones =>
            {
                // Numbering happens before caching and showing, so every cached or shown phone
                // already carries its TempId.
                Keep(phones);
                Session.IsPreferedPhnNumApiLoaded = true;
                Results.Show(SuccessResponse, phones);
            },
            ErrorResponse));
        AddUpdatePhoneNumberCmd = new Command(request => Results.Call(
            () => ApiClient.PostAsync<ManagePhnNumResponse>(Routes.ManagePhoneNumbers, (ManagePhnNumRequest)request),
            phones =>
            {
                // An add/update answer replaces the cached one and is renumbered from 1, so row
                // keys from an earlier answer may now point at different phones.
                Keep(phones);
                Results.Show(AddUpdateSuccessResponse, phones);
            },
            AddUpdateErrorResponse));
        // The screen removes the deleted row from the cached list itself.
        DeletePhoneNumberCmd = new Command(request => Results.Call(
            () => ApiClient.PostAsync<ManagePhnNumResponse>(Routes.ManagePhoneNumbers, (ManagePhnNumRequest)request),
            phones => Results.Show(DeleteSuccessResponse, phones),
            DeleteErrorResponse));
    }

    /// <summary>Numbers the phones (TempId 1..n, the screens' row keys) and caches the answer.</summary>
    private static void Keep(ManagePhnNumResponse phones)
    {
        // If any level of the nested answer is missing, list is null; numbering is then skipped,
        // but the answer is still cached.
        var list = phones.ManagePhoneNumberResponse?.ManagePhoneNumberRes?.PhoneList;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Keys are 1-based positions, so three phones get TempId 1, 2 and 3, and any
                // TempId the server sent is overwritten.
                list[i].TempId = i + 1;
            }
        }
        Results.Cache(Session.ManagePhnNumResponseCache, phones);
    }
}
