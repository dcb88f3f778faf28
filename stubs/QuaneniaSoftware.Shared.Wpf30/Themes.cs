// Stand-in for the vendor shared base's theme framework (QuaneniaSoftware.Windows.Themes): themed resource
// dictionaries, the registrars through which each assembly lists them, and the theme manager's table.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace QuaneniaSoftware.Windows.Themes {

	/// <summary>The names of the themes the vendor's controls know.</summary>
	public enum CommonThemeName {
		Generic,
		Aero,
		AeroNormalColor,
		Classic,
		ExplorerClassic,
		HighContrast,
		LunaHomestead,
		LunaMetallic,
		LunaNormalColor,
		Office2007Black,
		Office2007Blue,
		Office2007Silver,
		Royale,
		RoyaleNormalColor,
	}

	/// <summary>A resource dictionary that belongs to one theme and one group of controls.</summary>
	public abstract class ThemedResourceDictionary : ResourceDictionary {

		/// <summary>Gets the name of the group of controls the dictionary serves.</summary>
		public virtual string Group {
			get { return string.Empty; }
		}

		/// <summary>Gets the location of the dictionary's XAML.</summary>
		public abstract Uri LocationUri { get; }

		/// <summary>Gets the name of the theme the dictionary serves.</summary>
		public abstract string Theme { get; }

		/// <summary>
		/// Returns the pack location of <paramref name="path"/>: a path that starts with '/' is taken as it is,
		/// any other is a path inside <paramref name="assembly"/>.
		/// </summary>
		public static Uri GetLocationUri(Assembly assembly, string path) {
			if (path == null) throw new ArgumentNullException("path");
			if (path.StartsWith("/", StringComparison.Ordinal) || assembly == null)
				return new Uri(path, UriKind.Relative);
			return new Uri("/" + assembly.GetName().Name + ";component/" + path, UriKind.Relative);
		}
	}

	/// <summary>Lists the themed resource dictionaries of one assembly with the <see cref="ThemeManager"/>.</summary>
	public abstract class AssemblyThemedResourceDictionaryRegistrar {

		/// <summary>Registers the assembly's dictionaries.</summary>
		public abstract void Register();

		/// <summary>Returns the name of the assembly that holds the registrar.</summary>
		protected string GetAssemblyName() {
			return GetType().Assembly.GetName().Name;
		}
	}

	/// <summary>The table of themed resource dictionaries, by theme.</summary>
	public static class ThemeManager {

		private static readonly Dictionary<string, List<KeyValuePair<string, Type>>> registrations = new Dictionary<string, List<KeyValuePair<string, Type>>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Registers <paramref name="dictionaryType"/> (from <paramref name="location"/>) for the theme <paramref name="themeName"/>.</summary>
		public static void Register(string themeName, string location, Type dictionaryType) {
			if (themeName == null) throw new ArgumentNullException("themeName");
			if (dictionaryType == null) throw new ArgumentNullException("dictionaryType");
			if (!typeof(ThemedResourceDictionary).IsAssignableFrom(dictionaryType))
				throw new ArgumentException("The type is not a themed resource dictionary.", "dictionaryType");
			lock (registrations) {
				List<KeyValuePair<string, Type>> list;
				if (!registrations.TryGetValue(themeName, out list))
					registrations[themeName] = list = new List<KeyValuePair<string, Type>>();
				list.Add(new KeyValuePair<string, Type>(location, dictionaryType));
			}
		}
	}

	/// <summary>A named group of theme colours and the tint applied to it.</summary>
	public class TintGroup {

		public TintGroup(string name, Color tintColor) {
			Name = name;
			TintColor = tintColor;
		}

		public string Name { get; private set; }

		public Color TintColor { get; private set; }
	}
}
