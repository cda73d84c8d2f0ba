using System;
using System.Windows;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Dratavo.Wpf.Themes
{
	/// <summary>
	/// Theme manager helper class.
	/// </summary>
	public static class ThemeManager
	{
		#region Private fields

		private const string _defaultThemeToken = "Dark";

		private static string _themePackPath;
		private static bool _isApplyingTheme;

		#endregion

		#region Public methods

		/// <summary>
		/// Initializes the theme manager using the specified theme pack path.
		/// </summary>
		public static void Initialize(string themePackPath)
		{
			_themePackPath = themePackPath;
		}

		#endregion

		/// <summary>
		/// Applies a theme to the application including some working styles
		/// of framework elements.
		/// </summary>
		/// <param name="app">App object.</param>
		/// <param name="themeName">Theme's name.</param>
		private static void ApplyTheme(this Application app, string themeName)
		{
			List<ResourceDictionary> themeResources = null;

			themeResources = GetThemeResourceDictionary(themeName);

			if (themeResources == null)
			{
				return;
			}

			foreach (var resDict in themeResources)
			{
				var dictName = GetName(resDict.Source);

				var matchingRes = app.Resources.MergedDictionaries.FirstOrDefault(merged => GetName(merged.Source) == dictName);

				if (matchingRes != null)
				{
					app.Resources.MergedDictionaries.Remove(matchingRes);
				}

				app.Resources.MergedDictionaries.Add(resDict);
			}
		}

		private static string GetName(Uri source)
		{
			if (source == null)
				return null;

			var str = source.ToString();
			return str.Split('/').LastOrDefault();
		}

		/// <summary>
		/// Applies a theme, ignoring the request while another theme is being applied.
		/// </summary>
		/// <param name="themeName">Theme to apply.</param>
		private static void SafelyApplyTheme(string themeName)
		{
			if (_isApplyingTheme)
				return;

			try
			{
				_isApplyingTheme = true;

				ApplyTheme(Application.Current, themeName);
			}
			finally
			{
				_isApplyingTheme = false;
			}
		}

		public static void ApplyDefaultTheme(string themeName)
		{
			ApplyTheme(Application.Current, themeName);
		}

		/// <summary>
		/// Walks through whole resource dictionary and its merged dictionaries.
		/// </summary>
		/// <param name="resources">Source resource dictionary.</param>
		private static void WalkDictionary(ResourceDictionary resources)
		{
			// Enumerate static resources
			foreach (DictionaryEntry entry in resources)
			{
			}

			// Walk through each merged dictionary recursively
			foreach (var dictionary in resources.MergedDictionaries)
				WalkDictionary(dictionary);
		}

		/// <summary>
		/// Gets a theme's resource dictionaries.
		/// </summary>
		/// <param name="theme">Theme name.</param>
		/// <returns>Theme's resource dictionaries.</returns>
		private static List<ResourceDictionary> GetThemeResourceDictionary(string theme)
		{
			if (theme == null)
				return null;
			else
			{
				var resDicts = new List<ResourceDictionary>();
				var assemblyName = "Dratavo.Wpf.Themes";
				var themeUri = string.Format("/{0};component/{1}/Theme.xaml", assemblyName, theme);
				var baseStylesUri = string.Format("/{0};component/BaseStyles.xaml", assemblyName);

				var themeDictionary = (ResourceDictionary)Application.LoadComponent(new Uri(themeUri, UriKind.Relative));
				themeDictionary.Source = new Uri(themeUri, UriKind.Relative);
				resDicts.Add(themeDictionary);

				var baseStylesDictionary = (ResourceDictionary)Application.LoadComponent(new Uri(baseStylesUri, UriKind.Relative));
				baseStylesDictionary.Source = new Uri(baseStylesUri, UriKind.Relative);
				resDicts.Add(baseStylesDictionary);

				return resDicts;
			}
		}
	}
}
