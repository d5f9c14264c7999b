namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// How often a student takes part. The values are the indexes of the frequency combo box.
    /// </summary>
    public enum StudyFrequency
    {
        Normal = 0,
        Often = 1,
        Rarely = 2,
    }
}
