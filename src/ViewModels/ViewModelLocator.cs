/*
 * A process-wide singleton that hands out view models for binding. GetInstance creates the locator
 * once under double-checked locking. Language, InstallComponent and Update are each created on
 * first read and cached, with no lock. Downloading builds a new view model on every read.
 */
using System;

namespace TunesCare.ViewModels
{
    public class ViewModelLocator
    {
        static readonly object _lock = new object();
        static ViewModelLocator Instance;
        private ViewModelLocator()
        {
        }
        public static ViewModelLocator GetInstance()
        {
            if (Instance == null)//Double-Check Locking
            {
                lock (_lock)
                {
                    // The second check inside the lock means that two threads which both saw null
                    // still create only one locator.
                    if (Instance == null)
                    {
                        Instance = new ViewModelLocator();
                    }
                }
            }
            return Instance;
        }
        LanguageViewModel language;
        public LanguageViewModel Language
        {
            get { if (language == null) { language = new LanguageViewModel(); }  return language; }
        }
        InstallComponentViewModel installComponent;
        public InstallComponentViewModel InstallComponent
        {
            get
            {
                if (installComponent == null)
                {
                    installComponent = new InstallComponentViewModel();
                }
                return installComponent;
            }
        }
        UpdateViewModel update;
        public UpdateViewModel Update
        {
            get
            {
                if (update == null)
                {
                    update = new UpdateViewModel();
                }
                return update;
            }
        }
        ICareFoneDownloadViewModel downloading;
        public ICareFoneDownloadViewModel Downloading
        {
            get
            {
                // Each read replaces the field with a new view model, and its constructor calls
                // InitDownloader. Every read therefore sets up another downloader.
                downloading = new ICareFoneDownloadViewModel();
                return downloading;
            }
        }
    }
}
