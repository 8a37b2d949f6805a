/*
 * Runs a step-by-step firmware update for tracked devices on two paths. The CV1 path is driven by
 * ValrevioManager through UImsgShow. The NH15 path is driven by native callbacks registered in
 * Window_Loaded: MsgFunc takes HID and upgrade results, DesFunc takes DFU device names. The fields
 * setup (current step 0 to 3), update (which device kind to flash), finish and finishok (update in
 * progress) and superMode decide what UpdateUI shows, and UpdateUI hides every panel before
 * showing one state. Button_Click starts an update, background threads poll flags with 3 s, 20 s
 * and about 50 s timeouts, and NEXT_Click moves to the next step.
 */
using log4net;
using Microsoft.Win32;
using GALDANIA.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using static GALDANIA.DLLManager;

namespace GALDANIA
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Current wizard step. NEXT_Click cycles it 0, 1, 2, 3, 0. Outside super mode it decides
        /// which device is accepted: step 0 the headset, step 1 the base station, steps 2 and 3 a
        /// controller. Step 3 is the last one and shows a close button instead of Next.
        /// </summary>
        public int setup = 0;
        /// <summary>
        /// Last name reported by DesFunc. SearchDFU passes it to DFUTYPE once enterdfu is set.
        /// </summary>
        public string dfuDeviceName = "";
        /// <summary>
        /// Waits for the device to appear in DFU mode after Button_Click. CloseALL aborts it if it
        /// is still set.
        /// </summary>
        private Thread searchDFU;
        /// <summary>
        /// Set by DesFunc when a DFU name arrives while finishok is false, meaning an update was
        /// started. SearchDFU polls it; Button_Click and ConnectVALREVIODevice clear it.
        /// </summary>
        private bool enterdfu = false;
        /// <summary>
        /// Fake progress thread started by UpdateVALREVIO. Upgrade results in MsgFunc and CloseALL
        /// abort it.
        /// </summary>
        private Thread updateFilter;
        /// <summary>
        /// Held in fields so the delegates handed to the native register calls stay referenced
        /// while the window lives.
        /// </summary>
        private DeviceTypeCallBack dtCallBack;
        private MsgTypeCallBack mtCallBack;

        /// <summary>
        /// CV1 device kind from UImsgShow message 1: 1 base station, 2 headset, 3 controller, as
        /// CV1_Connected compares them. Any non-zero value sends Button_Click down the CV1 path.
        /// Finish, disconnect and failure reset it to 0.
        /// </summary>
        private int CV1_deviceType = 0;
        /// <summary>
        /// Device kind that came with the version (message 2). Only CV1_Connected_All reads it,
        /// where it picks one of four slots: 1 base, 2 head, 3 left hand, 4 right hand.
        /// </summary>
        private int CV1_deviceTypeAny = 0;
        /// <summary>
        /// True from UImsgShow message 1 until any later message. UpdateWaitVersion polls it.
        /// </summary>
        private bool waitVersion = false;
        /// <summary>
        /// What Button_Click flashes on the NH15 path. 0 is nothing chosen, 1 a device connected
        /// over HID (EnterDFU is called), 2 headset, 3 controller, 4 base station already in DFU
        /// mode. SetConnected also uses it to pick texts and version limits.
        /// </summary>
        private int update = 0;
        /// <summary>
        /// Written by GetNOLOdevice with the raw DFU name. DFUTYPE uses its own local of the same
        /// name.
        /// </summary>
        public string dfuname = "";
        /// <summary>
        /// Passed by reference to the native GD and ST upgrade calls.
        /// </summary>
        public float filter = 0f;
        /// <summary>
        /// finish is false only while an NH15 update is awaiting its result. finishok stays false
        /// from Button_Click until a failure, a timeout or NEXT_Click. So after a success, finish
        /// is true and finishok is false, the state ConnectVALREVIODevice checks for.
        /// </summary>
        bool finish = true;
        bool finishok = true;
        /// <summary>
        /// Its UImsg event is subscribed in the constructor, and it is started in Window_Loaded,
        /// NEXT_Click and Button_Click_4.
        /// </summary>
        ValrevioManager m_ValrevioMan = new ValrevioManager();
        /// <summary>
        /// One value per screen. UpdateUI maps each value to exactly one setter.
        /// </summary>
        public enum ProcessState
        {
            WaitForDevice,          //等待设备
            Connected,              //设备连接
            Updating,               //正在升级中
            UpdateSuccess,          //升级成功
            UpdateFail,              //升级失败
            /// <summary>
            /// CV1 values: a single CV1 device matching the step (CV1_Connected), the four-device
            /// overview (CV1_Connected_All), and the CV1 success panel.
            /// </summary>
            CV1_ConnectedSigle,
            CV1_ConnectedAll,
            CV1_UpdateSuccess,
            /// <summary>
            /// Shows the panel where the user picks headset, controller or base by radio button.
            /// DesFunc uses it in super mode when a DFU name carries no device digit.
            /// </summary>
            STMicroelectronics
        }

        private log4net.ILog logger = LogManager.GetLogger(typeof(MainWindow));

        /// <summary>
        /// Device being flashed, set by GetNOLOdevice: 1 headset, 2 base station, 3 controller.
        /// SetUpdateFail uses it in super mode to pick the recovery animation.
        /// </summary>
        int currentUpdateDevice = 0;


        /// <summary>
        /// Version text from ValrevioManager. Empty means unknown; otherwise CV1_Connected and
        /// CV1_Connected_All read it with float.Parse.
        /// </summary>
        private string CV1_version = "";
        /// <summary>
        /// Ten-second "device not found" timer. SetWaitForDeviceUI starts it and every UpdateUI
        /// call stops it, so it only counts while the waiting panel is up.
        /// </summary>
        System.Timers.Timer t = new System.Timers.Timer(10000);

        /// <summary>
        /// Set after a successful update when the device for the next step reconnects over HID.
        /// NEXT_Click then goes straight to Connected and clears it.
        /// </summary>
        bool finishnofinishok = false;
         /// <summary>
         /// ！！！！！！！！！！！超级升级模式
         /// </summary>
        bool superMode = false;

       /// <summary>
       /// False from the start of an NH15 update until NoNeedUpdate runs, or until a "no DFU" name
       /// arrives while the success panel is visible. While false, NEXT_Click shows the DFU_OUT
       /// dialog instead of moving on.
       /// </summary>
       public bool DFUOUT = true;

        public MainWindow()
        {
            // Only wires events here. Devices, callbacks and the timer start in Window_Loaded,
            // once the window exists.
            InitializeComponent();


            // A Popup keeps its screen position when its owner moves, so it is repositioned on
            // every window move.
            this.LocationChanged += RuntimePopup_LocationChanged;

            // UImsgShow does its own Dispatcher calls, so the event may be raised from any thread.
            m_ValrevioMan.UImsg += UImsgShow;
            
        }
    
        /// <summary>
        /// Calls the non-public Popup.UpdatePosition through reflection to move Pop along with the
        /// window. Any failure, such as the method not being found, is swallowed and leaves the
        /// popup where it is.
        /// </summary>
        private void RuntimePopup_LocationChanged(object sender, EventArgs e)
        {
            try
            {
                typeof(System.Windows.Controls.Primitives.Popup)
                         .GetMethod("UpdatePosition", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                         .Invoke(Pop, null);
            }
            catch (Exception ex)
            {
                
            }
        }

        #region//客户端无框架
        private void BtnPop_Click(object sender, RoutedEventArgs e)
        {
            // Pop is repositioned later by RuntimePopup_LocationChanged.
            Pop.IsOpen = true;
        }

        /// <summary>
        /// Lets the borderless window be dragged. DragMove is called only while the left button is
        /// down, because WPF throws otherwise.
        /// </summary>
        private void OnMouseMoveWindow(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void OnMinSizeClicked(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void OnCloseBtnClicked(object sender, RoutedEventArgs e)
        {
            // Shuts down native searches and threads, then ends the process.
            CloseALL();
        }
        #endregion

        /// <summary>
        /// Status from ValrevioManager for the CV1 Pro devices. make 1 means connected without a
        /// version, 2 version read, 3 progress percent, 4 update finished, 5 disconnected, 6
        /// failed.
        /// </summary>
        private void UImsgShow(int make,float CV1_percent1,string CV1_version1, int CV1_deviceType1)
        {
            switch (make)
            {
                // A connection without a version. The version is cleared so CV1_Connected shows
                // "unknown" if none arrives, and UpdateWaitVersion falls back to CV1_Connect after
                // about 3 s.
                case 1:
                    CV1_version = "";
                    CV1_deviceType = CV1_deviceType1;
                    waitVersion = true;
                    UpdateWaitVersion();
                    logger.Info("UI设备已连接等待获取版本号显示");
                    break;
                // The kind sent with the version goes to CV1_deviceTypeAny only. CV1_Connect still
                // decides by the kind from message 1.
                case 2:
                    waitVersion = false;
                    CV1_version = CV1_version1;
                    CV1_deviceTypeAny = CV1_deviceType1;
                     CV1_Connect();
                    logger.Info("UI设备已连接获取到版本号显示");
                    break;
                // The percent is written to the bar as is, so 0 to 100 is expected, the same scale
                // UpdateFilter uses.
                case 3:
                    waitVersion = false;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                       updateProgress.Value = CV1_percent1;
                    }));
                    break;
                // Clearing CV1_deviceType returns Button_Click to the NH15 path. For a wireless
                // upgrade the panels stay as they are; otherwise the manager is stopped and the
                // CV1 success panel shown.
                case 4:
                    logger.Info("UI更新完成界面");
                    waitVersion = false;
                    CV1_deviceType = 0;
                    if (!m_ValrevioMan.WirelessUpgrade)
                    {
                        m_ValrevioMan.StopValrevioDevice();
                        UpdateUI(ProcessState.CV1_UpdateSuccess);
                    }
                    
                    break;
                case 5:
                    logger.Info("UI设备断开显示搜索等待页面");
                    waitVersion = false;
                    CV1_deviceType = 0;
                    UpdateUI(ProcessState.WaitForDevice);
                    break;
                // The failure dialog runs modally on the UI thread, and this handler waits for it.
                // Only a true result returns to the waiting panel; a false one leaves the current
                // panels showing.
                case 6:
                    logger.Info("UI显示升级失败");
                    CV1_deviceType = 0;
                    waitVersion = false;
                    bool RESULT = false;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        
                        CV1_Fail CV1_Fail = new CV1_Fail();
                        RESULT = CV1_Fail.ShowDialog().Value;
                    }));
                    if(RESULT)
                    {
                        UpdateUI(ProcessState.WaitForDevice);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs a watcher on a thread-pool thread through Action.BeginInvoke; its callback does
        /// nothing. The loop checks waitVersion once a second. If nothing clears it, the third pass
        /// reaches 3000 ms and calls CV1_Connect, which shows the device with an unknown version.
        /// Any later UImsg message clears waitVersion and ends the loop first.
        /// </summary>
        private void UpdateWaitVersion()
        {

            var action = new Action(() =>
            {
                int time = 0;
                while (waitVersion)
                {
                    Thread.Sleep(1000);
                    time = time + 1000;
                    logger.Info("UI未获取到版本号");
                    if (time >= 3000)
                    {
                       
                        logger.Info("UI3s后未获取到版本号显示连接");
                        CV1_Connect();
                        break;
                    }
                }
            });
            action.BeginInvoke(a => {
                return;
            }, "");
        }

        /// <summary>
        /// Moves to the single-device CV1 panel only when the CV1 kind fits. In super mode kinds 1
        /// to 3 all fit. Otherwise step 0 needs 2 (head), step 1 needs 1 (base), and steps 2 and 3
        /// need 3 (controller). Anything else leaves the screen unchanged.
        /// </summary>
        private void CV1_Connect()
        {
            if (superMode)
            {
                //升级CV1Pro基站、手柄、头盔
                switch (CV1_deviceType)
                {
                    case 1:
                        UpdateUI(ProcessState.CV1_ConnectedSigle);
                        break;
                    case 2:
                        UpdateUI(ProcessState.CV1_ConnectedSigle);
                        break;
                    case 3:
                        UpdateUI(ProcessState.CV1_ConnectedSigle);
                        break;
                }
            }
            else
            {
                // The checks are independent ifs, but each needs a different setup value, so at
                // most one matches.
                if(setup == 0 && CV1_deviceType == 2 )
                {
                    UpdateUI(ProcessState.CV1_ConnectedSigle);
                }
                if (setup == 1 && CV1_deviceType == 1)
                {
                    UpdateUI(ProcessState.CV1_ConnectedSigle);
                }
                if ((setup == 2 || setup == 3))
                {
                    if(CV1_deviceType == 3)
                    {
                        UpdateUI(ProcessState.CV1_ConnectedSigle);
                    }
                }
            }

        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the seven "latest version" limits from app settings. A missing key gives 0
                // through Convert.ToSingle(null) and does not reach the catch. Text that fails to
                // parse sends all seven to the defaults below, including ones already read.
                GlobalManagercs.T2_late_hmd =Convert.ToSingle(System.Configuration.ConfigurationManager.AppSettings["T2_late_hmd"]);
                GlobalManagercs.T2PRO_late_hmd =Convert.ToSingle(System.Configuration.ConfigurationManager.AppSettings["T2PRO_late_hmd"]);
                GlobalManagercs.T2PRO_late_controller =Convert.ToSingle( System.Configuration.ConfigurationManager.AppSettings["T2PRO_late_controller"]);
                GlobalManagercs.T2_BASE_Version = Convert.ToSingle(System.Configuration.ConfigurationManager.AppSettings["T2_BASE_Version"]);
                GlobalManagercs.CV1_head = Convert.ToSingle(System.Configuration.ConfigurationManager.AppSettings["CV1_head"]);
                GlobalManagercs.CV1_controller = Convert.ToSingle(System.Configuration.ConfigurationManager.AppSettings["CV1_controller"]);
                GlobalManagercs.CV1_basestation = Convert.ToSingle(System.Configuration.ConfigurationManager.AppSettings["CV1_basestation"]);
            }
            catch (Exception ex)
            {
                GlobalManagercs.T2_late_hmd = 1.4f;
                GlobalManagercs.T2PRO_late_hmd = 2.4f;
                GlobalManagercs.T2PRO_late_controller = 2.5f;
                GlobalManagercs.T2_BASE_Version = 3.2f;
                GlobalManagercs.CV1_head = 1.6f;
                GlobalManagercs.CV1_controller = 2f;
                GlobalManagercs.CV1_basestation = 1.3f;
            }

            // Elapsed runs on a thread-pool thread, which is why theout goes through the
            // Dispatcher. With AutoReset the message is repeated every 10 s while the timer runs.
            t.Elapsed += new System.Timers.ElapsedEventHandler(theout);  //到达时间的时候执行事件；   
            t.AutoReset = true;   //设置是执行一次（false）还是一直执行(true)；   

            // Showing the waiting panel first also starts the not-found timer, before device
            // managers and native searches begin reporting.
            UpdateUI(ProcessState.WaitForDevice);
            m_ValrevioMan.StartValrevioDevice();
            NativeInterfaces.EnableBlur(this);
            // Starts the refresh-icon spin animation if the resource exists.
            Storyboard s = this.RefreshDisConBtn.FindResource("StoryRefreshRotate") as Storyboard;
            if (s != null)
            {
                s.Begin();
            }
            //注册回调函数
            try
            {
                // Callbacks are registered before the searches start, so the handlers are in place
                // when results come in. A failure in any of these calls skips the rest and is only
                // logged.
                dtCallBack = DesFunc;
                mtCallBack = MsgFunc;
                RegisterMsgFuncCallBack(mtCallBack);
                RegisterDeviceTypeCallBack(dtCallBack);
                search_Valrevio_Device();
                SearchGDDFU();
                SearchSTDFU();
            }
            catch (Exception ex)
            {
                logger.Info("regist callback fail with error:" + ex.Message);
            }

            // Ticks the language radio button that matches the saved setting. Any other value
            // leaves all three unticked.
            if (Properties.Settings.Default.language == "Japan")
            {
                japan.IsChecked = true;
            }
            if (Properties.Settings.Default.language == "Chinese")
            {
                zhong.IsChecked = true;
            }
            if (Properties.Settings.Default.language == "English")
            {
                english.IsChecked = true;
            }

            // Needs the window's HwndSource, which exists once the window is loaded.
            EnableWndProc();
            // Copies the bundled OBTAVEX folder into local application data on every start.
            CopyDir(AppDomain.CurrentDomain.BaseDirectory + "\\OBTAVEX\\", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\OBTAVEX\\Download\\");

        }
        /// <summary>
        /// If the waiting panel is still visible after 10 s, the spinning refresh button is swapped
        /// for the "Notfind" text and the Msgbtn retry button. Msgbtn_Click returns to waiting,
        /// which starts the timer again.
        /// </summary>
        public void theout(object source, ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (this.WaitForDevice.Visibility == Visibility.Visible)
                {
                    this.RefreshDisConBtn.Visibility = Visibility.Hidden;
                    this.Msg.SetResourceReference(TextBlock.TextProperty, "Notfind");

                    this.Msgbtn.Visibility = Visibility.Visible;
                }
            }));
        }
        /// <summary>
        /// Copies a folder tree recursively and overwrites existing files. Any exception stops the
        /// whole copy at that point and is only logged; files copied before it stay.
        /// </summary>
        private void CopyDir(string srcPath, string aimPath)
        {
            try
            {
                // 检查目标目录是否以目录分割字符结束如果不是则添加之
                if (aimPath[aimPath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                    aimPath += System.IO.Path.DirectorySeparatorChar;
                // 判断目标目录是否存在如果不存在则新建之
                if (!System.IO.Directory.Exists(aimPath))
                    System.IO.Directory.CreateDirectory(aimPath);
                // 得到源目录的文件列表，该里面是包含文件以及目录路径的一个数组
                string[] fileList = System.IO.Directory.GetFileSystemEntries(srcPath);
                //遍历所有的文件和目录
                foreach (string file in fileList)
                {
                    //先当作目录处理如果存在这个目录就递归Copy该目录下面的文件

                    if (System.IO.Directory.Exists(file))
                        CopyDir(file, aimPath + System.IO.Path.GetFileName(file));
                    //否则直接Copy文件
                    else
                        System.IO.File.Copy(file, aimPath + System.IO.Path.GetFileName(file), true);
                }
            }
            catch (Exception ex)
            {
                // A missing source folder ends up here too.
                logger.Info(ex.Message);
            }
        }



        /// <summary>
        /// Native callback for HID connection and upgrade results. The three result cases act only
        /// while finish is false, so a repeated or late result after the update has ended is
        /// ignored. Each one stops the progress thread, sets finish and calls SuccessOver before
        /// changing screens.
        /// </summary>
        private void MsgFunc(MsgType type)
        {
            logger.Info("update process：" + type.ToString());
            Console.WriteLine("hid回调" + type.ToString());
            switch (type)
            {
                case MsgType.ConnectHidDevice:
                    ConnectVALREVIODevice();
                    break;
                case MsgType.DisConnectHidDevice:
                    DisConnectVALREVIODevice();
                    break;
                case MsgType.UpgradeFail:
                    if (!finish)
                    {
                        if (updateFilter != null)
                        {
                            logger.Info("progress stop loading！");
                            updateFilter.Abort();
                        }
                        logger.Info   ("==========MsgType.UpgradeFail");
                        // UpgradeFail leaves finishok false here; SetUpdateFail, reached through
                        // UpdateUI, sets both flags true.
                        finish = true;
                        SuccessOver();
                        UpdateUI(ProcessState.UpdateFail);
                    }
                    break;
                case MsgType.UpgradeSuccess:
                    if (!finish)
                    {
                        if (updateFilter != null)
                        {
                            logger.Info("progress stop loading！");
                            updateFilter.Abort();
                        }
                        finish = true;
                        SuccessOver();
                        
                        // Fills the bar and pauses 500 ms so the full bar is visible before the
                        // success panel replaces it. finishok stays false so ConnectVALREVIODevice
                        // can spot the next step's device.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            updateProgress.Value = 100;
                        }));
                        Thread.Sleep(500);
                        UpdateUI(ProcessState.UpdateSuccess);
                    }
                    break;
                case MsgType.ReadDfuFileFail:
                    if (!finish)
                    {
                        if (updateFilter != null)
                        {
                            logger.Info("progress stop loading！");
                            updateFilter.Abort();
                        }
                        logger.Info("==========MsgType.ReadDfuFileFail");
                        finish = true;
                        SuccessOver();
                        UpdateUI(ProcessState.UpdateFail);
                    }
                    break;
                case MsgType.EnterDfuFail:
                    break;
                case MsgType.EnterDfuSuccess:
                    break;
                case MsgType.OptionBytes:
                    break;
                case MsgType.Erase:
                    break;
                case MsgType.MutipleDevice:
                    break;
            }
        }

        /// <summary>
        /// Native callback with an ANSI DFU device name. The two special names are handled as the
        /// DFU device being gone: failure if an update is pending, otherwise the disconnect path.
        /// Any other name either starts a connection screen (no update pending) or marks that the
        /// device has entered DFU mode.
        /// </summary>
        private void DesFunc(IntPtr sptr)
        {
            string str = Marshal.PtrToStringAnsi(sptr);
            Console.WriteLine(str);
            logger.Info("获取到DFU名称" + str);
            dfuDeviceName = str;
            if (str == "NOSTDFU" || str == "NOGDDFU")
            {
                // A "no DFU" name while the success panel is visible means the device has left DFU
                // mode, so NEXT_Click no longer needs the DFU_OUT dialog.
                if (this.UpdateSuccess.Visibility == Visibility.Visible)
                {
                    DFUOUT = true;
                }
                // finish false means an update is running, so losing the DFU device fails it.
                if (!finish)
                {
                    finish = true;
                    finishok = true;
                    SuccessOver();
                    UpdateUI(ProcessState.UpdateFail);
                }
                else
                {
                    DisConnectVALREVIODevice();
                }
            }
            else
            {
                // No update pending. The character at index 3, right after a "GD_" or "ST_"
                // prefix, picks the device. For example "GD_1…" gives "1", which is accepted in
                // super mode or at step 0 and sets update to 2 (headset). A digit that does not
                // fit the step leaves the screen unchanged.
                if (finishok)
                {
                    string device = "";
                    if (dfuDeviceName.Contains("GD_"))
                    {
                        device = dfuDeviceName.Substring(3, 1);
                    }
                    else if (dfuDeviceName.Contains("ST_"))
                    {
                        device = dfuDeviceName.Substring(3, 1);
                    }


                    if (device.Trim() != "")
                    {
                        if (device.Trim() == "4")
                        {
                            if (superMode || setup == 1)
                            {
                                update = 4;
                                UpdateUI(ProcessState.Connected);

                            }
                        }
                        else if (device.Trim() == "1")
                        {

                            if (superMode || setup == 0)
                            {
                                update = 2;
                                UpdateUI(ProcessState.Connected);
                            }
                        }
                        else if (device.Trim() == "2" || device.Trim() == "3")
                        {
                            if (superMode || setup == 2 || setup == 3)
                            {
                                update = 3;
                                UpdateUI(ProcessState.Connected);
                            }
                        }
                    }
                    else
                    {

                        if (superMode)
                        {
                            UpdateUI(ProcessState.STMicroelectronics);
                            return;
                        }

                        if (setup == 1)
                        {
                            update = 4;
                            UpdateUI(ProcessState.Connected);
                        }
                        else if (setup == 0)
                        {
                            update = 2;
                            UpdateUI(ProcessState.Connected);
                        }
                        else if (setup == 2)
                        {
                            update = 3;
                            UpdateUI(ProcessState.Connected);
                        }
                        else if (setup == 3)
                        {
                            update = 3;
                            UpdateUI(ProcessState.Connected);
                        }
                    }

                }
                else
                {
                    enterdfu = true;
                    logger.Info("hid-> update process：enterdfu--dfuname:" + dfuDeviceName);

                }
            }
        }

        /// <summary>
        /// Handles a device appearing over HID. With no update pending, update becomes 1 and the
        /// screen moves to Connected if the device type fits the step. Right after a success
        /// (finish true, finishok false), it instead records whether the device belongs to the next
        /// step. Both branches block until the native query returns a hardware id above 0. They
        /// then log the ids and append a "type*hw*primary*secondary" line that Button_Click reads
        /// back for headsets.
        /// </summary>
        private void ConnectVALREVIODevice()
        {
            if (finish == true && finishok == true)
            {
                this.update = 1;
                enterdfu = false;
                GlobalManagercs.ValrevioDeviceVIDT = new ValrevioDeviceVID();
                GlobalManagercs.DeviceIDST = new DeviceIDS();
                logger.Info("设置设备ID为空NoloDeviceVIDT=0&DeviceIDST=0:ConnectVALREVIODevice");
                // Loops without a pause until the native call reports a positive hardware id.
                while (GlobalManagercs.ValrevioDeviceVIDT.hmdHardwareVId <= 0)
                {
                    GlobalManagercs.ValrevioDeviceVIDT = get_Valrevio_DeviceVID();
                    GlobalManagercs.DeviceIDST = get_Valrevio_DeviceTypeID();
                }
                logger.Info("valrevio update conncet devices type:" + GlobalManagercs.DeviceIDST.deviceTypeID);
                logger.Info("valrevio update conncet devices hard:" + GlobalManagercs.DeviceIDST.HardwareVId);
                logger.Info("valrevio update conncet devices soft main:" + GlobalManagercs.DeviceIDST.PrimarySoftwareVId);
                logger.Info("valrevio update conncet devices soft second:" + GlobalManagercs.DeviceIDST.SecondarySoftwareVId);
                log.writelogMark(GlobalManagercs.DeviceIDST.deviceTypeID + "*" + GlobalManagercs.DeviceIDST.HardwareVId + "*" + GlobalManagercs.DeviceIDST.PrimarySoftwareVId + "*" + GlobalManagercs.DeviceIDST.SecondarySoftwareVId);

                /// 头盔         1         1
                /// 左手柄   NA     2         1
                /// 右手柄       3         1
                /// 基站        4         2

                if (GlobalManagercs.DeviceIDST.deviceTypeID == 1)
                {   //HMD
                    if (setup == 0)
                    {
                        UpdateUI(ProcessState.Connected);
                    }
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 4)
                {
                    if (setup == 1)
                    {
                        UpdateUI(ProcessState.Connected);
                    }
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 2 || GlobalManagercs.DeviceIDST.deviceTypeID == 3)
                {
                    if (setup == 2 || setup == 3)
                    {//HAND
                        UpdateUI(ProcessState.Connected);
                    }
                }


            }
            else if (finish == true && finishok == false)
            {
                enterdfu = false;
                logger.Info("设置设备ID为空NoloDeviceVIDT=0&DeviceIDST=0:ConnectVALREVIODevice");
                GlobalManagercs.ValrevioDeviceVIDT = new ValrevioDeviceVID();
                GlobalManagercs.DeviceIDST = new DeviceIDS();
                while (GlobalManagercs.ValrevioDeviceVIDT.hmdHardwareVId <= 0)
                {
                    GlobalManagercs.ValrevioDeviceVIDT = get_Valrevio_DeviceVID();
                    GlobalManagercs.DeviceIDST = get_Valrevio_DeviceTypeID();
                }
                logger.Info("valrevio update conncet devices type:" + GlobalManagercs.DeviceIDST.deviceTypeID);
                logger.Info("valrevio update conncet devices hard:" + GlobalManagercs.DeviceIDST.HardwareVId);
                logger.Info("valrevio update conncet devices soft main:" + GlobalManagercs.DeviceIDST.PrimarySoftwareVId);
                logger.Info("valrevio update conncet devices soft second:" + GlobalManagercs.DeviceIDST.SecondarySoftwareVId);
                log.writelogMark(GlobalManagercs.DeviceIDST.deviceTypeID + "*" + GlobalManagercs.DeviceIDST.HardwareVId + "*" + GlobalManagercs.DeviceIDST.PrimarySoftwareVId + "*" + GlobalManagercs.DeviceIDST.SecondarySoftwareVId);

                /// 头盔         1         1
                /// 左手柄   NA     2         1
                /// 右手柄       3         1
                /// 基站        4         2


                if (GlobalManagercs.DeviceIDST.deviceTypeID == 1)
                {   //HMD
                    if (setup == 3)
                    {
                        finishnofinishok = true;
                    }
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 4 )
                {
                    if (setup == 0)
                    {
                        finishnofinishok = true;
                    }
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 2 || GlobalManagercs.DeviceIDST.deviceTypeID == 3)
                {
                    if (setup == 1 || setup == 2)
                    {//HAND
                        finishnofinishok = true;
                    }
                }

                // Set so that Button_Click takes the EnterDFU path once NEXT_Click has shown
                // Connected.
                update = 1;
                // Re-reads both flags, which this branch entered with finishok false. The panel
                // changes here only if another callback set finishok in the meantime.
                if (finish == true && finishok == true)
                {
                    finishnofinishok = false;
                    UpdateUI(ProcessState.Connected);
                }
            }
            // Super mode shows Connected for any HID device, in either branch, whatever the step.
            if (superMode)
            {
                UpdateUI(ProcessState.Connected);
            }

        }

        /// <summary>
        /// While an NH15 update has not yet produced a failure or NEXT_Click (finishok false),
        /// losing the HID device is ignored and the current panel stays. Otherwise the screen
        /// returns to waiting and the native DFU searches restart if the library allows it.
        /// </summary>
        private void DisConnectVALREVIODevice()
        {

            if (finishok == true)
            {
                UpdateUI(ProcessState.WaitForDevice);
                if (Is_Search_dfu())
                {
                    SearchGDDFU();
                    SearchSTDFU();
                }
            }

        }

        /// <summary>
        /// Synchronous Invoke, so every panel is hidden before the next setter shows its own. Also
        /// disables the radio panel's next button until a choice is made again.
        /// </summary>
        private void HideALL()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                x0.Visibility = Visibility.Hidden;
                CV1_All_x0.Visibility = Visibility.Hidden;
                WaitForDevice.Visibility = Visibility.Hidden;
                Connected.Visibility = Visibility.Hidden;
                Connected_NEXT.Visibility = Visibility.Hidden;
                Connected_Close.Visibility = Visibility.Hidden;
                updatebegin.Visibility = Visibility.Hidden;
                forceupdate.Visibility = Visibility.Hidden;
                CV1_Connected_All_V.Visibility = Visibility.Hidden;
                CV1_Connected_All_V_updatebegin.Visibility = Visibility.Hidden;
                CV1_Connected_All_V_forceupdate.Visibility = Visibility.Hidden;
                Updating.Visibility = Visibility.Hidden;
                UpdateSuccess.Visibility = Visibility.Hidden;
                UpdateSuccess_Close.Visibility = Visibility.Hidden;
                CV1_Success.Visibility = Visibility.Hidden;
                Togglebtn.Visibility = Visibility.Hidden;
                STMicroelectronics.Visibility = Visibility.Hidden;
                STMicroelectronics_next.IsEnabled = false;
            }));
        }

        /// <summary>
        /// Can be called from any thread because each setter marshals through the Dispatcher.
        /// Stopping the timer here means only SetWaitForDeviceUI keeps it running. SetUpdateFail
        /// calls back into this method for the waiting panel before showing its guide.
        /// </summary>
        private void UpdateUI(ProcessState state)
        {
            logger.Info("valrevio update process:" + state);
            HideALL();
            if (t.Enabled)
                t.Stop();

            switch (state)
            {
                case ProcessState.WaitForDevice:
                    SetWaitForDeviceUI();
                    break;
                case ProcessState.Connected:
                    SetConnected();
                    break;
                case ProcessState.Updating:
                    SetUpdating();
                    break;
                case ProcessState.UpdateSuccess:
                    SetUpdateSuccess();
                    break;
                case ProcessState.UpdateFail:
                    SetUpdateFail();
                    break;
                case ProcessState.CV1_ConnectedSigle:
                    CV1_Connected();
                    break;
                case ProcessState.CV1_ConnectedAll:
                    CV1_Connected_All();
                    break;
                case ProcessState.CV1_UpdateSuccess:
                    CV1_SetUpdateSuccess();
                    break;
                case ProcessState.STMicroelectronics:
                    STMicroelectronicsFunc();
                    break;
            }
        }

        /// <summary>
        /// Clears all three choices so RadioButton_Checked must enable the next button again.
        /// </summary>
        private void STMicroelectronicsFunc()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                Rbase.IsChecked = false;
                Rcontrol.IsChecked = false;
                Rhmd.IsChecked = false;
                STMicroelectronics.Visibility = Visibility.Visible;
            }));

        }

        /// <summary>
        /// Resets the bar and the success tip texts. The bar is then filled by UpdateFilter or by
        /// CV1 percent messages.
        /// </summary>
        private void SetUpdating()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                x0.Visibility = Visibility.Visible;
                Updating.Visibility = Visibility.Visible;
                updateProgress.Value = 0;
                tip2_1.Text = "";
                tip2_2.Text = "";
                tip2_3.Text = "";
            }));
        }



        /// <summary>
        /// Clears the stored device ids so the next connection is read fresh, and starts the
        /// not-found timer. The toggle button shows the mode it would switch to, which
        /// Button_Click_2 relies on when it compares the label.
        /// </summary>
        private void SetWaitForDeviceUI()
        {
            logger.Info("设置设备ID为空NoloDeviceVIDT=0&DeviceIDST=0:SetWaitForDeviceUI");
            GlobalManagercs.ValrevioDeviceVIDT = new ValrevioDeviceVID();
            GlobalManagercs.DeviceIDST = new DeviceIDS();


            if (!t.Enabled)
                t.Start();
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (!superMode)
                {
                    Togglebtn.SetResourceReference(ContentControl.ContentProperty, "SuperMode");
                }
                else
                {
                    Togglebtn.SetResourceReference(ContentControl.ContentProperty, "CommonMode");
                }
                x0.Visibility = Visibility.Visible;
                Togglebtn.Visibility = Visibility.Visible;
                this.Msgbtn.Visibility = Visibility.Hidden;
                RefreshDisConBtn.Visibility = Visibility.Visible;
                WaitForDevice.Visibility = Visibility.Visible;
                // Empties the CV1 overview slots so CV1_Connected_All starts from "not connected"
                // for every device.
                CV1_Connected_baseV.Text = "";
                CV1_Connected_headV.Text = "";
                CV1_Connected_hl.Text = "";
                CV1_Connected_hr.Text = "";
                CV1_State_base.SetResourceReference(TextBlock.TextProperty, "CV1_NOOK"); CV1_State_head.SetResourceReference(TextBlock.TextProperty, "CV1_NOOK");
                CV1_State_hl.SetResourceReference(TextBlock.TextProperty, "CV1_NOOK");
                CV1_State_hr.SetResourceReference(TextBlock.TextProperty, "CV1_NOOK");
                CV1_State_hr_IMG.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/cv1pro-ic-no.png"));
                CV1_State_hl_IMG.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/cv1pro-ic-no.png"));
                CV1_State_head_IMG.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/cv1pro-ic-no.png"));
                CV1_State_base_IMG.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/cv1pro-ic-no.png"));
                // Message and picture follow the step, or a generic one in super mode. A setup
                // outside 0 to 3 leaves the previous ones.
                if (superMode)
                {
                    this.Msg.SetResourceReference(TextBlock.TextProperty, "ShowMsg3");
                    x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-all-wait.png"));
                }
                else
                {
                    if (setup == 2)
                    {
                        this.Msg.SetResourceReference(TextBlock.TextProperty, "ShowMsg1");
                        x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-controller-wait.png"));
                    }
                    else if (setup == 3)
                    {
                        this.Msg.SetResourceReference(TextBlock.TextProperty, "ShowMsg2");
                        x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-controller-wait.png"));
                    }
                    else if (setup == 1)
                    {
                        this.Msg.SetResourceReference(TextBlock.TextProperty, "ShowMsg0");
                        x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-base-wait.png"));
                    }
                    else if (setup == 0)
                    {
                        this.Msg.SetResourceReference(TextBlock.TextProperty, "ShowMsg");
                        x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-head-wait.png"));
                    }
                }
            }));
        }

        /// <summary>
        /// Shows the connected NH15 device with its current and latest versions. The device is
        /// taken from update (2 headset, 3 controller, 4 base station), or from the HID type id
        /// when update is 1 or 0.
        /// </summary>
        private void SetConnected()
        {


            this.Dispatcher.Invoke(new Action(() =>
            {
                x0.Visibility = Visibility.Visible;
                Connected.Visibility = Visibility.Visible;
                NewVersion.Visibility = Visibility.Visible;
                NewVersionValue.Visibility = Visibility.Visible;
                if (superMode)
                    Connected_NEXT.SetResourceReference(ContentControl.ContentProperty, "dfuoutok");
                else
                    Connected_NEXT.SetResourceReference(ContentControl.ContentProperty, "next");

                float fstr = 0.0f;
                bool version1 = false;

                // Version as primary plus secondary tenths: 2 and 4 give 2.4, shown "2.4". A
                // secondary of 12 would give 3.2.
                fstr = GlobalManagercs.DeviceIDST.PrimarySoftwareVId + (float)GlobalManagercs.DeviceIDST.SecondarySoftwareVId / 10.0f;


                // Both parts are 0 after the ids are reset, as on the DFU path. The version then
                // shows as unknown and an update is always offered.
                if (GlobalManagercs.DeviceIDST.PrimarySoftwareVId == 0 && GlobalManagercs.DeviceIDST.SecondarySoftwareVId == 0)
                {
                    NowVersionValue.SetResourceReference(TextBlock.TextProperty, "weizhi");
                    version1 = true;
                }
                else
                {
                    NowVersionValue.Text = fstr.ToString("#0.0");
                    // ButtonShow returns true when the version is below the limit for this type
                    // and hardware.
                    version1 = ButtonShow(fstr);
                }
                NowVersion.SetResourceReference(TextBlock.TextProperty, "nowversion");


                if (update == 2)
                {// headset;
                    Connected_Device.SetResourceReference(TextBlock.TextProperty, "Inserttoukui");
                    x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-head-connected.png"));
                    // The offered headset target is always T2PRO_late_hmd, even for hardware id 2.
                    if (version1)
                    {
                        NeedUpdate(GlobalManagercs.T2PRO_late_hmd.ToString("#0.0"));
                    }
                    else
                    {
                        // Exact float match: a headset already at T2_late_hmd shows T2PRO_late_hmd
                        // as its current version. Any other up-to-date version stays as read.
                        if (fstr == GlobalManagercs.T2_late_hmd)
                        {
                            NoNeedUpdate(GlobalManagercs.T2PRO_late_hmd.ToString("#0.0"));
                        }
                        else
                        {
                            NoNeedUpdate();
                        }
                    }
                }
                else if (update == 3)
                {
                    // Controller text depends on the step: step 2 (or super mode) and step 3 use
                    // different prompts.
                    if (superMode || setup == 2)
                    {
                        Connected_Device.SetResourceReference(TextBlock.TextProperty, "Inserttoukui1");
                        x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-controller-connected.png"));
                    }
                    else if (setup == 3)
                    {
                        Connected_Device.SetResourceReference(TextBlock.TextProperty, "Inserttoukui2");
                        x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-controller-connected.png"));
                    }


                    if (version1)
                    {
                        NeedUpdate(GlobalManagercs.T2PRO_late_controller.ToString("#0.0"));
                    }
                    else
                    {
                        NoNeedUpdate(GlobalManagercs.T2PRO_late_controller.ToString("#0.0"));
                    }
                }
                else if (update == 4)
                {
                    Connected_Device.SetResourceReference(TextBlock.TextProperty, "Findbase");
                    x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-base-connected.png"));
                    if (version1)
                    {
                        NeedUpdate(GlobalManagercs.T2_BASE_Version.ToString("#0.0"));
                    }
                    else
                    {
                        NoNeedUpdate(GlobalManagercs.T2_BASE_Version.ToString("#0.0"));
                    }
                }
                else
                {
                    switch (GlobalManagercs.DeviceIDST.deviceTypeID)
                    {
                        case 1:
                            Connected_Device.SetResourceReference(TextBlock.TextProperty, "Inserttoukui");
                            x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-head-connected.png"));
                            if (version1)
                            {
                                NeedUpdate(GlobalManagercs.T2PRO_late_hmd.ToString("#0.0"));
                            }
                            else
                            {
                                if (fstr == GlobalManagercs.T2_late_hmd)
                                {
                                    NoNeedUpdate(GlobalManagercs.T2PRO_late_hmd.ToString("#0.0"));
                                }
                                else
                                {
                                    NoNeedUpdate();
                                }
                            }
                            break;
                        case 2:
                        case 3:
                            if (superMode || setup == 2)
                            {
                                Connected_Device.SetResourceReference(TextBlock.TextProperty, "Inserttoukui1");
                                x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-controller-connected.png"));
                            }
                            else if (setup == 3)
                            {
                                Connected_Device.SetResourceReference(TextBlock.TextProperty, "Inserttoukui2");
                                x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-controller-connected.png"));
                            }
                            if (version1)
                            {
                                NeedUpdate(GlobalManagercs.T2PRO_late_controller.ToString("#0.0"));

                            }
                            else
                            {
                                NoNeedUpdate(GlobalManagercs.T2PRO_late_controller.ToString("#0.0"));
                            }
                            break;
                        case 4:
                            Connected_Device.SetResourceReference(TextBlock.TextProperty, "Findbase");
                            x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-base-connected.png"));
                            if (version1)
                            {
                                NeedUpdate(GlobalManagercs.T2_BASE_Version.ToString("#0.0"));
                            }
                            else
                            {
                                NoNeedUpdate(GlobalManagercs.T2_BASE_Version.ToString("#0.0"));
                            }
                            break;
                    }
                }
            }));
        }
        /// <summary>
        /// Single-device CV1 panel. An empty version counts as out of date. Otherwise the version
        /// text is compared with the limit for its kind: 1 base station, 2 headset, 3 controller.
        /// For example "1.2" against a base limit of 1.3 offers an update to "1.3"; "1.3" does not.
        /// </summary>
        private void CV1_Connected()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                x0.Visibility = Visibility.Visible;
                Connected.Visibility = Visibility.Visible;
                if (superMode)
                    Connected_NEXT.SetResourceReference(ContentControl.ContentProperty, "dfuoutok");
                else
                    Connected_NEXT.SetResourceReference(ContentControl.ContentProperty, "next");

                bool version1 = false;




                if (CV1_version == "")
                {
                    NowVersionValue.SetResourceReference(TextBlock.TextProperty, "weizhi");
                    version1 = true;
                }
                else
                {
                    NowVersionValue.Text = CV1_version;
                    if (CV1_deviceType == 1 && float.Parse(CV1_version) < GlobalManagercs.CV1_basestation)
                    {
                        version1 = true;
                    }
                    else if (CV1_deviceType == 2 && float.Parse(CV1_version) < GlobalManagercs.CV1_head)
                    {
                        version1 = true;
                    }
                    else if (CV1_deviceType == 3 && float.Parse(CV1_version) < GlobalManagercs.CV1_controller)
                    {
                        version1 = true;
                    }
                }
                NowVersion.SetResourceReference(TextBlock.TextProperty, "nowversion");


                // Kinds outside 1 to 3 leave the panel without a device text or buttons.
                switch (CV1_deviceType)
                {
                    case 2:// head
                        Connected_Device.SetResourceReference(TextBlock.TextProperty, "Inserttoukui");
                        x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-head-connected.png"));
                        if (version1)
                        {
                            NeedUpdate(GlobalManagercs.CV1_head.ToString("#0.0"));
                        }
                        else
                        {
                            NoNeedUpdate();
                        }
                        break;
                    case 3:
                        if (superMode || setup == 2)
                        {
                            Connected_Device.SetResourceReference(TextBlock.TextProperty, "Inserttoukui1");
                            x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-controller-connected.png"));
                        }
                        else if (setup == 3)
                        {
                            Connected_Device.SetResourceReference(TextBlock.TextProperty, "Inserttoukui2");
                            x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-controller-connected.png"));
                        }
                        if (version1)
                        {
                            NeedUpdate(GlobalManagercs.CV1_controller.ToString("#0.0"));

                        }
                        else
                        {
                            NoNeedUpdate();
                        }
                        break;
                    case 1:
                        Connected_Device.SetResourceReference(TextBlock.TextProperty, "Findbase");
                        x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-base-connected.png"));
                        if (version1)
                        {
                            NeedUpdate(GlobalManagercs.CV1_basestation.ToString("#0.0"));
                        }
                        else
                        {
                            NoNeedUpdate();
                        }
                        break;
                }
            }));
        }
        /// <summary>
        /// Four-device CV1 overview. It writes every latest version, then marks the slot for
        /// CV1_deviceTypeAny with its version and an OK icon. Slots filled earlier keep their
        /// values until SetWaitForDeviceUI clears them.
        /// </summary>
        private void CV1_Connected_All()
        {

            this.Dispatcher.Invoke(new Action(() =>
            {
                CV1_All_x0.Visibility = Visibility.Visible;
                CV1_Connected_All_V.Visibility = Visibility.Visible;
                x0.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/gujian-all-connected.png"));
                CV1_Connected_All_headV.Text = GlobalManagercs.CV1_head.ToString("#0.0");
                CV1_Connected_All_baseV.Text = GlobalManagercs.CV1_basestation.ToString("#0.0");
                CV1_Connected_All_hl.Text = GlobalManagercs.CV1_controller.ToString("#0.0");
                CV1_Connected_All_hr.Text = GlobalManagercs.CV1_controller.ToString("#0.0");
                switch (CV1_deviceTypeAny)
                {
                    case 1:
                        CV1_Connected_baseV.Text = CV1_version;
                        CV1_State_base.SetResourceReference(TextBlock.TextProperty, "CV1_OK");
                        CV1_State_base_IMG.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/cv1pro-ic-yes.png"));
                        break;
                    case 2:
                        CV1_Connected_headV.Text = CV1_version;
                        CV1_State_head.SetResourceReference(TextBlock.TextProperty,"CV1_OK") ;
                        CV1_State_head_IMG.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/cv1pro-ic-yes.png"));
                        break;
                    case 3:
                        CV1_Connected_hl.Text = CV1_version;
                        CV1_State_hl.SetResourceReference(TextBlock.TextProperty,"CV1_OK");
                        CV1_State_hl_IMG.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/cv1pro-ic-yes.png"));
                        break;
                    case 4:
                        CV1_Connected_hr.Text = CV1_version;
                        CV1_State_hr.SetResourceReference(TextBlock.TextProperty, "CV1_OK"); 
                        CV1_State_hr_IMG.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Assets/NH15/cv1pro-ic-yes.png"));
                        break;
                }
                // Compares versions only when the manager has version info for the base station,
                // both hands and itself. Each outdated device adds a name to the list, which is
                // only tested for being empty: no outdated device shows only the force button, any
                // outdated one shows the start button.
                if (m_ValrevioMan.DevVersionInfo_EQuerryType.Contains(EQuerryType.eQuerryBaseStation) && m_ValrevioMan.DevVersionInfo_EQuerryType.Contains(EQuerryType.eQuerryLeftHand) && m_ValrevioMan.DevVersionInfo_EQuerryType.Contains(EQuerryType.eQuerryRightHand) && m_ValrevioMan.DevVersionInfo_EQuerryType.Contains(EQuerryType.eQuerrySelf))
                {
                    string vesion = "";
                    if (float.Parse(CV1_Connected_baseV.Text) < GlobalManagercs.CV1_basestation)
                    {
                        vesion = vesion + "基站" + "，";
                    }
                    if (float.Parse(CV1_Connected_headV.Text) < GlobalManagercs.CV1_head)
                    {
                        vesion = vesion + "头盔定位器" + "，";
                    }
                    if (float.Parse(CV1_Connected_hl.Text) < GlobalManagercs.CV1_controller)
                    {
                        vesion = vesion + "左手柄" + "，";
                    }
                    if (float.Parse(CV1_Connected_hr.Text) < GlobalManagercs.CV1_controller)
                    {
                        vesion = vesion + "右手柄" + "，";
                    }
                    CV1_Connected_All_Tip.SetResourceReference(TextBlock.TextProperty, "CV1_PreUpdate");
                    if (vesion == "")
                    {
                        CV1_Connected_All_V_forceupdate.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        CV1_Connected_All_V_updatebegin.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // With any of the four still missing, only the force button is offered, with a
                    // different tip.
                    CV1_Connected_All_Tip.SetResourceReference(TextBlock.TextProperty, "CV1_PreUpdate1"); 
                    CV1_Connected_All_V_forceupdate.Visibility = Visibility.Visible;
                }
            }));
        }

        //存在新版本更新
        private void NeedUpdate(string version)
        {
            // Leaves the rest of the Connected panel as SetConnected or CV1_Connected set it up.
            this.Dispatcher.Invoke(new Action(() =>
            {
                NewVersionValue.Text = version;
                updatebegin.Visibility = Visibility.Visible;
            }));
        }

        //已是最新版本无需更新
        private void NoNeedUpdate(string version = "")
        {
            // Hides the new-version fields and labels the current version as the latest. A
            // non-empty argument replaces the shown current version. A forced update stays
            // possible. Step 3 gets Close, other steps get Next, and super mode gets neither here.
            this.Dispatcher.Invoke(new Action(() =>
            {
                NewVersion.Visibility = System.Windows.Visibility.Hidden;
                NewVersionValue.Visibility = System.Windows.Visibility.Hidden;
                NowVersion.SetResourceReference(TextBlock.TextProperty, "nowversion1");
                if (version != "")
                {
                    NowVersionValue.Text = version;
                }
                forceupdate.Visibility = Visibility.Visible;
                if (setup == 3)
                {
                    Connected_Close.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    if (!superMode)
                        Connected_NEXT.Visibility = System.Windows.Visibility.Visible;
                }
            }));
            // Lets NEXT_Click move on without the DFU_OUT prompt.
            DFUOUT = true;
        }

        /// <summary>
        /// Returns true when the connected device is below its latest version. Hardware id 2 uses
        /// T2_late_hmd for the headset, any other hardware id uses T2PRO_late_hmd; controllers and
        /// base use the same limits in both. For example hardware 3, type 1, version 2.3 against a
        /// limit of 2.4 gives true. Type ids outside 1 to 4 give false.
        /// </summary>
        public bool ButtonShow(float fstr)
        {
            if (GlobalManagercs.DeviceIDST.HardwareVId == 2)//T2
            {
                if (GlobalManagercs.DeviceIDST.deviceTypeID == 1 && fstr < GlobalManagercs.T2_late_hmd)
                {
                    return true;
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 2 && fstr < GlobalManagercs.T2PRO_late_controller)
                {
                    return true;
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 3 && fstr < GlobalManagercs.T2PRO_late_controller)
                {
                    return true;
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 4 && fstr < GlobalManagercs.T2_BASE_Version)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else//T2 pro
            {
                if (GlobalManagercs.DeviceIDST.deviceTypeID == 1 && fstr < GlobalManagercs.T2PRO_late_hmd)
                {
                    return true;
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 2 && fstr < GlobalManagercs.T2PRO_late_controller)
                {
                    return true;
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 3 && fstr < GlobalManagercs.T2PRO_late_controller)
                {
                    return true;
                }
                else if (GlobalManagercs.DeviceIDST.deviceTypeID == 4 && fstr < GlobalManagercs.T2_BASE_Version)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A non-zero CV1 type means a CV1 Pro device, which ValrevioManager updates; NH15
            // devices take the DFU path below.
            if (CV1_deviceType != 0)
            {
                logger.Info("Mainwindow-CV1_PRO开始升级");
                UpdateUI(ProcessState.Updating);
                m_ValrevioMan.StartUpdate();
            }

            else//NH15
            {
                // Marks an NH15 update as pending. DesFunc then treats the next DFU name as the
                // device entering DFU mode, and MsgFunc accepts results.
                DFUOUT = false;
                finishok = false;
                finish = false;
                enterdfu = false;
                // update 1 is a device still in HID mode, so EnterDFU is requested. Updates 2 to 4
                // set the ids that GetNOLOdevice needs when the DFU name carries no device digit.
                if (update == 1)
                {
                    EnterDFU();
                }
                else if (update == 2)
                {
                    // Recovers the headset hardware id from the lines ConnectVALREVIODevice wrote.
                    // The first "1*hw*…" line wins: "1*4*2*3" gives hardware id 4. If none is
                    // found, 3 is used.
                    GlobalManagercs.DeviceIDST.deviceTypeID = 1;
                    List<string> lstr = log.Read();
                    for (int i = 0; i < lstr.Count; i++)
                    {
                        string[] sArray = lstr[i].Split('*');
                        if (sArray.Length == 4)
                        {
                            if (sArray[0].Trim() == "1")
                            {
                                GlobalManagercs.DeviceIDST.HardwareVId = Convert.ToInt32(sArray[1].Trim());
                                break;
                            }
                        }
                    }
                    if (GlobalManagercs.DeviceIDST.HardwareVId == 0)
                    {
                        GlobalManagercs.DeviceIDST.HardwareVId = 3;
                    }
                }
                else if (update == 3)
                {
                    GlobalManagercs.DeviceIDST.deviceTypeID = 2;
                    logger.Info("DFU手柄设置设备ID:GlobalManagercs.DeviceIDST.deviceTypeID = 2");
                }
                else if (update == 4)
                {
                    GlobalManagercs.DeviceIDST.deviceTypeID = 4;
                    logger.Info("DFU基站设置设备ID:GlobalManagercs.DeviceIDST.deviceTypeID = 4");
                }



                // Restarts the native DFU searches so the device can be seen in DFU mode.
                if (Is_Search_dfu())
                {
                    SearchGDDFU();
                    SearchSTDFU();
                }
                // The waiting thread starts before the screen switches to Updating.
                searchDFU = new Thread(SearchDFU);
                searchDFU.Start();
                UpdateUI(ProcessState.Updating);
            }
        }

        /// <summary>
        /// Checks once a second for up to 20 s for DesFunc to set enterdfu, then hands the DFU name
        /// on to flashing. The timeout is tested before enterdfu, so on the twentieth pass the
        /// failure wins even if the name has just arrived.
        /// </summary>
        private void SearchDFU()
        {
            int time = 0;
            while (enterdfu == false)
            {
                Thread.Sleep(1000);
                time = time + 1000;
                if (time >= 20000)//20s后还没能获取到DFU
                {
                    logger.Info("==========20s后还没能获取到DFU====");
                    UpdateUI(ProcessState.UpdateFail);
                    break;
                }
                if (enterdfu)
                {
                    DFUTYPE(new object[] { dfuDeviceName });
                    break;
                }
            }
        }

        public void DFUTYPE(params object[] args)
        {
            // Expects the DFU name as the first argument.
            string dfuname = (string)args[0];
            logger.Info("Mainwindow-获取到DFU名称:" + dfuname);
            UpdateVALREVIO(GetNOLOdevice(dfuname));
        }

        string GetNOLOdevice(string str)
        {
            // Maps a DFU device name to a firmware file name and sets currentUpdateDevice (1
            // headset, 2 base station, 3 controller). With an underscore, the first character
            // after it picks the device: 1 gives the GD or ST headset by prefix, 2 or 3 the
            // controller, 4 the base station. Any first part other than "GD" is handled like ST.
            // Without an underscore, the type and hardware ids set before the update decide. An
            // empty result makes UpdateVALREVIO do nothing.
            string nolodevice = "";
            string[] sArray = str.Split('_');
            this.dfuname = str;
            // No underscore in the name: the ids set by Button_Click or by the HID connection
            // decide.
            if (sArray.Length <= 1)
            {
                // Type 0 means no id is known. update 3 or 4 then picks the file, and the switch
                // below matches nothing and keeps that choice.
                if (GlobalManagercs.DeviceIDST.deviceTypeID == 0)
                {
                    logger.Info("hid->dfu impossible!");
                    if (update == 4)
                    {
                        nolodevice = GlobalManagercs.T2_BASE;
                        currentUpdateDevice = 2;
                        logger.Info("hid->dfu impossible!DFU基站插入");
                    }
                    else if (update == 3)
                    {
                        nolodevice = GlobalManagercs.T2_HAND;
                        currentUpdateDevice = 3;
                        logger.Info("hid->dfu impossible!DFU手柄插入");
                    }

                }
                switch (GlobalManagercs.DeviceIDST.deviceTypeID)
                {
                    case 1:
                        // Headset file by hardware id: 2, 3 and 4 each have their own file. Any
                        // other id leaves the result empty, so nothing is flashed.
                        if (GlobalManagercs.DeviceIDST.HardwareVId == 2)
                        {
                            nolodevice = GlobalManagercs.T2_HEAD;
                            currentUpdateDevice = 1;
                        }
                        else if (GlobalManagercs.DeviceIDST.HardwareVId == 3)
                        {
                            nolodevice = GlobalManagercs.T2PRO_ST_HEAD;
                            currentUpdateDevice = 1;
                        }
                        else if (GlobalManagercs.DeviceIDST.HardwareVId == 4)
                        {
                            nolodevice = GlobalManagercs.T2PRO_GD_HEAD;
                            currentUpdateDevice = 1;
                        }
                        break;
                    case 2:
                        nolodevice = GlobalManagercs.T2_HAND;
                        currentUpdateDevice = 3;
                        break;
                    case 3:
                        nolodevice = GlobalManagercs.T2_HAND;
                        currentUpdateDevice = 3;
                        break;
                    case 4:
                        nolodevice = GlobalManagercs.T2_BASE;
                        currentUpdateDevice = 2;
                        break;
                }
            }
            else
            {
                // For example "ST_3…" gives "3", the controller file and currentUpdateDevice 3.
                if (sArray[0] == "GD")
                {
                    if (sArray[1].Substring(0, 1) == "1")//读取到GD头盔
                    {
                        nolodevice = GlobalManagercs.T2PRO_GD_HEAD;
                        currentUpdateDevice = 1;
                    }
                    if (sArray[1].Substring(0, 1) == "2" || sArray[1].Substring(0, 1) == "3")//读取到手柄
                    {
                        nolodevice = GlobalManagercs.T2_HAND;
                        currentUpdateDevice = 3;
                    }
                }
                else
                {
                    if (sArray[1].Substring(0, 1) == "1")//读取到ST头盔
                    {
                        nolodevice = GlobalManagercs.T2PRO_ST_HEAD;
                        currentUpdateDevice = 1;
                    }
                    if (sArray[1].Substring(0, 1) == "2")//读取到手柄
                    {
                        nolodevice = GlobalManagercs.T2_HAND;
                        currentUpdateDevice = 3;
                    }
                    
                    if (sArray[1].Substring(0, 1) == "3")//读取到手柄
                    {
                        nolodevice = GlobalManagercs.T2_HAND;
                        currentUpdateDevice = 3;
                    }
                }
                // The base station digit is checked after both prefix branches, so "4" maps to the
                // base for GD and ST names alike.
                if (sArray[1].Substring(0, 1) == "4")//读取到基站
                {
                    nolodevice = GlobalManagercs.T2_BASE;
                    currentUpdateDevice = 2;
                }
            }

            return nolodevice;
        }

        /// <summary>
        /// Flashes the firmware file at firmwareFilePath plus the chosen name. Names containing
        /// "GD" use the GD routine, all others the ST routine. The progress thread starts only
        /// after the upgrade call returns. Results arrive later through MsgFunc.
        /// </summary>
        private void UpdateVALREVIO(string str)
        {
            if (str == "")
            {
                return;
            }
            logger.Info("Mainwindow-更新文件:" + GlobalManagercs.firmwareFilePath + str);
            if (str.Contains("GD"))
            {
                UpgradeValrevioGDHardware(new System.Text.StringBuilder(GlobalManagercs.firmwareFilePath + str), ref filter);
            }
            else
            {
                UpgradeValrevioSTHardware(new System.Text.StringBuilder(GlobalManagercs.firmwareFilePath + str), ref filter);

            }
            updateFilter = new Thread(UpdateFilter);
            updateFilter.Start();
        }

        /// <summary>
        /// Shows the success panel. Super mode gets its own text and button. Otherwise the tip
        /// follows the step, and step 3 gets a finish label plus Close. The ids are cleared
        /// afterwards so the next connection is read fresh.
        /// </summary>
        private void SetUpdateSuccess()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                x0.Visibility = Visibility.Visible;
                UpdateSuccess.Visibility = Visibility.Visible;

                if (superMode)
                {
                    UpdateSuccess_NEXT.SetResourceReference(ContentControl.ContentProperty, "dfuoutok");
                    tip2_1.SetResourceReference(Run.TextProperty, "SuperModeSucess");
                    tip2_2.Text = "";
                    tip2_3.Text = "";

                }
                else
                {
                    if (setup == 3)
                    {
                        UpdateSuccess_NEXT.SetResourceReference(ContentControl.ContentProperty, "wancheng");
                        UpdateSuccess_Close.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        UpdateSuccess_NEXT.SetResourceReference(ContentControl.ContentProperty, "next");
                    }
                    if (setup == 0)
                    {//headset
                        tip2_1.SetResourceReference(Run.TextProperty, "gengxinchenggong");
                        tip2_2.Text = "";
                        tip2_3.Text = "";
                    }
                    else if (setup == 1)
                    {//base
                        tip2_1.SetResourceReference(Run.TextProperty, "gengxinchenggong0"); 
                        tip2_2.Text = "";
                        tip2_3.Text = "";
                    }
                    else if (setup == 2)
                    {
                        tip2_1.SetResourceReference(Run.TextProperty, "gengxinchenggong1"); 
                        tip2_2.Text = "";
                        tip2_3.Text = "";
                    }
                    else if (setup == 3)
                    {//T2LR
                        tip2_1.SetResourceReference(Run.TextProperty, "gengxinchenggong2");
                        tip2_2.SetResourceReference(TextBlock.TextProperty, "gengxinchenggong0_1");
                        tip2_3.SetResourceReference(Run.TextProperty, "gengxinchenggong0_2");
                    }
                }

                GlobalManagercs.ValrevioDeviceVIDT = new ValrevioDeviceVID();
                GlobalManagercs.DeviceIDST = new DeviceIDS();
                logger.Info("设置设备ID为空NoloDeviceVIDT=0&DeviceIDST=0:SetUpdateSuccess");

            }));
        }

        /// <summary>
        /// Only the success image and panel; the CV1 path keeps no flags to reset.
        /// </summary>
        private void CV1_SetUpdateSuccess()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                x0.Visibility = Visibility.Visible;

                CV1_Success.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Hooks the window's message loop so another process can bring this window forward.
        /// </summary>
        private void EnableWndProc()
        {
            var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            if (source != null)
            {
                IntPtr handle = source.Handle;//得到句柄
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Restores a minimized window and brings it to the front.
        /// </summary>
        public void ShowMainWindow()
        {
            this.WindowState = WindowState.Normal;
            this.Show();
            this.Activate();
            this.Focus();
        }
        /// <summary>
        /// Message number 1025 brings the window forward. handled stays false, so WPF still
        /// processes the message normally.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 1025)
            {
                ShowMainWindow();
            }
            return hwnd;
        }


        /// <summary>
        /// Handles a failed NH15 update. It returns to the waiting panel, restarts the DFU
        /// searches, clears both flags, then shows a modal recovery guide over the waiting panel.
        /// The guide file follows the language (Chinese, English, anything else Japanese) and the
        /// device: in super mode by currentUpdateDevice, otherwise by step. In both cases the
        /// headset and base have their own files, and anything else gets the controller file.
        /// </summary>
        private void SetUpdateFail()
        {
            try
            {
                logger.Info("设置设备ID为空NoloDeviceVIDT=0&DeviceIDST=0:SetUpdateFail");
                GlobalManagercs.DeviceIDST = new DeviceIDS();
                GlobalManagercs.ValrevioDeviceVIDT = new ValrevioDeviceVID();
                // Nested UpdateUI call; the outer UpdateUI has already hidden every panel.
                UpdateUI(ProcessState.WaitForDevice);
                if (Is_Search_dfu())
                {
                    SearchGDDFU();
                    SearchSTDFU();
                }
                // Both flags are set true only after the waiting panel and searches, so the guide
                // below is shown with no update pending.
                finishok = true;
                finish = true;

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    x0.Visibility = Visibility.Visible;
                    string path = "";

                    if (Properties.Settings.Default.language == "Chinese")
                    {
                        if (superMode)
                        {
                            if (currentUpdateDevice == 1)
                            {
                                path = "Assets/recover_hmd_guid_bmp_zh.gif";
                            }
                            else if (currentUpdateDevice == 2)
                            {
                                path = "Assets/basechinese.gif";
                            }
                            else
                            {
                                path = "Assets/recover_controller_guid_bmp_zh.gif";
                            }
                        }
                        else
                        {
                            if (setup == 0)
                            {
                                path = "Assets/recover_hmd_guid_bmp_zh.gif";
                            }
                            else if (setup == 1)
                            {
                                path = "Assets/basechinese.gif";
                            }
                            else
                            {
                                path = "Assets/recover_controller_guid_bmp_zh.gif";
                            }
                        }

                    }
                    else if (Properties.Settings.Default.language == "English")
                    {
                        if (superMode)
                        {
                            if (currentUpdateDevice == 1)
                            {
                                path = "Assets/recover_hmd_guid_bmp.gif";
                            }
                            else if (currentUpdateDevice == 2)
                            {
                                path = "Assets/baseenglish.gif";
                            }
                            else
                            {
                                path = "Assets/recover_controller_guid_bmp.gif";
                            }
                        }
                        else
                        {
                            if (setup == 0)
                            {
                                path = "Assets/recover_hmd_guid_bmp.gif";
                            }
                            else if (setup == 1)
                            {
                                path = "Assets/baseenglish.gif";
                            }
                            else
                            {
                                path = "Assets/recover_controller_guid_bmp.gif";
                            }
                        }
                    }
                    else
                    {
                        if (superMode)
                        {
                            if (currentUpdateDevice == 1)
                            {
                                path = "Assets/recover_hmd_guid_bmp_jp.gif";
                            }
                            else if (currentUpdateDevice == 2)
                            {
                                path = "Assets/basejp.gif";
                            }
                            else
                            {
                                path = "Assets/recover_controller_guid_bmp_jp.gif";
                            }
                        }
                        else
                        {
                            if (setup == 0)
                            {
                                path = "Assets/recover_hmd_guid_bmp_jp.gif";
                            }
                            else if (setup == 1)
                            {
                                path = "Assets/basejp.gif";
                            }
                            else
                            {
                                path = "Assets/recover_controller_guid_bmp_jp.gif";
                            }
                        }
                    }

                    // ShowDialog blocks inside the Invoke, so the thread that reported the failure
                    // waits until the guide is closed.
                    TipContent1 tipContent1 = new TipContent1(AppDomain.CurrentDomain.BaseDirectory + path, setup,currentUpdateDevice, superMode);
                    tipContent1.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                logger.Info(ex.Message);
            }
        }

        /// <summary>
        /// Fake progress of 2% per second. Pass n shows 2n, so the fiftieth pass shows 100 and
        /// raises TIME to 51, which fails the update. A real result from MsgFunc aborts this thread
        /// first.
        /// </summary>
        private void UpdateFilter()
        {
            int TIME = 1;
            logger.Info("进度条开始加载！");
            while (finish == false)
            {
                Thread.Sleep(1000);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    updateProgress.Value = TIME * 2;
                }));
                TIME++;

                if (TIME > 50)
                {
                    finish = true;
                    finishok = true;
                    SuccessOver();
                    UpdateUI(ProcessState.UpdateFail);
                    logger.Info("升级失败50s还未升级完成");
                    break;
                }
            }

            logger.Info("结束升级进度条");
        }



        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The setting is saved to disk only in CloseALL.
            Properties.Settings.Default.language = "Chinese";
            App.UpdateLanguage();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.language = "English";
            App.UpdateLanguage();
        }

        private void NEXT_Click(object sender, RoutedEventArgs e)
        {
            
            // Restarts the CV1 manager, which case 4 of UImsgShow stops after a success.
            m_ValrevioMan.StartValrevioDevice();
            // The device may still be in DFU mode. The DFU_OUT dialog is shown, and whatever it
            // returns, the step does not change.
            if (!DFUOUT)
            {
                DFU_OUT DFU_OUT = new DFU_OUT();
                if (DFU_OUT.ShowDialog().Value)
                {
                    return;
                }
            }
            else
            {
                // Super mode always restarts at step 0. Otherwise steps cycle 0, 1, 2, 3 and back
                // to 0.
                if (superMode)
                {
                    setup = 0;
                }
                else
                {
                    if (setup == 0)
                    {
                        setup = 1;
                    }
                    else if (setup == 1)
                    {
                        setup = 2;
                    }
                    else if (setup == 2)
                    {
                        setup = 3;
                    }
                    else if (setup == 3)
                    {
                        setup = 0;
                    }
                }

                // Clears the pending update and the device choice for the new step.
                finishok = true;
                finish = true;
                update = 0;

                // Set in ConnectVALREVIODevice when the next step's device was already plugged in
                // after a success. update 1 makes Button_Click take the EnterDFU path.
                if (finishnofinishok)
                {
                    Console.WriteLine("***.UpdateUI(ProcessState.Connected)");
                    update = 1;
                    UpdateUI(ProcessState.Connected);
                }
                else
                {
                    Console.WriteLine("***.UpdateUI(ProcessState.WaitForDevice)");
                    UpdateUI(ProcessState.WaitForDevice);
                }

                // Used once; a later NEXT_Click waits for a device again.
                finishnofinishok = false;

                if (Is_Search_dfu())
                {
                    SearchGDDFU();
                    SearchSTDFU();
                }
            }





        }

        /// <summary>
        /// Closes the native device and DFU search and saves settings. Errors there are ignored so
        /// the exit still happens. Then the worker threads are aborted and the process ends with
        /// exit code 0, which also ends any thread still running.
        /// </summary>
        public void CloseALL()
        {

            try
            {
                close_Valrevio_Device();
                Close_Search_Dfu();
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
            }

            if (searchDFU != null)
            {
                logger.Info("********hid update in dfu stop ！");
                searchDFU.Abort();
            }
            if (updateFilter != null)
            {
                logger.Info("*********progress stop loading！");
                updateFilter.Abort();
            }

            Environment.Exit(0);
        }

        /// <summary>
        /// Chinese opens the first pairing page, every other language the second one.
        /// </summary>
        private void tip2_2_Click(object sender, RoutedEventArgs e)
        {
            string url = "";
            if (Properties.Settings.Default.language == "Chinese")
            {
                url = "https://www.vendor.example/pairing";
            }
            else
            {
                url = "https://www.vendor.example/pairing?lang=en_US";
            }
            ProcessStart(url);
        }
        /// <summary>
        /// Opens the address through the shell. If that fails, the address is shown in a message
        /// box so it can be opened by hand.
        /// </summary>
        public void ProcessStart(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show("If you do not find a browser, please manually visit URLs." + url);
            }

        }

        private void jp_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.language = "Japan";
            App.UpdateLanguage();
        }

        /// <summary>
        /// Toggles super mode by reading the button label: "CommonMode" means super mode is on, so
        /// it is turned off. Either way the wizard restarts at step 0 with no device chosen, and
        /// the DFU searches restart.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            update = 0;
            setup = 0;
            if (Togglebtn.Content.ToString() == FindResource("CommonMode").ToString())
            {
                Togglebtn.SetResourceReference(ContentControl.ContentProperty, "SuperMode");
                superMode = false;
            }
            else
            {
                Togglebtn.SetResourceReference(ContentControl.ContentProperty, "CommonMode");
                superMode = true;
            }
            UpdateUI(ProcessState.WaitForDevice);
            if (Is_Search_dfu())
            {
                SearchGDDFU();
                SearchSTDFU();
            }
        }

        /// <summary>
        /// Returning to waiting starts the not-found timer again.
        /// </summary>
        private void Msgbtn_Click(object sender, RoutedEventArgs e)
        {
            UpdateUI(ProcessState.WaitForDevice);
        }

        /// <summary>
        /// Restarts the CV1 manager as well, then waits for a device.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            m_ValrevioMan.StartValrevioDevice();
            UpdateUI(ProcessState.WaitForDevice);
        }

        private void Connected_Close_Click(object sender, RoutedEventArgs e)
        {
            CloseALL();
        }

        /// <summary>
        /// Shared by the three device choices on the radio-button panel; any choice enables its
        /// next button.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.STMicroelectronics_next.IsEnabled = true;
        }

        /// <summary>
        /// Resets the ids so SetConnected shows an unknown version and offers an update. update is
        /// taken from the chosen radio button, checked in the order headset, controller, base, so
        /// the last checked one wins.
        /// </summary>
        private void STMicroelectronics_next_Click(object sender, RoutedEventArgs e)
        {

            logger.Info("设置设备ID为空NoloDeviceVIDT=0&DeviceIDST=0:STMicroelectronics_next_Click");
            GlobalManagercs.ValrevioDeviceVIDT = new ValrevioDeviceVID();
            GlobalManagercs.DeviceIDST = new DeviceIDS();
            if (Rhmd.IsChecked.Value)
            {
                update = 2;
            }
            if (Rcontrol.IsChecked.Value)
            {
                update = 3;
            }
            if (Rbase.IsChecked.Value)
            {
                update = 4;
            }
            UpdateUI(ProcessState.Connected);
        }
    }
}
