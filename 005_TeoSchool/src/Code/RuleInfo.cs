using TeoSchool.Code.Entity;

namespace TeoSchool.Code
{
    /// <summary>
    /// A filter of the student lists: the gender and the rules a student must share.
    /// </summary>
    public class RuleInfo
    {
        public RuleInfo()
        {
        }

        public RuleInfo(bool isMale, StudyRules rules)
        {
            IsMale = isMale;
            Rules = rules;
        }

        public bool IsMale { get; set; }

        public StudyRules Rules { get; set; }
    }
}
