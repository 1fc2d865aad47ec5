/*
 * Fetches the label list from the labels route, passes it to DataDictionary.Load and then shows it
 * in DataDictionaryResponses, with errorResponse as the error collection. The parameter is ignored
 * and no session value is used.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels;

/// <summary>Loads the CMS label dictionary and hands it to <see cref="DataDictionary"/>.</summary>
public class DataDictionaryViewModel
{
    public ObservableCollection<List<LabelData>> DataDictionaryResponses { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();
    public ICommand DataDictionaryCommand { get; }

    public DataDictionaryViewModel()
    {
        DataDictionaryCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<List<LabelData>>(Routes.Labels),
            labels =>
            {
                // Labels are loaded into DataDictionary before they are shown, so screens reacting
                // to the shown list can already look labels up.
                DataDictionary.Load(labels);
                Results.Show(DataDictionaryResponses, labels);
            },
            errorResponse));
    }
}
