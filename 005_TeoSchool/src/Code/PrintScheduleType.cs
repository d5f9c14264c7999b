namespace TeoSchool.Code
{
    /// <summary>
    /// What the print preview of a week shows.
    /// </summary>
    public enum PrintScheduleType
    {
        OurChristiansLife,
        NewOurMinistry2018,
        NewOurMinistry2018WithComments,
        MonthGeneralForAll,
    }
}
