namespace TeoSchool.Annotations
{
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class LocalizationRequiredAttribute : System.Attribute
    {
        public LocalizationRequiredAttribute() : this(true) { }
        public LocalizationRequiredAttribute(bool required) { Required = required; }
        public bool Required { get; private set; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Interface)]
    public sealed class CannotApplyEqualityOperatorAttribute : System.Attribute { }

    [System.AttributeUsage(System.AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : System.Attribute {}

	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
	[BaseTypeRequired(typeof(System.Attribute))]
	public sealed class BaseTypeRequiredAttribute : System.Attribute
	{
		public BaseTypeRequiredAttribute([NotNull] System.Type baseType)
		{
			BaseType = baseType;
		}

		[NotNull]
		public System.Type BaseType { get; private set; }
	}

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class InstantHandleAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class PureAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class SourceTemplateAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class AspMvcMasterAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class AspMvcModelTypeAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Parameter)]
	public sealed class AspMvcPartialViewAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Method)]
	public sealed class AspMvcSuppressViewErrorAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class AspMvcDisplayTemplateAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class AspMvcEditorTemplateAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class AspMvcTemplateAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Parameter)]
	public sealed class AspMvcViewAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class AspMvcViewComponentAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Parameter)]
	public sealed class AspMvcViewComponentViewAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Parameter)]
	public sealed class AspMvcActionSelectorAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Parameter)]
	public sealed class RazorSectionAttribute : System.Attribute
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property)]
	public sealed class CollectionAccessAttribute : System.Attribute
	{
		public CollectionAccessAttribute(CollectionAccessType collectionAccessType)
		{
			this.CollectionAccessType = collectionAccessType;
		}

		public CollectionAccessType CollectionAccessType { get; private set; }
	}

	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class AssertionMethodAttribute : System.Attribute { }

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class AssertionConditionAttribute : System.Attribute {
		public AssertionConditionAttribute(AssertionConditionType conditionType) {
			ConditionType = conditionType;
		}
		public AssertionConditionType ConditionType { get; private set; }
	}

	[System.Obsolete("Use [ContractAnnotation('=> halt')] instead")]
	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class TerminatesProgramAttribute : System.Attribute { }

	[System.AttributeUsage(System.AttributeTargets.Method)]
	public sealed class LinqTunnelAttribute : System.Attribute { }

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class NoEnumerationAttribute : System.Attribute { }

	[System.AttributeUsage(System.AttributeTargets.Parameter)]
	public sealed class RegexPatternAttribute : System.Attribute { }

	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class XamlItemsControlAttribute : System.Attribute { }

	[System.AttributeUsage(System.AttributeTargets.Property)]
	public sealed class XamlItemBindingOfItemsControlAttribute : System.Attribute { }
}
