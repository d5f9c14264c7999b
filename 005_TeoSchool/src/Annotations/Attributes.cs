/*
 * Declares sealed attribute classes that mark methods, properties or parameters. They carry no
 * logic, and AspTypePropertyAttribute is the only one that stores a value. The AttributeUsage on
 * each class decides which kinds of member the compiler accepts it on, so placing one elsewhere
 * fails to compile.
 */
namespace TeoSchool.Annotations
{
    /// <summary>
    /// Allowed on both methods and properties, like AspDataFieldsAttribute below; each of the other
    /// attributes here accepts only one target kind.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Property)]
    public sealed class AspDataFieldAttribute : System.Attribute
    {
        public AspDataFieldAttribute()
        {
        }
    }
    [System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Property)]
    public sealed class AspDataFieldsAttribute : System.Attribute
    {
        public AspDataFieldsAttribute()
        {
        }
    }
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class AspMethodPropertyAttribute : System.Attribute
    {
        public AspMethodPropertyAttribute()
        {
        }
    }
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class AspTypePropertyAttribute : System.Attribute
    {
        /// <summary>
        /// Set only through the constructor, so the value is fixed once the attribute is applied.
        /// </summary>
        public bool CreateConstructorReferences { get; private set; }
        public AspTypePropertyAttribute(bool createConstructorReferences) => this.CreateConstructorReferences = createConstructorReferences;
    }
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RazorHelperCommonAttribute : System.Attribute
    {
        public RazorHelperCommonAttribute()
        {
        }
    }
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : System.Attribute
    {
        public RazorLayoutAttribute()
        {
        }
    }
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RazorWriteLiteralMethodAttribute : System.Attribute
    {
        public RazorWriteLiteralMethodAttribute()
        {
        }
    }
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RazorWriteMethodAttribute : System.Attribute
    {
        public RazorWriteMethodAttribute()
        {
        }
    }
    /// <summary>
    /// The only attribute here that applies to parameters rather than to members.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Parameter)]
    public sealed class RazorWriteMethodParameterAttribute : System.Attribute
    {
        public RazorWriteMethodParameterAttribute()
        {
        }
    }
}
