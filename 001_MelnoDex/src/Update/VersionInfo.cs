using System;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace MelnoDex.Update
{
	[Serializable]
	public class VersionInfo : ICloneable
	{
		public VersionInfo()
		{
			CoreUri = CoreUpdateUri;
		}

		#region Properties

		[XmlIgnore]
		[ScriptIgnore]
		public static Uri CoreUpdateUri { get; } = new Uri(ApplicationUpdater.UpdatesUrl + "/Pr/MelnoDex/coreupdate.exe");

		[XmlIgnore]
		[ScriptIgnore]
		public static Uri CoreVersionUri { get; } = new Uri(ApplicationUpdater.UpdatesUrl + "/Pr/MelnoDex/version.txt");

		/// <summary>
		/// Версия программы
		/// </summary>
		public string ApplicationVersion { get; set; }

		/// <summary>
		/// Версия файла вопросов-ответов
		/// </summary>
		public string FaqVersion { get; set; }

		/// <summary>
		/// Версия библиотеки MelnoDex
		/// </summary>
		public string CoreVersion { get; set; }

		/// <summary>
		/// Адрес по которому можно получить информацию об обновлении
		/// </summary>
		[XmlIgnore]
		[ScriptIgnore]
		public Uri VersionUri { get; set; }

		/// <summary>
		/// Адрес файла с обновленной програмой updater
		/// </summary>
		[XmlIgnore]
		[ScriptIgnore]
		public Uri ApplicationUri { get; set; }

		/// <summary>
		/// Адрес файла с ответами на часто задаваемые вопросы
		/// </summary>
		[XmlIgnore]
		[ScriptIgnore]
		public Uri FaqUri { get; set; }

		/// <summary>
		/// Адрес файла, с обновленной библиотекой MelnoDex
		/// </summary>
		[XmlIgnore]
		[ScriptIgnore]
		public Uri CoreUri { get; set; }

		[XmlIgnore]
		[ScriptIgnore]
		public Uri UpdatesUri { get; set; }
		#endregion

		/// <summary>
		/// Преобразователь к строке
		/// </summary>
		/// <returns>Строковое представление</returns>
		public override string ToString()
		{
			return ApplicationVersion + "(Core - " + CoreVersion + ")";
		}

		public object Clone()
		{
			return new VersionInfo
			{
				ApplicationVersion = ApplicationVersion,
				FaqVersion = FaqVersion,
				CoreVersion = CoreVersion,
				VersionUri = VersionUri,
				ApplicationUri = ApplicationUri,
				FaqUri = FaqUri,
				CoreUri = CoreUri,
				UpdatesUri = UpdatesUri
			};
		}
	}
}
