/*
 * Code-behind for one Sunday meeting block with up to four weekly columns of chairman, Watchtower
 * conductor and reader. CurrentMeetNumber selects whether the ...1 or ...2 properties of MeetInfo
 * and MainSettings are used. FillValues ties a column to a MeetInfo through the text boxes' Tag,
 * and column 1's meet becomes the starting week for autofill. A fill button prompts for a list of
 * names, saves it to settings, then writes the names in rotation into every meet from that week on
 * and refills the visible columns. CurrentMeetNumber must be set before FillValues is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelnoDex;
using MelnoDex.UIControls;
using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls.OurMinistry
{
	/// <summary>
	/// Interaction logic for SundayMeet.xaml
	/// </summary>
	public partial class SundayMeet : Grid
	{
		/// <summary>
		/// The value 2 selects the ...2 properties and any other nonzero value the ...1 ones; 0
		/// makes FillValues throw.
		/// </summary>
		public int CurrentMeetNumber
		{
			get; set;
		}

		/// <summary>
		/// The meet shown in column 1; the autofill rotation starts at its week.
		/// </summary>
		private MeetInfo FirstMeet { get; set; }

		public SundayMeet()
		{
			InitializeComponent();
		}

		public void FillValues(MeetInfo meet, int columnNumber)
		{
			if (meet == null) throw new ArgumentNullException(nameof(meet));
			if (CurrentMeetNumber == 0) throw new InvalidOperationException("You must set CurrentMeetNumber property.");
			if (columnNumber == 1)
			{
				this.FirstMeet = meet;
			}
			// Controls are found by name plus column, e.g. column 3 uses Chairman3, Watchtower3
			// and Reader3.
			TextBoxWithValues textBoxChairman = (TextBoxWithValues)FindName($"Chairman{columnNumber}");
			TextBoxWithValues textBoxWatchtower = (TextBoxWithValues)FindName($"Watchtower{columnNumber}");
			TextBoxWithValues textBoxReader = (TextBoxWithValues)FindName($"Reader{columnNumber}");
			// The meet kept on Tag is read back by MeetPropertyOnTextChanged and
			// UpdateVisibleMeets.
			textBoxChairman.Tag = textBoxWatchtower.Tag = textBoxReader.Tag = meet;
			textBoxChairman.Text = CurrentMeetNumber == 2 ? meet.SundayChairman2 : meet.SundayChairman1;
			textBoxWatchtower.Text = CurrentMeetNumber == 2 ? meet.SundayWatchtower2 : meet.SundayWatchtower1;
			textBoxReader.Text = CurrentMeetNumber == 2 ? meet.SundayReader2 : meet.SundayReader1;
			// Each box gets the role's autofill list together with a shared list: MeetBrosers for
			// readers, AllChairmans for the other two roles.
			textBoxChairman.InitAutoUpdateSource(StringUtils.GetFirstListNotEmpty(CurrentMeetNumber == 2 ? MainSettings.Current.AutoFillChairman2 : MainSettings.Current.AutoFillChairman1, MainSettings.Current.AllChairmans));
			textBoxWatchtower.InitAutoUpdateSource(StringUtils.GetFirstListNotEmpty(CurrentMeetNumber == 2 ? MainSettings.Current.AutoFillWatchtower2 : MainSettings.Current.AutoFillWatchtower1, MainSettings.Current.AllChairmans));
			textBoxReader.InitAutoUpdateSource(StringUtils.GetFirstListNotEmpty(CurrentMeetNumber == 2 ? MainSettings.Current.AutoFillReader2 : MainSettings.Current.AutoFillReader1, MainSettings.Current.MeetBrosers));
			// The start time comes from settings rather than from the meet, so every column of
			// this block shows the same value.
			this.SundayMeetStartTime.Text =  CurrentMeetNumber == 2 ? MainSettings.Current.DefaultParamMeetSunday2StartTime : MainSettings.Current.DefaultParamMeetSunday1StartTime;
		}

		public void PreparePrint()
		{
			this.ButtonFillChairmen.Visibility = Visibility.Collapsed;
			this.ButtonFillWatchtower.Visibility = Visibility.Collapsed;
			this.ButtonFillReader.Visibility = Visibility.Collapsed;
		}
		private void ButtonFillChairmen_Click(object sender, RoutedEventArgs e)
		{
			this.ButtonFillPropertyClick("Chairman", "Автозаполнение председателей.", $"Укажите список братьев, которые будут чередоваться по очереди, начиная с первой видимой недели.");
		}

		private void ButtonFillWatchtower_Click(object sender, RoutedEventArgs e)
		{
			this.ButtonFillPropertyClick("Watchtower", "Автозаполнение руководителя сторожевой.", $"Укажите список братьев, которые будут чередоваться по очереди, начиная с первой видимой недели.");
		}
		private void ButtonFillReader_Click(object sender, RoutedEventArgs e)
		{
			this.ButtonFillPropertyClick("Reader", "Автозаполнение чтецов для сторожевой.", $"Укажите список братьев, которые будут чередоваться по очереди, начиная с первой видимой недели.");
		}
		private void ButtonFillPropertyClick(string propertyName, string dialogCaption, string dialogText)
		{
			if (this.FirstMeet == null)
			{
				Utils.ShowErrorMessage("Не выбрана неделя", "Неделя не выбрана. Это ошибка. Такого быть не должно. Если случилось - пишите мне на support@mail.example");
				return;
			}
			// The settings property name is built from its parts, e.g. "Watchtower" with meeting 2
			// reads AutoFillWatchtower2; the dialog is prefilled with one name per line.
			List<string> oldFillVal = StringUtils.GetFirstListNotEmpty((List<string>)Utils.GetPropertyValue(MainSettings.Current, "AutoFill" + propertyName + CurrentMeetNumber), propertyName == "Reader" ? MainSettings.Current.MeetBrosers : MainSettings.Current.AllChairmans);
			string result = Utils.ShowPromptDialog(dialogCaption, $"Укажите список братьев, которые будут чередоваться по очереди, начиная с первой видимой недели.", String.Join("\n", oldFillVal.ToArray()));
			UpdateAutofillMeetsProperty(propertyName, result);
		}
		private void UpdateAutofillMeetsProperty(string propertyName, string result)
		{
			// A null result leaves both settings and meets untouched.
			if (result == null) return;
			// Lines are trimmed and blank ones dropped, e.g. "a \n\n b\n" gives ["a", "b"].
			List<string> fillVals = result.Split('\n').Select(item => item.Trim()).Where(item => !String.IsNullOrEmpty(item)).ToList();

			// The list is saved even when empty; in that case no meet is changed.
			Utils.UpdateProperty(MainSettings.Current, "AutoFill" + propertyName + CurrentMeetNumber, fillVals);
			if (fillVals.Count > 0)
			{
				int valCounter = 0;
				DateTime fillFromDate = this.FirstMeet.WeekFrom.Date;
				foreach (KeyValuePair<DateTime, MeetInfo> keyValuePair in MainSettings.Current.Meets)
				{
					// Example with ["a", "b"] and weeks W0 < W1 < W2 < W3, where W1 is the first
					// visible week: W0 is skipped, then W1, W2 and W3 get a, b and a in the
					// dictionary's enumeration order.
					if (keyValuePair.Key < fillFromDate) continue;
					// The meet property is named like "SundayReader2", matching the getters
					// FillValues reads.
					Utils.UpdateProperty(keyValuePair.Value, "Sunday" + propertyName + CurrentMeetNumber, fillVals[valCounter]);
					valCounter++;
					if (valCounter >= fillVals.Count)
					{
						valCounter = 0;
					}
				}
				// Refilling makes the visible columns show the new names.
				UpdateVisibleMeets();
			}
		}

		private void UpdateVisibleMeets()
		{
			// Only the four columns are checked, and a column whose Tag holds no meet is skipped;
			// refilling column 1 sets FirstMeet again.
			for (int i = 1; i <= 4; i++)
			{
				TextBoxWithValues textBoxChairman = (TextBoxWithValues)FindName($"Chairman{i}");
				MeetInfo meet = (MeetInfo)textBoxChairman.Tag;
				if (meet != null)
				{
					FillValues(meet, i);
				}
			}
		}

		private void MeetPropertyOnTextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox textBoxSender = (TextBox)sender;
			// The inner TextBox's Tag holds its TextBoxWithValues, whose name gives the property,
			// e.g. Chairman2 gives SundayChairman2.
			TextBoxWithValues textBoxWithValues = (TextBoxWithValues)textBoxSender.Tag;
			MeetInfo meet = (MeetInfo)textBoxWithValues.Tag;
			// A column that was never filled has no meet, so typing in it changes nothing.
			if (meet == null) return;
			Utils.UpdateProperty(meet, "Sunday" + textBoxWithValues.Name, textBoxSender.Text);
		}

		private void SundayMeetStartTime_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// The start time is stored in settings separately for each meeting number.
			if (CurrentMeetNumber == 2)
			{
				MainSettings.Current.DefaultParamMeetSunday2StartTime = this.SundayMeetStartTime.Text;
			}
			else
			{
				MainSettings.Current.DefaultParamMeetSunday1StartTime = this.SundayMeetStartTime.Text;
			}
		}
	}
}
