/*
 * Picks the game language, loads that language's localization XML files into the shared database,
 * and then serves text lookups by key. BindServices works in order: it waits for the Steam
 * service, asks it for the language when Steam is running, falls back to DefaultLanguage when the
 * language folder is missing, loads the files one per frame, and only then registers itself as
 * ILocalizationService. With no usable folder it records a MissingResources error and stops
 * without registering. Every Localize overload returns the stored value or a fallback, including
 * while the database is still unloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Steam;

namespace Cyrotor.Unity.Localization
{
    public class LocalizationManager : Manager, ILocalizationService
    {
        /// <summary>
        /// Relative root folder; the language name is appended as a subfolder, for example
        /// Public/Localization/english.
        /// </summary>
        public string LocalizationFolder = "Public/Localization";

        public string DefaultLanguage = "english";

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();

            // Set while the coroutine waits on the Steam service, so a stall there shows in the
            // manager's error state.
            this.SetLastError(Manager.ErrorState.OngoingLongProcess, "Waiting for service dependencies...");
            // The callback stores the service. The lines below read SteamService and rely on it
            // being set by the time this wait completes.
            yield return this.BindService<ISteamService>(service => { this.SteamService = service; });

            string language = this.DefaultLanguage;

            // Ask steam for the language when it is running
            if (this.SteamService.IsSteamRunning)
            {
                language = this.SteamService.SteamApps.GetCurrentGameLanguage();
                Diagnostics.Log("Current game language is '{0}'.", language);
            }

            // Lets try to be nice and descriptive: if a directory for the selected language can't be found we use the first choice instead
            string baseDirectory = Cyrotor.Unity.Framework.Path.GetFullPath(System.IO.Path.Combine(this.LocalizationFolder, language));
            // Example: Steam reports french and its folder is missing, so english is tried. If
            // english is missing too, or the missing folder was already the default's, the manager
            // reports MissingResources and the coroutine ends.
            if (Directory.Exists(baseDirectory) == false)
            {
                if (language != this.DefaultLanguage)
                {
                    Diagnostics.LogWarning("The localization database for culture '{0}' does not exist; switching to default language '{1}'...", language, this.DefaultLanguage);
                    language = this.DefaultLanguage;
                    baseDirectory = Cyrotor.Unity.Framework.Path.GetFullPath(System.IO.Path.Combine(this.LocalizationFolder, language));
                    if (Directory.Exists(baseDirectory) == false)
                    {
                        this.SetLastError(Manager.ErrorState.MissingResources, "The localization database for culture '{0}' does not exist.", language);
                        yield break;
                    }
                }
                else
                {
                    this.SetLastError(Manager.ErrorState.MissingResources, "The localization database for culture '{0}' does not exist.", language);
                    yield break;
                }
            }

            // We can now load the files from the right directory
            this.CurrentLanguage = language;
            // Only xml files directly inside the language folder are read; subfolders are not
            // searched. CurrentLanguage was set just before, so it already names the language
            // while the files are still loading.
            System.String[] enumerator = Directory.GetFiles(baseDirectory, "*.xml");
            for (int i = 0; i < enumerator.Length; i++)
            {
                var localizationFileName = enumerator[i];
                // Every file feeds the same database of LocalizationDatatableElement. Yielding
                // after each file spreads the loading over frames.
                Databases.LoadDatabase<LocalizationDatatableElement>(localizationFileName);
                yield return null;
            }

            // Fetched only after all files are loaded. Until then Localize sees null and returns
            // its fallback.
            this.LocalizationDatabase = Databases.GetDatabase<LocalizationDatatableElement>();
            // Registration comes last, so callers looking up the service find it only once the
            // texts are in place.
            Services.AddService<ILocalizationService>(this);
        }

        public string CurrentLanguage { get; private set; }

        public IDatabase<LocalizationDatatableElement> LocalizationDatabase { get; private set; }

        protected ISteamService SteamService { get; private set; }

        #region ILocalizationService implementation

        public StaticString Localize(string name)
        {
            if (this.LocalizationDatabase != null)
            {
                LocalizationDatatableElement localizationEntry;
                if (this.LocalizationDatabase.TryGetValue(name, out localizationEntry) == true)
                {
                    return localizationEntry.Value;
                }
            }

            // An unknown name, or a lookup before loading, yields StaticString.Empty rather than
            // null.
            return StaticString.Empty;
        }

        public StaticString Localize(string name, string defaultValue)
        {
            if (this.LocalizationDatabase != null)
            {
                LocalizationDatatableElement localizationEntry;
                if (this.LocalizationDatabase.TryGetValue(name, out localizationEntry) == true)
                {
                    return localizationEntry.Value;
                }
            }

            // On every miss the string fallback is wrapped in a new StaticString.
            return new StaticString(defaultValue);
        }

        public StaticString Localize(string name, StaticString defaultValue)
        {
            if (this.LocalizationDatabase != null)
            {
                LocalizationDatatableElement localizationEntry;
                if (this.LocalizationDatabase.TryGetValue(name, out localizationEntry) == true)
                {
                    return localizationEntry.Value;
                }
            }

            // The given fallback is returned as it is, so a null default yields null.
            return defaultValue;
        }

        public StaticString Localize(StaticString name)
        {
            if (this.LocalizationDatabase != null)
            {
                LocalizationDatatableElement localizationEntry;
                if (this.LocalizationDatabase.TryGetValue(name, out localizationEntry) == true)
                {
                    return localizationEntry.Value;
                }
            }

            return StaticString.Empty;
        }

        public StaticString Localize(StaticString name, string defaultValue)
        {
            if (this.LocalizationDatabase != null)
            {
                LocalizationDatatableElement localizationEntry;
                if (this.LocalizationDatabase.TryGetValue(name, out localizationEntry) == true)
                {
                    return localizationEntry.Value;
                }
            }

            return new StaticString(defaultValue);
        }

        public StaticString Localize(StaticString name, StaticString defaultValue)
        {
            if (this.LocalizationDatabase != null)
            {
                LocalizationDatatableElement localizationEntry;
                if (this.LocalizationDatabase.TryGetValue(name, out localizationEntry) == true)
                {
                    return localizationEntry.Value;
                }
            }

            return defaultValue;
        }

        #endregion
    }
}
