namespace Privevex.Noah.Print
{
    /// <summary>
    /// The print preview. Its page set-ups are kept under these keys: one for the first page, one
    /// for the pages after it, and one for all pages alike.
    /// </summary>
    public class ShowPreviewDialog
    {
        public const string firstPageConfigKey = "FirstPage";
        public const string additionalPagesConfigKey = "AdditionalPages";
        public const string allPagesConfigKey = "AllPages";
    }
}
