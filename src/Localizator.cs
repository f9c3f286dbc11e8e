/*
 * Static front for the I2 localization manager; it exposes the current language code and raises
 * OnLanguageChanged after each SetLanguage call.
 */
using System;
using UnityEngine;
using I2.Loc;
using LineWars.Utils;

public static class Localizator
{
	public static string CurrentLanguage => LocalizationManager.CurrentLanguageCode;
	public static event Action OnLanguageChanged;

	public static void SetLanguage(string langCode)
	{
		LocalizationManager.CurrentLanguageCode = langCode;
		OnLanguageChanged?.Invoke();
	}

	public static string Translate(string key)
	{
		// Returns the key itself when no translation exists for it.
		return LocalizationManager.TryGetTermTranslation(key, out var translation) ? translation : key;
	}
}
