namespace Garmenix.Com.Models
{
    /// <summary>One CMS label: its key and its short and long texts.</summary>
    public class LabelData
    {
        public string Key { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
    }
}
