/*
 * Works out and caches the interface language and culture for the running executable from
 * per-executable values under a registry key, falling back to the current culture. MyLanguage
 * reads the key from the current user, else the local machine, and takes this executable's value
 * or else the first value found for any executable, lowercased. When the executable had no value
 * of its own, the chosen language is written back for it under the current user. MyCultureInfo
 * builds a culture from that language once, falling back to the current culture on any failure.
 */
using System;
using System.Globalization;
using Microsoft.Win32;
using System.Windows.Forms;

class LocaleUtil
{
    public static String REG_KEY_NAME = @"Software\Branetec\Locales";

    private static CultureInfo myCultureInfo = null;
    private static String myLanguage = null;

    public static CultureInfo MyCultureInfo
    {
        get
        {
            if (myCultureInfo != null) return myCultureInfo;
            try
            {
                // Any exception, such as an unknown language name, falls back to the current
                // culture.
                myCultureInfo = CultureInfo.GetCultureInfo(CultureInfo.GetCultureInfo(MyLanguage).TextInfo.CultureName);
            }
            catch
            {
                myCultureInfo = CultureInfo.CurrentCulture;
            }
            return myCultureInfo;
        }
    }

    public static String MyLanguage
    {
        get
        {
            if (myLanguage != null) return myLanguage;
            Boolean changed = false;

            // See if application is in the registry
            try
            {
                // The local machine is read only when the key is missing for the current user, not
                // when it merely lacks this executable's value.
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(REG_KEY_NAME);
                if (regKey == null)
                {
                    regKey = Registry.LocalMachine.OpenSubKey(REG_KEY_NAME);
                }
                if (regKey != null)
                {
                    // The value name is the full executable path, so each install location keeps
                    // its own setting.
                    myLanguage = regKey.GetValue(Application.ExecutablePath) as String;
                    if (myLanguage == null)
                    {
                        // Not there - see if any of the existing ones are present
                        String[] allKeyNames = regKey.GetValueNames();
                        if (allKeyNames.Length > 0)
                        {
                            // Takes the first value in the order GetValueNames returns them.
                            myLanguage = regKey.GetValue(allKeyNames[0]) as String;
                        }
                        // Marks the setting for writing so this executable gets its own value next
                        // time.
                        changed = true;
                    }
                    if (myLanguage != null)
                    {
                        myLanguage = myLanguage.ToLower();
                    }
                    regKey.Close();
                }
            }
            catch { }

            // Give a default of current language if not found
            if (myLanguage == null)
            {
                changed = true;
                // E.g. "en" for any English culture.
                myLanguage = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            }

            if (changed)
            {
                // If not in the registry - put it in there
                try
                {
                    // Always written under the current user, even when read from the local
                    // machine; a failed write is ignored and the language is still returned and
                    // cached.
                    RegistryKey localeKey = Registry.CurrentUser.CreateSubKey(REG_KEY_NAME);
                    localeKey.SetValue(Application.ExecutablePath, myLanguage);
                    localeKey.Close();
                }
                catch { }
            }
            return myLanguage;
        }
    }
}
