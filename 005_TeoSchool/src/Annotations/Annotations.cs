namespace TeoSchool.Annotations
{
    /// <summary>
    /// The value marked is never null.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Parameter | System.AttributeTargets.Property |
                           System.AttributeTargets.Delegate | System.AttributeTargets.Field | System.AttributeTargets.Event)]
    public sealed class NotNullAttribute : System.Attribute { }

    /// <summary>
    /// The method marked raises INotifyPropertyChanged.PropertyChanged for the property named.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : System.Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute() { }
        public NotifyPropertyChangedInvocatorAttribute(string parameterName) { ParameterName = parameterName; }
        public string ParameterName { get; private set; }
    }

    [System.Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        UpdatedContent = ModifyExistingContent | 4
    }

    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3,
    }
}
