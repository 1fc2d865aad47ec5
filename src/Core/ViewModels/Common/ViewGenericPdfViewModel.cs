using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.Common;

/// <summary>Downloads PDF documents: a bill (by the query of its PDF link) or a public document (by URL).</summary>
public class ViewGenericPdfViewModel
{
    public ObservableCollection<byte[]> BillPdfResponse { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();
    public ObservableCollection<byte[]> GenericPdfResponse { get; } = new();
    public ObservableCollection<string> GenericPdfErrorResponse { get; } = new();
    public ICommand ViewBillPdfCommand { get; }
    public ICommand GetGenericPdfCommand { get; }

    public ViewGenericPdfViewModel()
    {
        ViewBillPdfCommand = new Command(query => Results.Call(
            () => BillPdf((string)query),
            pdf => Results.Show(BillPdfResponse, pdf),
            errorResponse));
        GetGenericPdfCommand = new Command(url => Results.Call(
            () => ApiClient.GetBytesAsync(Results.Query(Routes.GenericPdf, ("url", (string)url))),
            pdf => Results.Show(GenericPdfResponse, pdf),
            GenericPdfErrorResponse));
    }

    /// <summary>The bill's PDF; a 500 answer fails with the text "500", which the bill screen shows as no bill to view.</summary>
    private static async Task<byte[]> BillPdf(string query)
    {
        try
        {
            return await ApiClient.GetBytesAsync(Routes.BillPdf + "?" + query);
        }
        catch (ApiException ex) when (ex.StatusCode == 500)
        {
            throw new ApiException("500", 500, ex);
        }
    }
}
