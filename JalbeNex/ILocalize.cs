/*
 * Declares how callers read the current culture and apply a locale.
 */
using System.Globalization;

namespace JalbeNex
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale();
    }
}
