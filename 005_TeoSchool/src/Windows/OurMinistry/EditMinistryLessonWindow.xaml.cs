/*
 * Edits one lesson assignment of a meeting in one room: which student gives it, an optional
 * partner, and notes on the student's history for that week. The constructor stores the meeting,
 * room and lesson, and fills the student combo with non-deleted students sorted by name. It then
 * reads the assigned student and partner from the room and calls Init to set up the radio buttons,
 * row heights and lists. The SelectedStudent and SelectedPartner setters push each choice to the
 * combo, the list and the partner view. OK and Print save through SaveLesson, which clears the old
 * speech before writing the new one. oldPartnerCache keeps a partner across hiding and showing the
 * partner column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelnoDex.Common;
using TeoSchool.Annotations;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Templates;
using TeoSchool.UIControls.Students;
using RuleInfo = TeoSchool.Code.RuleInfo;

namespace TeoSchool.Windows.OurMinistry;

/// <summary>
///     Логика взаимодействия для EditMinistryLessonWindow.xaml
/// </summary>
public partial class EditMinistryLessonWindow : UserPosWindow
{
	/// <summary>
	/// Height of the partner row when it is shown; the rules row uses 23 instead.
	/// </summary>
	private const int DefaultRowHeight = 30;
	private readonly RoomNumber currentRoom;
	private readonly LessonNumber lessonNumber;
	/// <summary>
	/// Last non-null partner, restored when the partner column is shown again.
	/// </summary>
	private Student oldPartnerCache;

	/// <summary>
	/// Opens on the current meeting, first room and first Bible reading.
	/// </summary>
	public EditMinistryLessonWindow()
		: this(MeetInfo.CurrentMeet, RoomNumber.FirstRoom, LessonNumber.FirstBibleReading)
	{
	}

	public EditMinistryLessonWindow([NotNull] MeetInfo currentMeet, RoomNumber currentRoom,
		LessonNumber lessonNumber)
	{
		// A null meeting throws before any control is created.
		CurrentMeet = currentMeet ?? throw new ArgumentNullException(nameof(currentMeet));
		this.currentRoom = currentRoom;
		this.lessonNumber = lessonNumber;

		InitializeComponent();

		partnerListView.CheckWeek = currentMeet.WeekFrom;
		partnerListView.CurrentRoomNumber = (int)currentRoom;

		cmbStudents.ItemsSource = MainSettings.AllCurrentStudents
			.Where(s => !s.Deleted)
			.OrderBy(s => s.FullName);

		// Must follow InitializeComponent because the setter writes to controls and runs
		// InitPartners.
		SelectedStudent = CurrentRoomInfo.GetStudent(lessonNumber);
		// The chained assignment leaves the cache equal to the loaded partner, even when that
		// partner is null.
		SelectedPartner = oldPartnerCache = CurrentRoomInfo.GetPartner(lessonNumber);

		Init();
	}

	/// <summary>
	/// True for the first Bible reading and for Speak lessons; these hide the partner and rules
	/// rows and offer only brothers.
	/// </summary>
	public bool IsOnlyForMale => lessonNumber == LessonNumber.FirstBibleReading
	                             || CurrentLessonType == LessonType.Speak;

	public Student SelectedStudent
	{
		get => (Student)cmbStudents.SelectedItem;
		private set
		{
			cmbStudents.SelectedItem = value;
			studentsList.SelectedItem = value;
			partnerListView.CurrentStudent = value;
			InitPartners();
		}
	}

	public Student SelectedPartner
	{
		get => (Student)btnPartnerName.DataContext;
		set
		{
			// Clearing the partner does not wipe the cache. Example: with partner A, setting null
			// keeps A cached, so re-showing the column restores A.
			oldPartnerCache = SelectedPartner ?? oldPartnerCache;
			// One value goes to both the partner list selection and the button's DataContext,
			// which the getter reads back.
			btnPartnerName.DataContext = partnerListView.SelectedStudent = value;
		}
	}

	/// <summary>
	/// Recomputed on each access from the room and lesson.
	/// </summary>
	private StudyRules StudyRules => StudentLessonInfo.GetStudyRules(currentRoom, lessonNumber);

	private MeetInfo CurrentMeet { get; }

	private RoomInfo CurrentRoomInfo => CurrentMeet.GetRoom(currentRoom);

	private LessonType? CurrentLessonType => CurrentMeet.GetLessonType(lessonNumber);

	private void Init()
	{
		lblCurrentMeetDate.Text = CurrentMeet.DisplayWeekFrom + $" ({currentRoom.ToDisplayName()})";

		rbRoom1.IsChecked = currentRoom == RoomNumber.FirstRoom;
		rbRoom2.IsChecked = currentRoom == RoomNumber.SecondRoom;
		rbRoom3.IsChecked = currentRoom == RoomNumber.ThirdRoom;

		// With fewer than two allowed rooms the room choice is hidden entirely; with fewer than
		// three, only the third room is hidden.
		if (MainSettings.Current.MaxAllowedRooms < 3)
			rbRoom3.Visibility = Visibility.Collapsed;

		if (MainSettings.Current.MaxAllowedRooms < 2)
			lblRoomSelect.Visibility = rbRoom1.Visibility = rbRoom2.Visibility = Visibility.Collapsed;

		rbLesson1.IsChecked = lessonNumber == LessonNumber.FirstBibleReading;
		rbLesson2.IsChecked = CurrentLessonType is LessonType.FirstSpeak;
		rbLesson3.IsChecked = CurrentLessonType is LessonType.SecondSpeak;
		rbLesson4.IsChecked = CurrentLessonType is LessonType.ThirdSpeak;
		rbLesson5.IsChecked = CurrentLessonType is LessonType.FourthSpeak;
		rbLesson6.IsChecked = CurrentLessonType is LessonType.BibleStudy;
		rbLesson7.IsChecked = CurrentLessonType is LessonType.Speak;
		rbLesson8.IsChecked = CurrentLessonType is LessonType.Other;

		// When lesson info exists, its name and material are shown and the first five rows of
		// gridLessonType collapse to zero height.
		StudentLessonInfo lessonInfo = CurrentMeet.GetLessonInfo(lessonNumber, currentRoom);

		if (lessonInfo != null)
		{
			lblLessonInfo.Text = lessonInfo.SpeechDisplayName + "." + lessonInfo.CurrentMaterial;

			for (int i = 0; i < 5; i++)
				gridLessonType.RowDefinitions[i].Height = new GridLength(0);
		}

		LoadStudentInfo();
		// The rules last chosen for this lesson come back from the current template.
		lessonRules.Rules = MainSettings.CurrentTemplate.GetLessonRules(lessonNumber);
		// Runs before InitPartners because it sets cbShowPartner, which InitPartners reads.
		LessonCheckChanged();
		InitPartners();
	}

	private void LessonCheckChanged()
	{
		rowPartner.Height = new GridLength(IsOnlyForMale ? 0 : DefaultRowHeight);
		rowLessonRules.Height = new GridLength(IsOnlyForMale ? 0 : 23);

		// Male-only lessons ignore the chosen rules and list only brothers.
		studentsList.InitItemsSource(IsOnlyForMale
				? TemplateRules.OnlyBrothers
				: lessonRules.Rules, StudyRules,
			CurrentMeet.WeekFrom);

		cbShowPartner.IsChecked = !IsOnlyForMale;
	}

	private void LoadStudentInfo()
	{
		if (SelectedStudent == null)
			return;

		cmbStudents.SelectedItem = SelectedStudent;

		// Only the history entry for this meeting's week fills the impromptu box and comments.
		LessonHistory lessonHistory = SelectedStudent.LessonHistory.FirstOrDefault(lh => lh.WeekFrom == CurrentMeet.WeekFrom);

		if (lessonHistory == null)
			return;

		cbImpromptu.IsChecked = lessonHistory.Impromptu;
		tbComments.Text = lessonHistory.Comments;
	}

	private void InitPartners()
	{
		// Partner candidates are filtered by the student's sex (false when no student is chosen)
		// and the lesson rules plus OnlyPartner.
		partnerListView.RuleInfo = new RuleInfo(SelectedStudent?.IsMale ?? false, StudyRules | StudyRules.OnlyPartner);

		bool showPartner = cbShowPartner.IsChecked.GetValueOrDefault();
		// Without the partner column the student list spans both columns.
		Grid.SetColumnSpan(studentsList, showPartner ? 1 : 2);

		if (showPartner)
		{
			partnerListView.Init();
			partnerListView.SelectedStudent = SelectedPartner;
		}
	}

	/// <summary>
	/// Settings are saved and the dialog closed only after SaveLesson succeeds.
	/// </summary>
	private void ButtonOk_Click(object sender, RoutedEventArgs e)
	{
		if (!SaveLesson())
			return;

		DialogResult = true;

		MainSettings.SaveSettingsAsync(true);

		Close();
	}

	private bool SaveLesson()
	{
		if (!Validate())
			return false;

		// The old speech is removed first so the new assignment replaces it.
		CurrentMeet.RemoveSpeech(lessonNumber, currentRoom);

		SetupHistoryInfo();

		SelectedStudent.LastUpdate = DateTime.UtcNow;

		CurrentRoomInfo.SetStudent(lessonNumber, SelectedStudent);

		if (lessonNumber != LessonNumber.FirstBibleReading)
			CurrentRoomInfo.SetPartner(lessonNumber, SelectedPartner);

		// Runs after the partner is set, so first readings and Speak lessons always end with no
		// partner.
		if (lessonNumber == LessonNumber.FirstBibleReading || CurrentLessonType == LessonType.Speak)
			CurrentRoomInfo.SetPartner(lessonNumber, null);

		return true;
	}

	private void SetupHistoryInfo()
	{
		// The history entry for this week, room and lesson takes the impromptu flag and comments
		// from the form.
		LessonHistory lessonHistory = SelectedStudent.AddHistory(CurrentMeet.WeekFrom, currentRoom, lessonNumber);

		lessonHistory.Impromptu = cbImpromptu.IsChecked.GetValueOrDefault();
		lessonHistory.Comments = tbComments.Text;
	}

	private void ButtonParnerSelect_Click(object sender, RoutedEventArgs e)
	{
		if (SelectedStudent == null)
		{
			MessageBox.Show("Нужно выбрать учащегося.");
			return;
		}

		// The picker uses the same sex and rule filter as the partner list.
		SelectStudentWindow editStudentWindow = new(new RuleInfo(SelectedStudent.IsMale, StudyRules | StudyRules.OnlyPartner),
			CurrentMeet.WeekFrom)
		{
			RoomNumber = (int)currentRoom,
			CurrentStudent = SelectedStudent
		};

		if (editStudentWindow.ShowDialog() != true)
			return;

		SelectedPartner = editStudentWindow.SelectedStudent;
	}

	/// <summary>
	/// Hides the base Validate. A missing partner prompts only for lessons that take one; any
	/// answer but Yes stops the save.
	/// </summary>
	private new bool Validate()
	{
		if (SelectedStudent == null)
		{
			MessageBox.Show("Нужно выбрать учащегося.");
			return false;
		}

		if (lessonNumber != LessonNumber.FirstBibleReading)
		{
			if (CurrentLessonType != LessonType.Speak)
				if (SelectedPartner == null && MessageBox.Show("Вы не выбрали партнера. Продолжить?",
					    "Партнер не выбран", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
					return false;
		}

		return true;
	}

	/// <summary>
	/// Clicking the text toggles the print check box.
	/// </summary>
	private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		=> cbPrinted.IsChecked = !cbPrinted.IsChecked;

	private void StudentLastLessions_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (studentsList.SelectedItem != null)
		{
			SelectedStudent = studentsList.SelectedItem;
			InitPartners();
		}
	}

	private void LessonRule_OnClick(object sender, RoutedEventArgs e)
	{
		LessonCheckChanged();
		// Rules are stored in the template per lesson number; Init reads them back next time.
		MainSettings.CurrentTemplate.SetLessonRules((int)lessonNumber, lessonRules.Rules);
	}

	private void btnRemovePartner_Click(object sender, RoutedEventArgs e) => SelectedPartner = null;

	private void ButtonRemove_Click(object sender, RoutedEventArgs e)
	{
		if (MessageBox.Show("Точно убрать учащегося?", "Удаление задания", MessageBoxButton.YesNo)
		    != MessageBoxResult.Yes)
			return;

		// Removes the assignment without saving settings.
		CurrentMeet.RemoveSpeech(lessonNumber, currentRoom);
		Close();
	}

	private void ButtonPrint_Click(object sender, RoutedEventArgs e)
	{
		if (!SaveLesson())
			return;

		((MainWindow)Application.Current.MainWindow)?.AddPrintQuote(CurrentMeet.GetLessonInfo(lessonNumber, currentRoom));

		Close();
	}

	private void btnEditStudent_Click(object sender, RoutedEventArgs e)
	{
		// After a successful edit, the impromptu flag and comments are reloaded.
		EditStudentWindow editStudentWindow = new(SelectedStudent);
		if (editStudentWindow.ShowDialog() == true)
			LoadStudentInfo();
	}

	private void studentListView_SelectionChanged(object sender, StudentSelectEventArgs e) => SelectedPartner = e.SelectedStudent;

	private void cbShowPartner_Checked(object sender, RoutedEventArgs e)
	{
		// Showing the column restores the cached partner.
		SelectedPartner = oldPartnerCache;
		InitPartners();
	}

	private void cbShowPartner_Unchecked(object sender, RoutedEventArgs e)
	{
		// The setter moves the current partner into the cache before clearing it.
		SelectedPartner = null;
		InitPartners();
	}

	private void btnAddNewStudent_Click(object sender, RoutedEventArgs e)
	{
		// Sex is preset from the rules: OnlySisters leaves male unchecked, OnlyBrothers leaves
		// female unchecked, and other rules check both.
		EditStudentWindow editStudentWindow = new()
		{
			rbMale =
			{
				IsChecked = lessonRules.Rules != TemplateRules.OnlySisters
			},
			rbFeMale =
			{
				IsChecked = lessonRules.Rules != TemplateRules.OnlyBrothers
			}
		};

		bool? dialogResult = editStudentWindow.ShowDialog();
		if (dialogResult != true)
			return;

		// Rebuilds the form after a student is added.
		Init();
	}
}
