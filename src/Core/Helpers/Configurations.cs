namespace Garmenix.Com.Helpers
{
    /// <summary>Holder imported with <c>using static</c> by the usage screens; it declares nothing they use.</summary>
    public static class Configurations
    {
    }
}
