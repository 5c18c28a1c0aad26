/*
 * Lets the UI list the available languages and switch between them. LanguageViewModel exposes
 * LanguageHelper's language list. Its ChangeLanguageCommand passes the two-letter ISO code of a
 * CultureInfo parameter to LanguageHelper.ChangeLanguage and ignores any other parameter.
 */
using TunesCare.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;

namespace TunesCare.ViewModels
{
    public class changeLanguageCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            // The command is always enabled.
            return true;
        }

        /// <summary>
        /// Since CanExecute never changes, this class never raises this event.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (parameter != null)
            {
                if (parameter is System.Globalization.CultureInfo)
                {
                    // For example, a zh-CN culture is passed on as "zh".
                    LanguageHelper.GetInstance().ChangeLanguage((parameter as System.Globalization.CultureInfo).TwoLetterISOLanguageName);
                }
            }
        }
    }
    public class LanguageViewModel : ViewModelBase
    {
        List<LanguageInfo> infos;
        public List<LanguageInfo> Infos
        {
            get { return infos; }
            set
            {
                infos = value;
                RaisePropertyChanged("Infos");
            }
        }
        public changeLanguageCommand ChangeLanguageCommand
        {
            get
            {
                // Each read returns a new, stateless command.
                return new changeLanguageCommand();
            }
        }
        public LanguageViewModel()
        {
            infos = new List<LanguageInfo>();
            // This immediately replaces the empty list from the line above and raises
            // PropertyChanged.
            Infos = LanguageHelper.GetInstance().LanguageInfos;
        }
    }
}
