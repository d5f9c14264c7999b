/*
 * Shows a student's lesson results in a list filtered by three toggle buttons: all lessons,
 * lessons done, and lessons not yet done. Init must run first, because every filter query reads
 * the stored student.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TeoSchool.Annotations;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls
{
	/// <summary>
	/// Логика взаимодействия для StudentLessonResults.xaml
	/// </summary>
	public partial class StudentLessonResults
	{
		private Student student;

		public StudentLessonResults()
		{
			InitializeComponent();
		}

		public void Init([NotNull] Student student)
		{
			this.student = student ?? throw new System.ArgumentNullException(nameof(student));

			// The done filter is applied as if its button had been clicked, so the list opens on
			// done lessons.
			btnAllLessons_Click(btnDoneLessons, null);
		}

		private void lwLessons_MouseWheel(object sender, MouseWheelEventArgs e)
		{
		}

		private void btnAllLessons_Click(object sender, RoutedEventArgs e)
		{
			btnAllLessons.IsChecked = object.Equals(sender, btnAllLessons);
			btnDoneLessons.IsChecked = object.Equals(sender, btnDoneLessons);
			btnNotDoneLessons.IsChecked = object.Equals(sender, btnNotDoneLessons);

			// Done lessons come from history entries with LessonNumber above 0, ordered by number.
			// Not-done lessons are LessonOrSkills entries whose Number has no history entry. The
			// LINQ query is deferred and runs when the list enumerates it.
			var selectedList = btnAllLessons.IsChecked == true
				? Code.Lesson.LessonOrSkills.Select(l => l.GetWeekLessonResult(student))
				: btnDoneLessons.IsChecked == true
					? student.LessonHistory.Where(l => l.LessonNumber > 0).OrderBy(l => l.LessonNumber)
						.Select(r => r.Lesson.GetWeekLessonResult(student))
					: Code.Lesson.LessonOrSkills.Where(l =>
								student.LessonHistory.FindIndex(lres => lres.LessonNumber == l.Number) == -1)
							.Select(l => l.GetWeekLessonResult(student));
			
			lwLessons.ItemsSource = selectedList;
		}
	}
}
