/*
 * Code-behind for the main page, which shows whether a device is connected and drives the library
 * repair buttons from two event sources. The constructor subscribes to device-mode changes from
 * ReiBootWrapper and to repair-step changes from ItunesRepairHelper, and both handlers post their
 * work through DispatcherHelper.CheckBeginInvokeOnUI before touching controls. Device events
 * switch between a connected layout (stackPanel1/2, device name, connect storyboards) and a
 * no-device layout (usb image, disconnect storyboards), while the trust state shows a modal
 * TrustDialog kept in trustDialog until a later state closes it. The repair buttons only start
 * work in ItunesRepairHelper, whose step events then update the spinner, OK icon and button.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using TunesCare.Dialog;
using TunesCare.Dialogs;
using TunesCare.Helper;

using TunesCare.Manager;
using TunesCare.ViewModels;
using Peldabex.UI.Presentation;
using DeviceService;
using Microsoft.Win32;

namespace TunesCare.Pages
{
    /// <summary>
    /// page_main.xaml 的交互逻辑
    /// </summary>
    public partial class page_main : UserControl
    {
        /// <summary>
        /// 设备连接动画
        /// </summary>
        private Storyboard connectStoryboard;
        /// <summary>
        /// 设备断开动画
        /// </summary>
        private Storyboard disconnectStoryboard; 
        /// <summary>
        /// 设备连接完毕动画
        /// </summary>
        private Storyboard deviceConnectStoryboardBegin;
        /// <summary>
        /// 设备断开时动画
        /// </summary>
        private Storyboard deviceConnectStoryboardEnd;
        /// <summary>
        /// 未找到设备动画
        /// </summary>
        private Storyboard usbStoryboard;

        /// <summary>
        /// At most one dialog is held here; it is created on the first trust state and is closed
        /// and set to null whenever a device is found or lost.
        /// </summary>
        private TrustDialog trustDialog;

		public page_main()
		{
			this.InitializeComponent();
			// The device subscription sits in a try with an empty catch, so if the wrapper throws,
			// the page still builds and simply gets no device events; the repair subscription
			// below has no such guard.
			try
			{
				ReiBootWrapper.GetInstance().DeviceModeChangeEvent += new DeviceService.DeviceModeChangeEventHandle(Page_main_DeviceModePropertyChanged);
			}
			catch
			{ }

			ItunesRepairHelper.GetInstance().RepairStepChangeEvent += new RepairStepChangeEventHandle(Page_main_RepairStepChanged);

			//设备连接动画
			connectStoryboard = this.TryFindResource("ConnectedStoryboard") as Storyboard;
			//设备断开动画
			disconnectStoryboard = this.TryFindResource("DisconnectedStoryboard") as Storyboard;
			//设备连接完成动画
			deviceConnectStoryboardBegin = this.TryFindResource("DeviceConnectStoryboardBegin") as Storyboard;
			//设备断开动画
			deviceConnectStoryboardEnd = this.TryFindResource("DeviceConnectStoryboardEnd") as Storyboard;
			//未匹配到设备动画
			usbStoryboard = this.TryFindResource("USBStoryboard") as Storyboard;
			// usbStoryboard is used without a null check, unlike the other four storyboards, so
			// the USBStoryboard resource must be findable or the constructor throws
			// NullReferenceException.
			usbStoryboard.Begin();
		}



		/// <summary>
		/// 当修复步骤发生改变时 修改UI
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void Page_main_RepairStepChanged(object sender, RepairStepChangeEventArgs e)
        {
            // Each case posts its UI change to the dispatcher so the controls are touched on the
            // UI thread whichever thread raises the event; steps not listed reach default and
            // leave the UI unchanged.
            switch (e.currentStep)
            {
       
                // Both success cases end the same way (spinner stopped and hidden, OK icon shown,
                // button re-enabled) and differ only in the DataTemplate given to tb_FixiTunesLib.
                case RepairItunesStep.DeepRepairSucceed:
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            tb_FixiTunesLib.ContentTemplate = tb_FixiTunesLib.TryFindResource("fixSucceedInDeepModeTemplate") as DataTemplate;
                            ring_FixiTunes.IsActive = false;
                            ring_FixiTunes.Visibility = System.Windows.Visibility.Hidden;
                            icon_ok.Visibility = System.Windows.Visibility.Visible;
                            this.btn_fix_iTunes_lib.IsEnabled = true;
                        });
                    }
                    break;
                case RepairItunesStep.RepairSucceed:
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            tb_FixiTunesLib.ContentTemplate = tb_FixiTunesLib.TryFindResource("fixSucceedTemplate") as DataTemplate;
                            ring_FixiTunes.IsActive = false;
                            ring_FixiTunes.Visibility = System.Windows.Visibility.Hidden;
                            icon_ok.Visibility = System.Windows.Visibility.Visible;
                            this.btn_fix_iTunes_lib.IsEnabled = true;
                        });
                      
                    }
                    break;
                // Repairing and DeepRepairing show the same busy state: spinner active, OK icon
                // collapsed and btn_fix_iTunes_lib disabled, so a second repair cannot be started
                // from the button while one runs.
                case RepairItunesStep.Repairing:
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ring_FixiTunes.Visibility = System.Windows.Visibility.Visible;
                            ring_FixiTunes.IsActive = true;
                            icon_ok.Visibility = System.Windows.Visibility.Collapsed;
                            this.btn_fix_iTunes_lib.IsEnabled = false;
                            tb_FixiTunesLib.ContentTemplate = tb_FixiTunesLib.TryFindResource("repairingTemplate") as DataTemplate;
                        });
                    }
                    break;
                case RepairItunesStep.DeepRepairing:
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ring_FixiTunes.Visibility = System.Windows.Visibility.Visible;
                            ring_FixiTunes.IsActive = true;
                            icon_ok.Visibility = System.Windows.Visibility.Collapsed;
                            this.btn_fix_iTunes_lib.IsEnabled = false;
                            tb_FixiTunesLib.ContentTemplate = tb_FixiTunesLib.TryFindResource("repairingTemplate") as DataTemplate;
                        });
                    }
                    break;
                // A failed deep repair restores the idle controls with fixSucceedTemplate, like a
                // normal success, and then shows the messagebox_devicelocked string in a message
                // box owned by the main window.
                case RepairItunesStep.DeepRepairFailed:
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            tb_FixiTunesLib.ContentTemplate = tb_FixiTunesLib.TryFindResource("fixSucceedTemplate") as DataTemplate;

                            ring_FixiTunes.IsActive = false;
                            ring_FixiTunes.Visibility = System.Windows.Visibility.Hidden;
                            icon_ok.Visibility = System.Windows.Visibility.Visible;
                            this.btn_fix_iTunes_lib.IsEnabled = true;

                            MessageDialog.ShowMessageA(LanguageHelper.GetInstance().GetString("messagebox_devicelocked"),
                            Application.Current.MainWindow, MessageDialogType.None);
                        });
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// 当设备状态发生改变时 修改UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void Page_main_DeviceModePropertyChanged(object sender, DeviceModeChangedArgs e)
		{
			// The whole handler runs inside one dispatcher callback, and its three if blocks test
			// different states, so a single event normally drives just one of the layouts below.
			DispatcherHelper.CheckBeginInvokeOnUI(() =>
			{
				this.pop_cloud.Visibility = System.Windows.Visibility.Hidden;


				// In the trust state the repair button is disabled and noConnectTemplate shown. An
				// existing dialog is hidden first because WPF's ShowDialog throws on a window that
				// is already visible. ShowDialog then blocks this callback in a nested message
				// loop, so later device events can still run and close the dialog.
				if (e.State == DeviceState.kInTrustDialog)
				{
					this.icon_ok.Visibility = Visibility.Hidden;
					this.ring_FixiTunes.IsActive = false;
					this.tb_FixiTunesLib.ContentTemplate = this.tb_FixiTunesLib.TryFindResource("noConnectTemplate") as DataTemplate;
					this.btn_fix_iTunes_lib.IsEnabled = false;
					if (this.trustDialog == null)
					{
						// The main window becomes the owner and the dialog is centred on it,
						// keeping the modal dialog above the application window.
						this.trustDialog = new TrustDialog();
						this.trustDialog.Owner = Application.Current.MainWindow;
						this.trustDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

					}
					else
					{
						this.trustDialog.Hide();
					}
					this.trustDialog.ShowDialog();
				}
				// A raw state value of -1 is handled exactly like kNotDetected and resets the page
				// to the no-device layout.
				if (e.State == DeviceState.kNotDetected || (int)e.State == -1)
				{
					//当设备未连接时

					//复位图片状态
					this.icon_ok.Visibility = Visibility.Hidden;
					this.ring_FixiTunes.IsActive = false;
					this.ring_FixiTunes.Visibility = Visibility.Hidden;

					this.stackPanel1.Visibility = Visibility.Hidden;
					this.stackPanel2.Visibility = Visibility.Hidden;
					this.usb.Visibility = Visibility.Visible;
					// The two btn_icarefone layouts differ as follows. When either uninstall key
					// is found, the button is 40 high and collapsed, and NotifyContent gets a
					// bottom margin of 24. Otherwise the button is 88 high and visible, with a
					// bottom margin of 124. The same choice is repeated in every layout path in
					// this file.
					if (is_Icarefone_Install())
					{
						this.NotifyContent.Margin = new Thickness(250, 80, 130, 24);
						this.btn_icarefone.MinHeight = 40;
						this.btn_icarefone.Height = 40;
						this.btn_icarefone.Visibility = Visibility.Collapsed;
					}
					else
					{
						this.NotifyContent.Margin = new Thickness(250, 58, 130, 124);
						this.btn_icarefone.MinHeight = 88;
						this.btn_icarefone.Height = 88;
						this.btn_icarefone.Visibility = Visibility.Visible;
					}


					//执行动画 设备断开动画
					if (disconnectStoryboard != null)
					{
						disconnectStoryboard.Begin();
					}
					if (deviceConnectStoryboardEnd != null)
					{
						deviceConnectStoryboardEnd.Begin();
					}
					//关闭对话框
					if (this.trustDialog != null)
					{
						// A closed WPF window cannot be shown again, so the field is cleared and
						// the next trust state builds a new dialog instead of reusing this one.
						this.trustDialog.Close();
						this.trustDialog = null;
					}
					//禁用按钮
					this.tb_FixiTunesLib.ContentTemplate = this.tb_FixiTunesLib.TryFindResource("noConnectTemplate") as DataTemplate;
					this.btn_fix_iTunes_lib.IsEnabled = false;

					// Even when the event reports no device, DeviceList is scanned; if any listed
					// device is in normal or Wi-Fi mode, the connected layout is restored for the
					// first such device, so losing one device does not blank the page while
					// another remains. Any exception from the scan is swallowed and the no-device
					// layout set above stays.
					try
					{
						//获得设备列表
						List<DeviceContent> list = DeviceManager.GetInstance().DeviceList;

						//获得当前唯一设备
						foreach (DeviceContent content in list)
						{
							if (content.State == DeviceState.kNormalMode || content.State == DeviceState.kWiFiDeviceConnect)
							{
								//更新UI
								this.stackPanel1.Visibility = Visibility.Visible;
								this.stackPanel2.Visibility = Visibility.Visible;
								this.icon_ok.Visibility = Visibility.Collapsed;
								this.usb.Visibility = Visibility.Hidden;

								// The task only posts back to the dispatcher, so the registry
								// check and layout change still run on the UI thread, but after
								// the current callback has returned.
								Task.Factory.StartNew(() =>
								{
									DispatcherHelper.CheckBeginInvokeOnUI(() =>
									{
										if (is_Icarefone_Install())
										{
											this.NotifyContent.Margin = new Thickness(250, 80, 130, 24);
											this.btn_icarefone.MinHeight = 40;
											this.btn_icarefone.Height = 40;
											this.btn_icarefone.Visibility = Visibility.Collapsed;
										}
										else
										{
											this.NotifyContent.Margin = new Thickness(250, 58, 130, 124);
											this.btn_icarefone.MinHeight = 88;
											this.btn_icarefone.Height = 88;
											this.btn_icarefone.Visibility = Visibility.Visible;
										}
									});
								}
								);
								this.tb_device.Text = content.Info.DeviceName;

								//执行动画 设备连接动画
								if (connectStoryboard != null)
								{
									connectStoryboard.Begin();
								}
								if (deviceConnectStoryboardBegin != null)
								{
									deviceConnectStoryboardBegin.Begin();
								}
								//启用按钮
								this.tb_FixiTunesLib.ContentTemplate = this.tb_FixiTunesLib.TryFindResource("connectTemplate") as DataTemplate;
								this.btn_fix_iTunes_lib.IsEnabled = true;
								//关闭对话框
								if (this.trustDialog != null)
								{
									this.trustDialog.Close();
									this.trustDialog = null;
								}
								// return leaves the whole dispatcher lambda, not just the loop, so
								// later devices in the list are not examined and the connected
								// block below is skipped.
								return;

							}
						}
					}
					catch (Exception)
					{

					}

				}
				//如果设备已连接
				if (e.State == DeviceState.kNormalMode || e.State == DeviceState.kWiFiDeviceConnect)
				{
					//更新UI
					this.stackPanel1.Visibility = Visibility.Visible;
					this.stackPanel2.Visibility = Visibility.Visible;
					this.icon_ok.Visibility = Visibility.Collapsed;
					this.usb.Visibility = Visibility.Hidden;
					if (is_Icarefone_Install())
					{
						this.NotifyContent.Margin = new Thickness(250, 80, 130, 24);
						this.btn_icarefone.MinHeight = 40;
						this.btn_icarefone.Height = 40;
						this.btn_icarefone.Visibility = Visibility.Collapsed;
					}
					else
					{
						this.NotifyContent.Margin = new Thickness(250, 58, 130, 124);
						this.btn_icarefone.MinHeight = 88;
						this.btn_icarefone.Height = 88;
						this.btn_icarefone.Visibility = Visibility.Visible;
					}
					// Here the device name comes from the event's own Info, whereas the list-scan
					// paths take it from the matching DeviceContent.
					this.tb_device.Text = e.Info.DeviceName;

					//执行动画 设备连接动画
					if (connectStoryboard != null)
					{
						connectStoryboard.Begin();
					}
					if (deviceConnectStoryboardBegin != null)
					{
						deviceConnectStoryboardBegin.Begin();
					}
					//启用按钮
					this.tb_FixiTunesLib.ContentTemplate = this.tb_FixiTunesLib.TryFindResource("connectTemplate") as DataTemplate;
					this.btn_fix_iTunes_lib.IsEnabled = true;
					//关闭对话框
					if (this.trustDialog != null)
					{
						this.trustDialog.Close();
						this.trustDialog = null;
					}

				}
			});
		}

		/// <summary>
		/// 当点击了深层修复按钮后触发
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void link_Deeprepair_Click(object sender, RoutedEventArgs e)
		{
			// Only starts a deep repair; progress and outcome come back through
			// RepairStepChangeEvent into Page_main_RepairStepChanged.
			ItunesRepairHelper.GetInstance().DeepRepair();
		}

		/// <summary>
		/// 进入iCaerfone界面
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_icarefone_Click(object sender, RoutedEventArgs e)
		{
			// Navigation happens first; the web-log write goes to a background task whose
			// exceptions are caught there, so a logging failure does not reach this click handler.
			NavigationCommands.GoToPage.Execute("/Pages/page_icarefone.xaml", null);
			Task.Factory.StartNew(() =>
																{
																	try
																	{
																		LogHelper.WriteWebLog(WebLogWrapper.UserOperation.uop_dlg_GotoFixSysFailed, "");
																	}
																	catch { }
																});
		}

		/// <summary>
		/// 当页面加载完成时
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Frame_main_Loaded(object sender, RoutedEventArgs e)
		{
			// Each load resets the page to an idle state: spinner, help panel and OK icon hidden,
			// and pop_cloud shown only when InstallComponent.IsNeedInstall returns true.
			this.ring_FixiTunes.Visibility = Visibility.Hidden;
			this.ring_FixiTunes.IsActive = false;
			this.PART_NotifyContent.Visibility = Visibility.Hidden;
			if (ViewModelLocator.GetInstance().InstallComponent.IsNeedInstall())
			{
				this.pop_cloud.Visibility = Visibility.Visible;
			}
			//复位图片状态
			this.icon_ok.Visibility = Visibility.Hidden;
			// Scanning the current DeviceList lets a device already known to DeviceManager at load
			// time show the connected layout without waiting for a change event. The first device
			// in normal or Wi-Fi mode wins, and return skips the no-device layout below.
			try
			{
				//获得设备列表
				List<DeviceContent> list = DeviceManager.GetInstance().DeviceList;

				//获得当前唯一设备
				foreach (DeviceContent content in list)
				{
					if (content.State == DeviceState.kNormalMode || content.State == DeviceState.kWiFiDeviceConnect)
					{
						//更新UI
						this.stackPanel1.Visibility = Visibility.Visible;
						this.stackPanel2.Visibility = Visibility.Visible;
						this.icon_ok.Visibility = Visibility.Collapsed;
						this.usb.Visibility = Visibility.Hidden;
						Task.Factory.StartNew(() =>
						{
							DispatcherHelper.CheckBeginInvokeOnUI(() =>
							{
								if (is_Icarefone_Install())
								{
									this.NotifyContent.Margin = new Thickness(250, 80, 130, 24);
									this.btn_icarefone.MinHeight = 40;
									this.btn_icarefone.Height = 40;
									this.btn_icarefone.Visibility = Visibility.Collapsed;
								}
								else
								{
									this.NotifyContent.Margin = new Thickness(250, 58, 130, 124);
									this.btn_icarefone.MinHeight = 88;
									this.btn_icarefone.Height = 88;
									this.btn_icarefone.Visibility = Visibility.Visible;
								}
							});
						}
						);
						this.tb_device.Text = content.Info.DeviceName;

						//执行动画 设备连接动画
						if (connectStoryboard != null)
						{
							connectStoryboard.Begin();
						}
						if (deviceConnectStoryboardBegin != null)
						{
							deviceConnectStoryboardBegin.Begin();
						}
						//启用按钮
						this.tb_FixiTunesLib.ContentTemplate = this.tb_FixiTunesLib.TryFindResource("connectTemplate") as DataTemplate;
						this.btn_fix_iTunes_lib.IsEnabled = true;
						//关闭对话框
						if (this.trustDialog != null)
						{
							this.trustDialog.Close();
							this.trustDialog = null;
						}
						return;

					}
				}
			}
			catch (Exception)
			{
			}
			// Reached when no listed device is in normal or Wi-Fi mode, when the list is empty, or
			// when reading it throws, since the empty catch above sends any error here.
			this.stackPanel1.Visibility = Visibility.Hidden;
			this.stackPanel2.Visibility = Visibility.Hidden;
			this.usb.Visibility = Visibility.Visible;
			if (is_Icarefone_Install())
			{
				this.NotifyContent.Margin = new Thickness(250, 80, 130, 24);
				this.btn_icarefone.MinHeight = 40;
				this.btn_icarefone.Height = 40;
				this.btn_icarefone.Visibility = Visibility.Collapsed;
			}
			else
			{
				this.NotifyContent.Margin = new Thickness(250, 58, 130, 124);
				this.btn_icarefone.MinHeight = 88;
				this.btn_icarefone.Height = 88;
				this.btn_icarefone.Visibility = Visibility.Visible;
			}
			this.stackPanel2.Visibility = Visibility.Hidden;
		}


		/// <summary>
		/// 当点击修复iTunes按钮后触发
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_fix_iTunes_lib_Click(object sender, RoutedEventArgs e)
		{
			// As with DeepRepair, the result arrives through RepairStepChangeEvent; the Repairing
			// step disables this button until a later step re-enables it.
			ItunesRepairHelper.GetInstance().Repair();
		}

		/// <summary>
		/// Swaps the pop_cloud overlay for the PART_NotifyContent help panel;
		/// btn_closeiTunesNotifyDialog_Click hides the panel again without bringing pop_cloud back.
		/// </summary>
		private void btn_help_Click(object sender, RoutedEventArgs e)
		{
			this.pop_cloud.Visibility = Visibility.Hidden;
			this.PART_NotifyContent.Visibility = Visibility.Visible;
		}
		private void btn_closeiTunesNotifyDialog_Click(object sender, RoutedEventArgs e)
		{
			this.PART_NotifyContent.Visibility = Visibility.Hidden;
		}
		private bool is_Icarefone_Install()
		{
			// Reads the UninstallString value under two HKLM Uninstall keys; the method returns
			// false only when both reads return an empty string, and true otherwise.
			string iCareFoneKeyPath = "SoftWare\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\iCareFone";
			string iCareFoneFullNameKeyPath = "SoftWare\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Tenorshare iCareFone";
			string Detect_Value_Name = "UninstallString";
			string output1 = Peldabex.Util.RegistryHelper.GetRegistryData(Registry.LocalMachine, iCareFoneKeyPath, Detect_Value_Name);

			string output2 = Peldabex.Util.RegistryHelper.GetRegistryData(Registry.LocalMachine, iCareFoneFullNameKeyPath, Detect_Value_Name);
			if ((output1 == "") && (output2 == ""))
				return false;

			return true;
		}

		private void btn_repair_iTunes_Click(object sender, RoutedEventArgs e)
		{
			// Only a registration state other than No (registered) gets the register prompt; a
			// registered licence instead logs the step and goes to the install-iTunes page
			// without asking.
			bool isUnreg = RegisterService.GetInstance().CurrentState == WebLogWrapper.RegistrationState.No;
			//弹出是否注册
			if (!isUnreg && NotifyRegisterDialog.Show(Application.Current.MainWindow) == MessageBoxResult.Yes)
			{
				// When the state is not No, the click ends after this optional register dialog;
				// nothing below runs, whatever the user answers.
				RegisterDialog.ShowRegisterDialog();
			}

			//转到下个界面
			if (isUnreg)
			{
				// The log write runs on a background task with its exceptions swallowed, so
				// navigation to the install page does not wait for it or fail because of it.
				Task.Factory.StartNew(() =>
				{
					try
					{
						LogHelper.WriteWebLog(WebLogWrapper.UserOperation.uop_dlg_GotoInstallItunes, null);
					}
					catch { }
				});

				NavigationCommands.GoToPage.Execute("Pages/page_installitunes.xaml", null);
			}
		}
    }
}
