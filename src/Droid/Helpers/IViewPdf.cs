/*
 * Callback contract raised when a PDF has finished loading.
 */
namespace Garmenix.Com.Droid.Helpers
{
    public interface IViewPdf
    {
        void ViewPdfLoaded();
    }
}
