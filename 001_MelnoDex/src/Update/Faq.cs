/*
 * One FAQ entry (date, question, answer), plus static access to the list stored in faq.xml through
 * an XmlSettingsContainer, and entry points that run the updater's check and download.
 */
using System;
using System.Collections.Generic;

using MelnoDex.Common;

namespace MelnoDex.Update
{
	internal class Faq
	{
		#region Constants
		private static readonly XmlSettingsContainer<Faq> Questions = new XmlSettingsContainer<Faq>
		{
			FileName = FaqSettingsFileName
		};

		public const string FaqSettingsFileName = "faq.xml";
		#endregion

		#region Properties

		public DateTime AskDate { get; set; }

		public string Question { get; set; }

		public string Answer { get; set; }
		#endregion

		public static List<Faq> AllQuestions => Questions.AllSettings;

		public static void ReLoadSettings()
		{
			Questions.ReloadSettings();
		}

		public static void CheckForUpdate()
		{
			CheckForUpdate(true);
		}

		/// <summary>
		/// Проверить наличие обновлений
		/// </summary>
		/// <param name="showLastVersionMessage">True - показать сообщение о том что используется последняя версия, false - не показывать</param>
		public static void CheckForUpdate(bool showLastVersionMessage)
		{
			var updater = new ApplicationUpdater();
			// Stops without a message when the version check is busy or failed.
			if (!updater.ProcessUpdate()) 
				return;
			// The "latest version" message appears only for the parameterless call, and only when
			// neither the FAQ nor the application version differs from the server's.
			if (showLastVersionMessage
				&& !updater.NeedToDownloadFaq
				&& !updater.NeedToDownloadApplication)
			{
				Utils.ShowMessage(Resources.MessageBoxUpdateApplicationCaption, Resources.MessageBoxLastVersionMessage);
			}
		}

		public static void SaveSettings()
		{
			Questions.SaveSettings();
		}
	}
}
