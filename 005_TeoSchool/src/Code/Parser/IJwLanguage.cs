using System.Globalization;

namespace TeoSchool.Code.Parser
{
    /// <summary>
    /// Language of the meeting workbooks: its jw.org code, the culture that reads its dates and
    /// the addresses its month's workbook is asked for.
    /// </summary>
    public interface IJwLanguage
    {
        string Code { get; }

        CultureInfo GetCultureInfo();

        string[] GetMeetDownloadUrls(System.DateTime weekFrom, System.DateTime alternativeWeekFrom);
    }
}
