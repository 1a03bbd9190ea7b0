// Stand-in for the Word interop assembly (Microsoft.Office.Interop.Word), which no registry here
// serves: only the members the add-in calls.
namespace Microsoft.Office.Interop.Word
{
    public enum WdLanguageID
    {
        wdEnglishUS = 1033
    }

    public interface Document
    {
        Range Content { get; }
    }

    public interface Range
    {
        WdLanguageID LanguageID { get; set; }
    }
}
