/*
 * Declares the step values for the iTunes install and repair flows and the handler type for
 * repair-step change events.
 */
using System.Windows;
using System.Windows.Threading;
using TunesCare.Manager;
using TunesCare.ViewModels;
using System.ServiceProcess;
using Microsoft.Win32;
using Microsoft.Expression.Drawing;
using Peldabex.UI.Presentation;
using Peldabex.Util;
using System.Windows.Controls;
using System.IO.Pipes;
using System.Xml.Serialization;
using DeviceService;
using WebLogWrapper;

namespace TunesCare.Helper
{
    //iTunes安装修复更新步骤
    public enum InstallItunesStep
    {
        //-------- 安装检测步骤 -----------
        None, //无
        /// <summary>
        /// None comes first; State_OK and State_Error are detection results, and the later values
        /// track download and install progress.
        /// </summary>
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

    /// <summary>
    /// Each repair stage comes in a deep and a normal variant: install, running, succeeded and
    /// failed.
    /// </summary>
    public enum RepairItunesStep
    {
        None,
        DeepRepairInstallItunes,
        RepairInstallItunes,
        DeepRepairing,
        Repairing,
        DeepRepairSucceed,
        RepairSucceed,
        DeepRepairFailed,
        RepairFailed,
    }

    /// <summary>
    /// Handler signature for repair-step notifications, passing the sender and a
    /// RepairStepChangeEventArgs.
    /// </summary>
    public delegate void RepairStepChangeEventHandle(object sender, RepairStepChangeEventArgs args);
}
