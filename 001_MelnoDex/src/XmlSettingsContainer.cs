/*
 * Stores a list of T objects as XML in the settings folder and reads them back, mapping each
 * writable public property to a child element of the same name. ReloadSettings replaces the list
 * with the file's contents, and SaveSettings writes the whole list. FileName must be set before
 * either call. Values use the invariant culture in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace MelnoDex
{
    public class XmlSettingsContainer<T>
	{
		/// <summary>
		/// Computed once per container; the CanWrite checks below limit reading and writing to
		/// settable properties.
		/// </summary>
		private readonly PropertyInfo[] typeProperties = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);

		private readonly List<T> allSettings = new List<T>();
		private string fileName;

		public string FileName
		{
			get { return fileName; }
			// A plain name resolves into the DATA folder, which is created if missing.
			set { fileName = Utils.GetFullSettingsPath(value); }
		}

        /// <summary>
        /// Returns all settings objects, stored in the internal container.
        /// </summary>
		public List<T> AllSettings { get { return allSettings; } }

		public void ReloadSettings()
		{
			if (string.IsNullOrEmpty(FileName))
			{
				throw new InvalidOperationException("You must specify FileName before do this action.");
			}

			// Cleared first, so a missing file yields an empty list rather than stale items.
			allSettings.Clear();
			if (File.Exists(FileName))
			{
				LoadSettings();
			}
		}

        /// <summary>
        /// Store all settings objects in file specified by FileName property.
        /// </summary>
		public void SaveSettings()
		{
			if (string.IsNullOrEmpty(FileName))
			{
				throw new InvalidOperationException("You must specify FileName before do this action.");
			}

			XmlDocument doc = new XmlDocument();
			// The root element is the type name plus "s", e.g. <Accounts> holding one <Account>
			// per item.
			XmlNode root = doc.AppendChild(doc.CreateElement(typeof(T).Name + "s"));
			foreach (T obj in allSettings)
			{
				root.AppendChild(root.AppendChild(InstanceToXmlNode(obj, doc)));
			}
			doc.Save(FileName);
		}

		private void LoadSettings()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(FileName);
			if (doc.DocumentElement == null)
			{
				return;
			}
			foreach (XmlNode node in doc.DocumentElement)
			{
				T inst = CreateInstance(node);
				allSettings.Add(inst);
			}
		}

		private T CreateInstance(XmlNode node)
		{
			// Needs a public parameterless constructor. A property whose element is absent or
			// fails to convert keeps the constructor's value.
			object inst = Activator.CreateInstance(typeof(T));
			foreach (PropertyInfo info in typeProperties)
			{
				if (!info.CanWrite)
				{
					continue;
				}
				object val = ConvertValue(GetXmlInnerNodeText(node, info.Name), info);
				if (val == null)
                {
                    continue;
                }
                info.SetValue(inst, val, null);
            }
			return (T)inst;
		}

		private static object ConvertValue(string value, PropertyInfo property)
		{
			try
			{
				if (property.PropertyType == typeof(string))
                {
                    // A missing element yields null here and the property is skipped; an empty
                    // element yields "".
                    return value;
                }
				if (property.PropertyType == typeof(Guid))
                {
                    return new Guid(value);
                }
                if (property.PropertyType.IsEnum)
				{
					return Enum.Parse(property.PropertyType, value);
				}

				if (property.PropertyType.FullName.StartsWith("System.Nullable", StringComparison.InvariantCulture))
                {
                    return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType), CultureInfo.InvariantCulture);
                }

                // Empty text for a number or a Guid fails with one of the caught exceptions and
                // becomes null. OverflowException, e.g. "300" for a byte, is not caught.
                return System.Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture);
            }
			catch (ArgumentException)
			{
				return null;
			}
			catch (FormatException)
			{
				return null;
			}
			catch (InvalidCastException)
			{
				return null;
			}
		}

		private XmlNode InstanceToXmlNode(T inst, XmlDocument doc)
		{
			XmlElement root = doc.CreateElement(typeof(T).Name);
			foreach (PropertyInfo info in typeProperties)
			{
				if (!info.CanWrite)
				{
					continue;
				}
				// Null is written as an empty element, so a null string reloads as "" and a null
				// int? reloads as null.
				object value = info.GetValue(inst, null) ?? string.Empty;
				XmlNode node = root.AppendChild(doc.CreateElement(info.Name));
				node.InnerText = string.Format(CultureInfo.InvariantCulture, "{0}", value);
			}
			return root;
		}

		private static string GetXmlInnerNodeText(XmlNode element, string innerName)
		{
			XmlElement elem = element[innerName];
			return elem == null ? null : elem.InnerText;
		}
	}
}
