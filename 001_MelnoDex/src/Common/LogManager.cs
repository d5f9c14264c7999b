/*
 * Choices for where logs are written and for an entry's kind; entry kinds take distinct
 * power-of-two values.
 */
namespace MelnoDex.Common
{
    public enum LogType
    {
        None,
        File = 1,                   
        ApplicationEventLog = 2,     
    }

    public enum LogEntryType
    {
        None = 0,
        Error = 1,           
        Warning = 2,            
        Information = 4,    
        SuccessAudit = 8,   
        FailureAudit = 16,   
    }
}
