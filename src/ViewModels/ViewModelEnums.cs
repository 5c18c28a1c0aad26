/*
 * Status enums for view models: install steps for a component, progress of an update check and
 * download, and outcomes of one download.
 */
using Peldabex.UI.Presentation;
using System.Windows;
using TunesCare.Pages;
using System.Windows.Threading;
using DeviceService;
using TunesCare.Helper;
using System.Security.Cryptography;
using TunesCare.Dialogs;
using System.Windows.Interop;
using TunesCare.Manager;
using Peldabex.Util;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using WebLogWrapper;

namespace TunesCare.ViewModels
{
    /// <summary>
    /// The members match InstallItunesStep name for name and in the same order, so both enums share
    /// numeric values and a cast between them keeps each step's meaning.
    /// </summary>
    public enum InstallComponentStep
    {
        //-------- 安装检测步骤 -----------
        None, //无
        State_OK,      //已安装并且是最新版本
        State_Error,   //安装状态异常
        //-------- 安装更新iTunes步骤 -----------
        Downloading,        //iTunes下载中
        DownloadLowDisk,    //磁盘空间不足
        DownloadTimeOut,    //下载超时
        DownloadFinished,   //下载完成
        Installing,         //安装中
        InstallLowSysDisk,  //安装时系统磁盘空间不足
        InstallSucceed,     //安装成功
        InstallFailed,      //安装失败
    }

    //更新检查状态
    public enum UpdateStatues
    {
        /// <summary>
        /// Checking is 0, so a new UpdateStatues field starts there by default.
        /// </summary>
        Checking,
        NoNewVersion,
        HasNewVersion,
        Downloading,
        DownloadTimeOut,
        CancelDownload,
        DownloadComplete
    }
    public enum ICareFoneDownloadStatus
    {
        /// <summary>
        /// Downloading is 0 and the default; the other three members are download outcomes.
        /// </summary>
        Downloading,
        DownloadComplete,
        DownloadDefeated,
        DownloadCanceled
    }
}
