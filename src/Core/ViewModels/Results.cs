using System.Collections.ObjectModel;
using Garmenix.Com.Helpers;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels;

/// <summary>How view models hand results to the screens: index [0] always holds the latest answer.</summary>
internal static class Results
{
    /// <summary>Replaces the collection's content with one item (clear, then add).</summary>
    public static void Show<T>(ObservableCollection<T> target, T item)
    {
        if (target.Count > 0)
        {
            target.Clear();
        }
        target.Add(item);
    }

    /// <summary>Empties a collection that still holds an earlier answer.</summary>
    public static void Reset<T>(ObservableCollection<T> target)
    {
        if (target.Count > 0)
        {
            target.Clear();
        }
    }

    /// <summary>Copies a server answer into a session cache (list or observable collection).</summary>
    public static void Cache<T>(ICollection<T> cache, T item)
    {
        if (cache == null)
        {
            return;
        }
        cache.Clear();
        cache.Add(item);
    }

    /// <summary>Runs one API call: success goes to <paramref name="onSuccess"/>, an API failure's message to <paramref name="errors"/>.</summary>
    public static async Task Call<T>(Func<Task<T>> call, Action<T> onSuccess, ObservableCollection<string> errors)
    {
        T result;
        try
        {
            result = await call();
        }
        catch (ApiException ex)
        {
            Show(errors, ex.Message);
            return;
        }
        if (result == null)
        {
            Show(errors, "Empty response from server");
            return;
        }
        Reset(errors);
        onSuccess(result);
    }

    /// <summary>A route with a query string made of the given name/value pairs (values escaped).</summary>
    public static string Query(string route, params (string Name, string Value)[] pairs)
    {
        var query = string.Join("&", pairs.Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value ?? "")));
        return query.Length == 0 ? route : route + "?" + query;
    }
}
