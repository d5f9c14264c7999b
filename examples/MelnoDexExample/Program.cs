using System;
using System.IO;
using MelnoDex;
using MelnoDex.Common;

namespace MelnoDexExample
{
	/// <summary>
	/// Counts its own starts in a settings file, keeps a list of visits, backs DATA up and logs an
	/// error, as the suite's programs use MelnoDex. Everything is written beside the exe.
	/// </summary>
	public class ExampleSettings : AppSettings
	{
		public int Starts { get; set; }

		public string LastUser { get; set; }

		public static ExampleSettings Load()
		{
			return Load<ExampleSettings>();
		}
	}

	public class Visit
	{
		public DateTime When { get; set; }

		public string User { get; set; }
	}

	internal static class Program
	{
		private static void Main(string[] args)
		{
			var settings = ExampleSettings.Load();
			settings.Starts++;
			settings.LastUser = args.Length > 0 ? args[0] : Environment.UserName;
			settings.Save();
			Console.WriteLine("Start {0} by {1}: {2}", settings.Starts, settings.LastUser, Utils.GetFullSettingsPath("ExampleSettings.config"));

			var visits = new XmlSettingsContainer<Visit> { FileName = "visits.xml" };
			visits.ReloadSettings();
			visits.AllSettings.Add(new Visit { When = DateTime.Now, User = settings.LastUser });
			visits.SaveSettings();
			Console.WriteLine("Visits kept: {0}", visits.AllSettings.Count);

			AppSettings.SaveFullBackup();

			try
			{
				File.ReadAllText(Utils.GetFullSettingsPath("missing.txt"));
			}
			catch (IOException e)
			{
				LogFile.Default.WriteException(e, "Example: reading a file that is not there");
				Console.WriteLine("Error logged to {0}", LogFile.Default.FileName);
			}
		}
	}
}
