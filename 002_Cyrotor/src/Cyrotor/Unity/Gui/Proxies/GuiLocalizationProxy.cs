/*
 * Answers the GUI's localization requests by passing each key to the localization service fetched
 * at construction, which must already be registered by then.
 */
using Cyrotor;
using Cyrotor.Unity.View;
using Cyrotor.Unity.Localization;

namespace Cyrotor.Unity.Gui.Proxies
{
    public class GuiLocalizationProxy : AgeLocalizer
    {
        private ILocalizationService localizationService;

        public GuiLocalizationProxy()
        {
            localizationService = Framework.Services.GetService<ILocalizationService>();
            Diagnostics.Assert(localizationService != null);
        }

        /// <summary>
        /// Localizes the specified key, or returns the key itself when no localization is found.
        /// </summary>
        public override void LocalizeString(string key, out string text)
        {
            text = localizationService.Localize(key, key);
        }

        public override string LocalizeString(string key)
        {
            // As with the out overload, an unknown key comes back unchanged as its own text.
            return localizationService.Localize(key, key);
        }

        public override string LocalizeStringDefaults(string key, string defaultValue)
        {
            // An unknown key yields defaultValue instead of the key.
            return localizationService.Localize(key, defaultValue);
        }
    }
}
