/*
 * Contract for loading a language file by path and raising an event when the language changes.
 */
using System;

namespace TunesCare.Helper
{
    public delegate void ChangeLanguageEventHandle(object sender, EventArgs args);

    public interface ILocalization
    {
        void LoadLanguageFile(string path);
        event ChangeLanguageEventHandle ChangeLanguageEvent;
    }
}
