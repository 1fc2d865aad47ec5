/*
 * Posts the typed text as an AutoSuggest request and mirrors the returned list into
 * SuggestionsResponse; API errors go to ErrorResponse through Results.Call.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.NewServiceAddress;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels;

/// <summary>Address suggestions for the text typed so far; every answer, even an empty one, changes the collection.</summary>
public class PlaceSuggestionsViewModel
{
    public ObservableCollection<Value> SuggestionsResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand PlaceSuggestionsCommand { get; }

    public PlaceSuggestionsViewModel()
    {
        PlaceSuggestionsCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<List<Value>>(Routes.PlaceSuggestions, (AutoSuggest)request),
            values =>
            {
                // The collection is cleared and refilled item by item, unlike Results.Show, so it
                // holds the whole list. An empty list leaves it empty. A null list never reaches
                // this point, because Results.Call reports it as an error.
                SuggestionsResponse.Clear();
                foreach (var value in values)
                {
                    SuggestionsResponse.Add(value);
                }
            },
            ErrorResponse));
    }
}
