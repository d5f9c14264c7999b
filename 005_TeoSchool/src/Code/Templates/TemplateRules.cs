namespace TeoSchool.Code.Templates
{
    /// <summary>
    /// Who may take a lesson. The value is the position of its radio button.
    /// </summary>
    public enum TemplateRules
    {
        OnlyBrothers = 0,
        OnlySisters = 1,
        BrothersAndSisters = 2,
    }
}
