/*
 * Edits one Student record in a dialog whose DataContext is that student. The constructor taking a
 * student copies its fields into the controls through LoadStudentInfo. OK (or Return) validates,
 * writes the controls back through UpdateStudent, gives the student an id if it has none, and
 * registers it in MainSettings.Current.Students.
 */
using MelnoDex.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using ConvertUtils = MelnoDex.Common.ConvertUtils;
using MessageBox = System.Windows.MessageBox;

namespace TeoSchool.Windows;

/// <summary>
/// Interaction logic for EditStudentWindow.xaml
/// </summary>
public partial class EditStudentWindow : UserPosWindow
{
    public Student Student
    {
        get { return (Student)DataContext; }
        set
        {
            DataContext = value;
            // The title shows the student's id, so a new student with Id 0 reads "#0" until saved.
            Title = "Информация об учащемся #" + value?.Id;
        }
    }

    public EditStudentWindow()
    {
        InitializeComponent();
        Student = new Student();
        tbFullName.Focus();
    }

    public EditStudentWindow(Student student)
    {
        InitializeComponent();
        Student = student;

        LoadStudentInfo();
        tbFullName.Focus();
        // The lesson-1 rule box is enabled only when the male button is checked at load time.
        cbRuleLesson1.IsEnabled= rbMale.IsChecked.GetValueOrDefault();
    }

    private void rbMale_Checked(object sender, RoutedEventArgs e)
    {
        if (cbRulePartner == null) return;
        // Copies the male button's state into the lesson-1 rule box, so picking female unticks it.
        cbRuleLesson1.IsChecked = rbMale.IsChecked;
       
        // IsMale becomes true only when the event came from rbMale.
        Student.IsMale = rbMale.Equals(sender);
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
        if (!Validate())
            return;

        UpdateStudent();
        if (Student.Id == 0)
            Student.NewId();
        // The Id guard adds new students once; an edited student already in the dictionary is
        // changed in place through the shared reference.
        if (!MainSettings.Current.Students.ContainsKey(Student.Id))
            MainSettings.Current.Students.Add(Student.Id, Student);
        DialogResult = true;

        Close();
    }

    private bool Validate()
    {
        // Whitespace-only names are rejected as well as empty ones.
        if (string.IsNullOrEmpty(tbFullName.Text.Trim()))
        {
            MessageBox.Show("Укажите ФИО ученика.");
            return false;
        }

        return true;
    }

    private void UpdateStudent()
    {
        if (Student.Id == 0)
        {
            Student.NewId();
        }

        Student.FullName = tbFullName.Text;
        Student.Email = tbEmail.Text;
        Student.Phone = ConvertUtils.ConvertToLong(tbPhone.Text);
        Student.NotStudying = cbNotStudying.IsChecked.GetValueOrDefault();
        Student.Comments = tbComments.Text;
        // The combo's item order must match the StudyFrequency values, since the selected index is
        // cast straight to the enum.
        Student.Frequency = (StudyFrequency)cmbFrequency.SelectedIndex;
        Student.PauseTill = PauseDatePicker.SelectedDate;

        // Rules are rebuilt from scratch, so unticking a box clears its flag.
        Student.Rules = StudyRules.None;

        foreach (CheckBox cb in lbRules.Items)
        {
            if (!cb.IsChecked.GetValueOrDefault())
                continue;

            string ruleName = cb.Tag.ToString();
            // Each box's Tag must name a StudyRules member, or Enum.Parse throws; ticking boxes
            // tagged A and B gives A | B.
            Student.Rules |= (StudyRules)Enum.Parse(typeof(StudyRules), ruleName);
        }
    }

    public void LoadStudentInfo()
    {
        tbFullName.Text = Student.FullName;
        tbEmail.Text = Student.Email;
        tbPhone.Text = Student.Phone?.ToString() ?? string.Empty;
        cbNotStudying.IsChecked = Student.NotStudying;
        tbComments.Text = Student.Comments;
        cmbFrequency.SelectedIndex = (int)Student.Frequency;
        // A pause that ended more than seven days ago is cleared on the student itself, not just
        // on screen; a date eight days back becomes null.
        if (Student.PauseTill is {} pauseTill && pauseTill < DateTime.Today.AddDays(-7))
            Student.PauseTill = null;
        PauseDatePicker.SelectedDate = Student.PauseTill;

        foreach (CheckBox cb in lbRules.Items)
        {
            string ruleName = cb.Tag.ToString();
            // A box is ticked when its flag shares any bit with the stored rules.
            cb.IsChecked = (Student.Rules & (StudyRules)Enum.Parse(typeof(StudyRules), ruleName)) != 0;
        }

        lessonHistories.InitSource(Student, Student.LessonHistory);
    }


    private void UserPosWindow_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Return goes through the same validation and save as the OK button.
        if (e.Key == Key.Return)
            ButtonOk_Click(this, new RoutedEventArgs());
    }

    private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Clicking the label text toggles the checkbox; a null state stays null.
        cbNotStudying.IsChecked = !cbNotStudying.IsChecked;
    }
}
