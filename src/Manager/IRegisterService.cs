/*
 * Registration contract: register with a name and code, check the registration file online or
 * offline, read the current state and details, and receive RegistionChangedEvent with the new
 * state.
 */
using Peldabex.Util;
using System.Security.Cryptography;
using System.Windows;
using TunesCare.Dialogs;
using log4net;

namespace TunesCare.Manager
{
    public delegate void RegistionChangedEventHandler(WebLogWrapper.RegistrationState state);

    public interface IRegisterService
    {
        //注册
        WebLogWrapper.RegistrationState Register(string name, string code);
        //检查注册文件
        WebLogWrapper.RegistrationState CheckRegFile();
        //检查注册文件，不联网
        WebLogWrapper.RegistrationState CheckRegFileWithoutNet();
         //获取当前状态
        WebLogWrapper.RegistrationState CurrentState { get; }
        //注册状态更改事件
        event RegistionChangedEventHandler RegistionChangedEvent;
        //获取注册信息
        RegistionInfo GetRegistionInfo();
    }
}
