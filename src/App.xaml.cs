/*
 * Starts the application: it settles which process instance may run, installs process-wide
 * exception handlers, then loads logging, language strings, config and registration state before
 * the normal WPF startup continues. Each of the four exception handlers moves to the UI thread,
 * logs the exception, shows it in ExceptionDialog and ends the process with exit code 0. Any
 * unhandled failure after the handlers are registered therefore ends in the same log, dialog and
 * exit path.
 */
using System;
using System.IO;
using System.Windows;
using Peldabex.UI.Presentation;
using Peldabex.Util;
using System.Threading.Tasks;
using System.Diagnostics;
using TunesCare.Manager;
using TunesCare.Dialogs;
using TunesCare.Helper;
using System.Windows.Threading;

namespace TunesCare
{
    public partial class App : Application
    {

        protected override void OnStartup(StartupEventArgs e)
        {
            //检查是否有另一个应用程序实例正在运行
            Process runningInstance = MultProcessUtil.RunningInstance();
            // A found instance is dealt with unless the first argument is exactly "Restart". With
            // that argument this process starts beside the old one and leaves it running.
            if (runningInstance != null)
            {
                if (e.Args == null || e.Args.Length == 0 || !e.Args[0].Equals("Restart"))
                {
                    // When HandleRunningInstance returns true, this process exits at once.
                    // Otherwise the old process is killed and startup goes on here.
                    if (MultProcessUtil.HandleRunningInstance(runningInstance))
                    {
                        Environment.Exit(0);
                        return;
                    }
                    runningInstance.Kill();
                }
            }
            // The handlers go in before the remaining steps, so failures in logging, language,
            // config or registration setup reach them.
            RegisterGlobalExceptionHandling();
            DispatcherHelper.Initialize();
            //log4.net日志
            LogHelper.SetConfig();
            LanguageHelper.GetInstance().LoadLanguageFile(AppDomain.CurrentDomain.BaseDirectory + "Languages");
            ConfigManager.GetInstance().ReadConfig(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"));

            // A failure while creating the device manager is logged, and startup goes on
            // without it.
            try
            {
                DeviceManager.GetInstance();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }

            //首先检测注册文件
            RegisterService.GetInstance().CheckRegFileWithoutNet();
            //异步判断注册文件
            Task.Factory.StartNew(() =>
            {
                // Runs on a thread-pool task so startup does not wait for it. An exception thrown
                // here is not observed and can surface later through
                // TaskScheduler_UnobservedTaskException.
                RegisterService.GetInstance().CheckRegFile();
            });
            base.OnStartup(e);
        }

        private void RegisterGlobalExceptionHandling()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Current.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }
        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Unobserved task exceptions are reported off the UI thread, so the log, dialog and
            // exit are queued onto the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                LogHelper.WriteLog(e.Exception.Message, e.Exception);
                ExceptionDialog.ShowMessage(e.Exception.Message, e.Exception.StackTrace,Current.MainWindow);
                Environment.Exit(0);
            });
        }

        //UI线程外未处理异常
        // The handler waits for the UI thread to log and show the dialog, since the runtime ends
        // the process as soon as it returns.
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Current.Dispatcher.Invoke(() =>
            {
                LogHelper.WriteLog(e.ExceptionObject.ToString());
                ExceptionDialog.ShowMessage(e.ExceptionObject.ToString(), e.ExceptionObject.ToString(), Current.MainWindow);
                Environment.Exit(0);
            });
        }

        //处理UI线程的未处理异常
        void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                LogHelper.WriteLog(e.Exception.Message, e.Exception);
                ExceptionDialog.ShowMessage(e.Exception.Message, e.Exception.StackTrace, Current.MainWindow);
                e.Handled = true;
                Environment.Exit(0);
            });
        }

        //处理UI线程的未处理异常
        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                LogHelper.WriteLog(e.Exception.Message, e.Exception);
                ExceptionDialog.ShowMessage(e.Exception.Message, e.Exception.StackTrace, Current.MainWindow);
                e.Handled = true;
                Environment.Exit(0);
            });
        }
    }

}
