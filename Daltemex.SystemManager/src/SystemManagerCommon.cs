/*
 * Shared helpers for the system manager. They define constants for default paths, metadata names
 * and file extensions, convert between enums and display strings, and read or bind user metadata.
 * Several helpers accept either a local path or a locator and branch on
 * LocatorTokenizer.IsLocator. Metadata names may carry a prefix up to the last colon, which is
 * stripped before lookup.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Daltemex.Data;

namespace Daltemex.SystemManager
{
	public static class SystemManagerCommon
	{
		public static readonly Guid PlayerApplicationGuid = new Guid("91ACE87D-FD67-437b-A409-54E58FDEC39E");
		public static ResourceLookupConverter ResourceLookup = new ResourceLookupConverter { ResourceAssembly = Assembly.GetExecutingAssembly().GetName().Name, ResourceManager = @"Daltemex.SystemManager.Properties.Resources" };


		public const string BlankFilter = "<Filters Limit='5000'></Filters>";
		public const string DefaultLayoutPathId = "Default Layout Path";
		public const string DefaultMediaFilePathId = "Default MediaFile Path";
		public const string DefaultMediaFolderPathId = "Default MediaFolder Path";
		public const string DefaultPlayerViewPathId = "Default PlayerView Path";
		public const string DefaultPlaylistPathId = "Default Playlist Path";
		public const string DefaultSchedulePathId = "Default Schedule Path";
		public const string ApplicationTypeMetadataName = "ApplicationType";
		public const string SystemViewExtension = "systemview";
		public const string PlayerIdViewExtension = "playeridview";
		public const string TransmissionScheduleExtension = "tsched";

		/// <summary>
		/// Parses the text with the enum's type converter; any exception, such as text that names
		/// no member, yields Name instead of propagating.
		/// </summary>
		public static SystemViewColumnsEnum ColumnsEnumFromString(string text)
		{
			var sViewConvertor = TypeDescriptor.GetConverter(typeof(SystemViewColumnsEnum));
			try
			{
				var conVal = sViewConvertor.ConvertFromString(text);
				return (SystemViewColumnsEnum)conVal;
			}
			catch (Exception)
			{
				return SystemViewColumnsEnum.Name;
			}
		}

		/// <summary>
		/// The header keeps the full field name, while the converter parameter and sort path use
		/// only the part after the last colon. For example, "Sys:Region" gives header "Sys:Region",
		/// parameter "Region" and sort path "Folder.UserMetadata[Region]". Fallback and null values
		/// both display as empty text.
		/// </summary>
		public static DataGridTextColumn CreateNewDataBoundGridColumn(string metadataFieldName)
		{
			var newColumn = new DataGridTextColumn();
			newColumn.Header = metadataFieldName;
			var binding = new Binding("Folder.UserMetadata");
			binding.Mode = BindingMode.OneWay;
			binding.FallbackValue = string.Empty;
			binding.TargetNullValue = string.Empty;
			binding.ConverterParameter = GetMetadataName(metadataFieldName);
			binding.Converter = new GetUserMetadata();
			newColumn.SortMemberPath = string.Format("Folder.UserMetadata[{0}]", GetMetadataName(metadataFieldName));
			newColumn.Binding = binding;
			newColumn.CanUserReorder = true;
			newColumn.CanUserResize = true;
			newColumn.CanUserSort = true;
			return newColumn;
		}

		public static string GetFileNameFromPath(string fileName)
		{
			// For a locator, the result is the text after the last '|', including any extension;
			// if there is no '|', LastIndexOf gives -1 and the whole string is returned. A local
			// path such as C:\media\clip.mp4 gives clip.
			if (LocatorTokenizer.IsLocator(fileName))
			{
				return fileName.Substring(fileName.LastIndexOf("|", StringComparison.OrdinalIgnoreCase) + 1);
			}

			return System.IO.Path.GetFileNameWithoutExtension(fileName);
		}

		public static BitmapImage GetImageFromLocalResource(string imageFileName)
		{
			var names = Assembly.GetExecutingAssembly().FullName.Split(',');
			if (names.Length > 0)
			{
				// Builds a relative pack URI of the form /Name;Component/file, where Name is the
				// first comma-separated part of the assembly's full name.
				return new BitmapImage(new Uri(string.Format("/{0};Component/{1}", names[0], imageFileName), UriKind.Relative));
			}
			return null;
		}

		public static string GetLocalPlayerViewAsString(string fileName)
		{
			try
			{
				// The extension check ignores case, and the lines are joined without line breaks.
				// A missing file, a wrong extension (after a warning box) or any exception,
				// including a null name, all return an empty string.
				if (fileName.ToLower().EndsWith("." + SystemViewExtension.ToLower()))
				{
					if (File.Exists(fileName))
					{
						var sb = new StringBuilder();
						using (var sr = File.OpenText(fileName))
						{
							var s = String.Empty;
							while ((s = sr.ReadLine()) != null)
							{
								sb.Append(s);
							}
						}
						return sb.ToString();
					}
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(string.Format("{0} [{1}] {2}", Daltemex.SystemManager.Properties.Resources.YourSelection, fileName, Daltemex.SystemManager.Properties.Resources.DoesNotContainValidSystemViewInformation),
																	   Daltemex.SystemManager.Properties.Resources.InvalidSystemView,
																	   System.Windows.Forms.MessageBoxButtons.OK,
																	   System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
			}
			catch (Exception)
			{
			}
			return string.Empty;
		}

		/// <summary>
		/// Does not read the dictionary; it only requires it to be non-null. It returns a
		/// placeholder field with the prefix-stripped name and an empty value, or null when either
		/// argument is missing.
		/// </summary>
		public static MetaDataField GetMetadataField(MetaDataDictionary metadata, string fieldName)
		{
			if ((metadata != null) && !string.IsNullOrEmpty(fieldName))
			{
				//Locater based metadata can have a system specified in the name. Removing it is nessesary. 
				if (fieldName.Contains(":"))
				{
					fieldName = fieldName.Substring(fieldName.LastIndexOf(":") + 1);
				}
				return new MetaDataField(fieldName, string.Empty);
			}
			return null;
		}

		/// <summary>
		/// Returns the text after the last colon, e.g. "a:b:c" gives "c"; a name without a colon is
		/// returned unchanged.
		/// </summary>
		public static string GetMetadataName(string header)
		{
			if (header.Contains(":"))
			{
				return header.Substring(header.LastIndexOf(":", StringComparison.OrdinalIgnoreCase) + 1);
			}
			return header;
		}

		public static string GetMetadataValue(MetaDataDictionary metadata, string fieldName)
		{
			if ((metadata != null) && !string.IsNullOrEmpty(fieldName))
			{
				//Extract value from raw locater based metadata. Could be empty. 
				if (fieldName.Contains(":"))
				{
					fieldName = fieldName.Substring(fieldName.LastIndexOf(":", StringComparison.OrdinalIgnoreCase) + 1);
				}

				var data = GetMetadataField(metadata, fieldName);
				if (data == null) return string.Empty;

				// The lookup result replaces the placeholder from GetMetadataField; the next check
				// returns empty when no field or no value comes back.
				metadata.TryGetValue(fieldName, out data);
				if (data == null || data.Value == null) return string.Empty;

				// Dates show only the short date in the current culture, dropping the time; time
				// spans use their default format.
				if (data.DataType == BackboneDataType.DateTimeDataType)
				{
					return ((DateTime)data.Value).ToShortDateString();
				}
				else if (data.DataType == BackboneDataType.TimeSpanDataType)
				{
					return ((TimeSpan)data.Value).ToString();
				}
				return data.Value.ToString();
			}
			return string.Empty;
		}

		public static string GetStringFromEnum<T>(T value) where T : struct
		{
			return GetStringFromEnum(value, value.ToString());
		}

		/// <summary>
		/// Uses the type converter registered for T. An exception, or a null or empty result,
		/// returns defaultValue, which the one-argument overload sets to value.ToString().
		/// </summary>
		public static string GetStringFromEnum<T>(T value, string defaultValue) where T : struct
		{
			var typeConvertor = TypeDescriptor.GetConverter(typeof(T));
			try
			{
				var result = typeConvertor.ConvertToString(value);
				if (!string.IsNullOrEmpty(result))
				{
					return result;
				}
			}
			catch (Exception)
			{
			}
			return defaultValue;
		}

		public static bool IsLocalFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				return false;
			}
			// Any non-empty string that is not a locator counts as local; whether the file exists
			// is not checked.
			return !LocatorTokenizer.IsLocator(fileName);
		}

		public static void UpdateBackboneValue(LocalBackboneServer localServer, string id, string NewValue)
		{
			// Looks up the id in the server's Private store. A missing item is created as a string
			// item and added there; an existing item keeps its data type and only has its Value
			// overwritten.
			var cItem = localServer.Private.FindItem(id);

			if (cItem == null)
			{
				cItem = new BackboneDataItem(id, NewValue, BackboneDataType.StringDataType);
				localServer.AddItem(localServer.Private, cItem);
			}
			else
			{
				cItem.Value = NewValue;
			}
		}
	}
}
