using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Localization
{
    /// <summary>
    /// Looks texts up by key in the current language; without a default, an unknown key answers
    /// StaticString.Empty.
    /// </summary>
    public interface ILocalizationService : IService
    {
        StaticString Localize(string name);

        StaticString Localize(string name, string defaultValue);

        StaticString Localize(string name, StaticString defaultValue);

        StaticString Localize(StaticString name);

        StaticString Localize(StaticString name, string defaultValue);

        StaticString Localize(StaticString name, StaticString defaultValue);
    }
}
