/*
 * A WPF control with three toggle buttons that picks one lesson rule (only brothers, only sisters,
 * or both) and raises LessonChanged after each click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TeoSchool.Code.Templates;

namespace TeoSchool.UIControls
{
	/// <summary>
	/// Логика взаимодействия для LessonRulesControl.xaml
	/// </summary>
	public partial class LessonRulesControl
	{
		public LessonRulesControl()
		{
			InitializeComponent();
		}

		#region Events
		public event EventHandler<RoutedEventArgs> LessonChanged;
		#endregion

		#region Lesson Rules
		public TemplateRules Rules
		{
			// Both checked wins; otherwise OnlyMale's state decides: true gives OnlyBrothers,
			// false gives OnlySisters, and an unset (null) state gives BrothersAndSisters.
			get => ButtonBoth.IsChecked == true
				? TemplateRules.BrothersAndSisters
				: GetBrothersOrSisterRules(ButtonOnlyMale.IsChecked);
			set
			{
				// Exactly one button ends up checked, so the three behave as a mutually exclusive
				// group.
				ButtonOnlyMale.IsChecked = value == TemplateRules.OnlyBrothers;
				ButtonOnlyFeMale.IsChecked = value == TemplateRules.OnlySisters;
				ButtonBoth.IsChecked = value == TemplateRules.BrothersAndSisters;
			}
		}

		private void LessonRule_OnClick(object sender, RoutedEventArgs e)
		{
		    // The rule comes from which button was clicked, not from its IsChecked, so clicking an
		    // already checked button re-checks it instead of clearing it.
		    Rules = GetBrothersOrSisterRules(sender);
		    LessonChanged?.Invoke(sender, e);
		}

		private TemplateRules GetBrothersOrSisterRules(bool? onlyBrothers) =>
		    onlyBrothers != null ? (bool) onlyBrothers ? TemplateRules.OnlyBrothers : TemplateRules.OnlySisters : TemplateRules.BrothersAndSisters;

		private TemplateRules GetBrothersOrSisterRules(object buttonPressed)
		{
			if (ButtonOnlyMale.Equals(buttonPressed)) return TemplateRules.OnlyBrothers;
			if (ButtonOnlyFeMale.Equals(buttonPressed)) return TemplateRules.OnlySisters;
			return TemplateRules.BrothersAndSisters;
		}
		#endregion
	}
}
