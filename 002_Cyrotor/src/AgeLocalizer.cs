/*
 * Pass-through localizer: each lookup hands back the key unchanged, or the supplied defaults, and
 * all three methods are virtual so a subclass can replace them.
 */
using System;

public class AgeLocalizer
{
    public static AgeLocalizer Instance;

    public virtual void LocalizeString(string key, out string text)
    {
        text = key;
    }

    public virtual string LocalizeString(string key)
    {
        return key;
    }

    public virtual string LocalizeStringDefaults(string key, string defaults)
    {
        // The key is ignored here, so the defaults text comes back even when key is null.
        return defaults;
    }

    public const Char LocalizationChar = '%';
}
