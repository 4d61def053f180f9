using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using QuaroLix.Control;
using QuaroLix.Properties;
using QuaroLix.Util;
using QuaroLix.View;
using Shell32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Threading.Tasks;

/// <summary>
/// ViewModel for the MainView - main logic is implemented here. It supports next variations:
/// Welcome(LET'S START) - performs internet connectivity check and goes to the next View Welcome(HELP US) or Error View.
/// Welcome(HELP US) View - 2 radio buttons to set Analytics Option to true or false. Just goes to the next View - Welcome(LET'S START DO IT).
/// Welcome(LET'S START...) - goes to one of the Choose Disk View(has to accept the value of the number of usb drives detected),
///                                Storage Full View(shown if the resulted drive has been chosen and is not compliant with capacity rule, currently
///                                this rule is set to 50MB), Not Compatible View(shown if the resulted drive is not compliant with host filesystem rule)
///                                     or just directly Installation View, in case only one drive is detected and is already compliant
///                                         both to capacity and the host filesystem rule. In case we have any kind of failure during the installation - we are
///                                         displaying the Installation Failed View
/// Choose Disk View - represents chooser from few. initialization is implemented so its state is being kept during the next step. By clicking RETRY button
///                          this state can be resetted.
/// Storage Full View - displays in case the chosen drive exceeds storage capacity. 
/// Not Compatible View - displays in case the chosen drive doesn't comply with the host filesystem rule.
/// Not Found View - displays in case no presentation drives have been placed.
/// Installation View - performs necessary packages download and usb storage content replacement and displays both percentage and bread status. 
/// </summary>
namespace QuaroLix.ViewModel
{
    /// <summary>
    /// One view model drives the whole wizard by swapping CurrentViewModel. Each screen's view
    /// model is created once and cached in ViewModels.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region -Private Fields-

        private bool isError; //To Check if installation is error or not
        private ManagementEventWatcher _UsbDriveWatcher; //To Watch Management Notify
        private ObservableCollection<ChooseDiskItem> _DiskItems;
        private ViewModelBase _CurrentViewModel;
        private ViewModelBase _PreviousViewModel;
        private ChooseDiskItem _SelectedDisk;
        private ChooseDiskItem _TargetUsbDrive;
        private RelayCommand _LetStartCommand;
        private RelayCommand _SelectedItemToDiskCommand;
        private RelayCommand _CloseBtnCommand;
        private RelayCommand<object> _HelpUsBtnCommand;
        private RelayCommand _ErrorViewBackBtnCommand;
        private RelayCommand<object> _BackCommand;
        private RelayCommand _LetsDoItBtnCommand;
        private RelayCommand _SuccessOkBtnCommand;
        private RelayCommand _RetryCommand;
        private RelayCommand _QuiteInstallCommand;
        private RelayCommand _QuitCancelCommand;
        private RelayCommand _AnimationCloseBtnCommand;
        private bool _AnaliticsOption;
        private ObservableCollection<PageDotItem> _PageItems;
        private Action CurrentProcedure;
        private Installer installer;
        private static object _shellObject;
        private string _ErrorMessage;
        private bool _ChooseDiskRLButtonsVisible;
        private bool _IsUpdateMode;
        private RelayCommand _UpdateCommand;
        #endregion

        #region -Public Fields-

        /// <summary>
        /// Main View reference
        /// </summary>
        public MainView MainViewRef { get; set; }

        /// <summary>
        /// Installing View reference
        /// </summary>
        public InstallingView InstallingViewRef { get; set; }

        /// <summary>
        /// Close Windows reference
        /// </summary>
        public CloseWindow CloseWindowRef;

        /// <summary>
        /// Timer for changing the percentage text
        /// </summary>
        private DispatcherTimer percentageTextChangeTimer;

        /// <summary>
        /// Timer for changing the percentage
        /// </summary>
        private DispatcherTimer percentageChangeTimer;

        /// <summary>
        /// Container for the USB drive count value
        /// </summary>
        public int UsbDriveCount { get; set; }

        /// <summary>
        /// Container for the percentage progress value
        /// </summary>
        public int PercentageProgress = 0;

        /// <summary>
        /// Container for the DriveInfo objects
        /// </summary>
        public List<DriveInfo> DriveInfos { get; set; }

        /// <summary>
        /// List container for ViewModels
        /// </summary>
        public List<ViewModelBase> ViewModels { get; protected set; }

        #endregion

        #region -Autogenerated properties

        /// <summary>
        /// Error Message Property
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }

            set
            {
                _ErrorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// chooseDisk RightLeft Buttons Visible
        /// </summary>
        public bool ChooseDiskRLButtonsVisible
        {
            get
            {
                return _ChooseDiskRLButtonsVisible;
            }

            set
            {
                _ChooseDiskRLButtonsVisible = value;
                RaisePropertyChanged(() => ChooseDiskRLButtonsVisible); 
            } 
        }

        /// <summary>
        /// Disks Property
        /// </summary>
        public ObservableCollection<ChooseDiskItem> DiskItems
        {
            get
            {
                return _DiskItems;
            }

            set
            {
                _DiskItems = value;
                RaisePropertyChanged(() => DiskItems);
            }
        }

        public ObservableCollection<PageDotItem> PageItems
        {
            get
            {
                return _PageItems;
            }

            set
            {
                _PageItems = value;
                RaisePropertyChanged(() => _PageItems);
            }
        }

        /// <summary>
        /// Current View ModelType Property
        /// </summary>
        public ViewModelBase CurrentViewModel
        {
            get
            {
                return _CurrentViewModel;
            }

            set
            {
                _CurrentViewModel = value;
                RaisePropertyChanged(() => CurrentViewModel);
            }
        }

        public ViewModelBase PreviousViewModel
        {
            get
            {
                return _PreviousViewModel;
            }

            set
            {
                _PreviousViewModel = value;
                RaisePropertyChanged(() => PreviousViewModel);
            }
        }
        
        /// <summary>
        /// Selected Disk Property
        /// </summary>
        public ChooseDiskItem SelectedDisk
        {
            get
            {
                return _SelectedDisk;
            }

            set
            {
                _SelectedDisk = value;
                RaisePropertyChanged(() => SelectedDisk);
            }
        }

        public ChooseDiskItem TargetUsbDrive
        {
            get
            {
                return _TargetUsbDrive;
            }

            set
            {
                _TargetUsbDrive = value;
                RaisePropertyChanged(() => TargetUsbDrive);
            }
        }

        /// <summary>
        /// Is Update Mode Property
        /// </summary>
        public bool IsUpdateMode
        {
            get
            {
                return _IsUpdateMode;
            }

            set
            {
                _IsUpdateMode = value;
                RaisePropertyChanged(() => IsUpdateMode);
            }
        }
        #endregion

        #region -Constructor-

        public MainViewModel()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes the environment for building the first screen
        /// </summary>
        private void Initialize()
        {

            percentageTextChangeTimer = new DispatcherTimer();
            percentageChangeTimer = new DispatcherTimer();

            ViewModels = new List<ViewModelBase>();
            _DiskItems = new ObservableCollection<ChooseDiskItem>();
            _PageItems = new ObservableCollection<PageDotItem>();
            DriveInfos = new List<DriveInfo>();
            // Read before ReloadDriveInfos, which uses update mode to choose the target drive.
            _IsUpdateMode = ((App)Application.Current).isUpdateMode;

            ReloadDriveInfos();
            RegisterManagementEventWatching();

            _ChooseDiskRLButtonsVisible = false;


            InitializeTimer();

            // Update mode skips the wizard screens entirely; the install itself is started by
            // UpdateCommand.
            if (_IsUpdateMode)
            {
                GoToInstallingState();
            }

            else
            {
                GoToLetsStartState();
            }

        }
        #endregion

        #region -Commands-

        #region -Let's do it command-
        /// <summary>
        /// Gets the LetsDoItBtn command.
        /// </summary>
        public RelayCommand LetsDoItBtnCommand
        {
            get
            {
                return _LetsDoItBtnCommand
                ?? (_LetsDoItBtnCommand = new RelayCommand(
                    () =>
                    {
                        App.Log.Info("LetsDoItBtnCommand recieved, processing");
                        CurrentProcedure = Install;
                        CurrentProcedure();
                    }));
            }
        }
        #endregion

        #region -Error ViewBack button click command-
        /// <summary>
        /// Gets the ErrorViewBackBtn command.
        /// </summary>
        public RelayCommand ErrorViewBackBtnCommand
        {
            get
            {
                return _ErrorViewBackBtnCommand
                ?? (_ErrorViewBackBtnCommand = new RelayCommand(
                    () =>
                    {
                        App.Log.Info("ErrorViewBackBtnCommand recieved, processing");
                        ResolveErrorBackButtonView();
                    }));
            }
        }
        #endregion

        #region -Disk selected command-
        /// <summary>
        /// Gets the SelectedItemToDisk command
        /// Sets the target drive to be further used
        /// </summary>
        public RelayCommand SelectedItemToDiskCommand
        {
            get
            {
                return _SelectedItemToDiskCommand
                ?? (_SelectedItemToDiskCommand = new RelayCommand(
                    () =>
                    {
                        App.Log.Info("SelectedItemToDiskCommand recieved, processing");
                        CurrentProcedure = ResolveDiskItemClick;
                        CurrentProcedure();
                    }));
            }
        }
        #endregion

        #region -Let's Start command-
        /// <summary>
        /// Gets the LetStart command.
        /// Switches to the next screen and loads fresh disks list
        /// </summary>
        public RelayCommand LetStartCommand
        {
            get
            {
                return _LetStartCommand
                ?? (_LetStartCommand = new RelayCommand(
                    () =>
                    {
                        App.Log.Info("LetStartCommand recieved, processing");
                        ResolveLetsStartButtonClick();
                    }));
            }
        }
        #endregion

        #region -Close button command-
        /// <summary>
        /// Gets the CloseBtnClick command.
        /// Closes down the App
        /// </summary>
        public RelayCommand CloseBtnCommand
        {
            get
            {
                return _CloseBtnCommand
                ?? (_CloseBtnCommand = new RelayCommand(
                    () =>
                    {
                        App.Log.Info("CloseBtnCommand recieved, processing");
                        CloseWindowRef = new CloseWindow();
                        App.Log.Info("CloseBtnCommand recieved, showing CloseDialog");
                        // ShowDialog blocks until the dialog closes.
                        CloseWindowRef.ShowDialog();
                    }));
            }
        }
        #endregion

        #region -Help Us button command-
        /// <summary>
        /// Gets the HelpUsButtonClick command.
        /// Analytics option configuration command
        /// </summary>
        public RelayCommand<object> HelpUsBtnCommand
        {
            get
            {
                return _HelpUsBtnCommand
                ?? (_HelpUsBtnCommand = new RelayCommand<object>(
                    (param) =>
                    {
                        App.Log.Info("HelpUsBtnCommand recieved, processing");
                        // Boolean.Parse accepts only "true" or "false", in any case and with
                        // surrounding whitespace ignored. Any other text throws FormatException;
                        // null throws ArgumentNullException.
                        bool opts = Boolean.Parse(param as string);

                        // Updating the analytics flag based on user choice

                        _AnaliticsOption = false;

                        if (opts)
                        {
                            _AnaliticsOption = true;
                        }

                        App.Log.Info("HelpUsBtnCommand recieved, analytics option is " + opts.ToString());
                        CurrentProcedure = ResolveHelpUsButtonClick;
                        CurrentProcedure();

                    }));
            }
        }
        #endregion

        #region -Arrow Left-Right Commands-
        public RelayCommand<object> BackCommand
        {
            get
            {
                return _BackCommand
                ?? (_BackCommand = new RelayCommand<object>(
                    (param) =>
                    {
                        App.Log.Info("BackCommand recieved, processing");
                        App.Log.Info("BackCommand recieved, param=" + param.ToString());
                        BackCommandStateHelper(param);
                    }));
            }
        }
        #endregion

        #region -Success OK button command-
        /// <summary>
        /// Gets the SuccessOkBtnCommand command
        /// Results in later App shutdown and restart
        /// </summary>
        public RelayCommand SuccessOkBtnCommand
        {
            get
            {
                return _SuccessOkBtnCommand
                ?? (_SuccessOkBtnCommand = new RelayCommand(
                    () =>
                    {
                        App.Log.Info("SuccessCloseBtnCommand recieved, processing");
                        SuccessCommandHelper();
                    }));
            }
        }

        #endregion

        #region -Retry button command-
        /// <summary>
        /// Gets the RetryCommand command
        /// Reloads initial UI state
        /// </summary>
        public RelayCommand RetryCommand
        {
            get
            {
                return _RetryCommand
                ?? (_RetryCommand = new RelayCommand(
                    () =>
                    {
                        App.Log.Info("RetryCommand recieved, processing");
                        App.Log.Info("RetryCommand recieved, returning to the initial state");
                        // Runs the whole setup again: drive reload, watcher registration, timer
                        // setup and the first screen.
                        Initialize();
                    }));
            }
        }
        #endregion

        #region -Animation Close button command-
        /// <summary>
        /// Gets the AnimationCloseBtnCommand command
        /// Shuts down the installer
        /// </summary>
        public RelayCommand AnimationCloseBtnCommand
        {
            get
            {
                return _AnimationCloseBtnCommand
                ?? (_AnimationCloseBtnCommand = new RelayCommand(
                    () =>
                    {
                        App.Log.Info("AnimationCloseBtnCommand recieved, App shutdown, just before shutting down the installer");
                        // Shuts down without starting the installed app, unlike ShutDownApp after
                        // a successful update.
                        Application.Current.Shutdown();
                    }));

            }

        }
        #endregion

        #region -Quit Install command-
        /// <summary>
        /// Gets the QuiteInstallation command
        /// Completely quits the installation
        /// </summary>
        public RelayCommand QuiteInstallCommand
        {
            get
            {
                return _QuiteInstallCommand
                ?? (_QuiteInstallCommand = new RelayCommand(
                    () =>
                    {
                        App.Log.Info("QuiteInstallCommand recieved, processing");
                        // Closes the dialog opened by CloseBtnCommand, which is the only place
                        // that sets CloseWindowRef.
                        CloseWindowRef.Close();
                    }));
            }
        }
        #endregion

        #region -QuitCancelCommand-
        /// <summary>
        /// Gets the QuitCancelCommand command
        /// Closes the application
        /// </summary>
        public RelayCommand QuitCancelCommand
        {
            get
            {
                return _QuitCancelCommand
                ?? (_QuitCancelCommand = new RelayCommand(
                    ()=>
                    {
                        App.Log.Info("QuitCancelCommand recieved, processing");
                        App.Log.Info("QuitCancelCommand recieved, App shutdonw, just before shutting down the app");
                        ShutDownApp();
                    }));
            }
        }
        #endregion

        #region -Update Command-
        /// <summary>
        /// Gets the Automatical Update Command
        /// If the App is in Update Mode, this command automaticaly starts the installation
        /// </summary>
        public RelayCommand UpdateCommand
        {
            get
            {
                return _UpdateCommand
                ?? (_UpdateCommand = new RelayCommand(
                    () =>
                    {
                        UpdateCommandHelper();
                    }));
            }
        }
        #endregion

        #endregion

        #region -State Methods-

        /// <summary>
        /// Displays Let's Start view
        /// </summary>
        private void GoToLetsStartState()
        {
            App.Log.Info("LetStartState called");
            // Reusing the cached instance keeps a screen's state between visits, such as the
            // chooser's selection.
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(LetsStartViewModel));
            if (vm == null) { vm = new LetsStartViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }

        /// <summary>
        /// Displays Help Us View HelpUsView
        /// </summary>
        private void GoToHelpUsState()
        {
            App.Log.Info("HelpUsState called");
            // Drives are reloaded on entering the analytics screen, so UsbDriveCount and
            // TargetUsbDrive are current when the user moves on.
            ReloadDriveInfos();
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(HelpUsViewModel));
            if (vm == null) { vm = new HelpUsViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }

        /// <summary>
        /// Displays Let's Do It view
        /// </summary>
        private void GoToLetsDoItState()
        {
            App.Log.Info("LetsDoItState called");
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(LetsDoItViewModel));
            if (vm == null) { vm = new LetsDoItViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }


        /// <summary>
        /// Displays Error view
        /// </summary>
        private void GoToErrorState()
        {
            App.Log.Info("ErrorState called");
            // Shows the header again after installing or animation hid it. Both timers stop so the
            // percentage freezes.
            MainViewRef.head.Visibility = System.Windows.Visibility.Visible;
            percentageTextChangeTimer.Stop();
            percentageChangeTimer.Stop();
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(ErrorViewModel));
            if (vm == null) { vm = new ErrorViewModel(); ViewModels.Add(vm); }
            // The installing screen is never stored as the previous view, so Back on the error
            // screen returns to the screen before installation.
            if (CurrentViewModel.GetType() != typeof(InstallingViewModel))
                PreviousViewModel = CurrentViewModel;
            CurrentViewModel = vm;
        }

        /// <summary>
        /// Displays Choose Dist Menu view
        /// </summary>
        private void GoToDiskViewState()
        {
            App.Log.Info("DiskViewState called");
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(ChooseDiskViewModel));
            if (vm == null) { vm = new ChooseDiskViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }

        /// <summary>
        /// Displays incompatible
        /// </summary>
        private void GoToIncompatibleState()
        {
            App.Log.Info("IncompatibleState called");
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(IncompatibleViewModel));
            if (vm == null) { vm = new IncompatibleViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }

        /// <summary>
        /// Displays Storage Full view
        /// </summary>
        private void GoToStorageFullState()
        {
            App.Log.Info("StorageFullState called");
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(StorageFullViewModel));
            if (vm == null) { vm = new StorageFullViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }

        /// <summary>
        /// Displays Not Found view
        /// </summary>
        private void GoToNotFoundState()
        {
            App.Log.Info("NotFoundState called");
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(NotFoundViewModel));
            if (vm == null) { vm = new NotFoundViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }


        /// <summary>
        /// Displays InstallingView
        /// </summary>
        private void GoToInstallingState()
        {
            App.Log.Info("InstallingState called");
            IsUpdateMode = ((App)Application.Current).isUpdateMode;
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(InstallingViewModel));
            if (vm == null) { vm = new InstallingViewModel(); ViewModels.Add(vm); }
            // Coming from the error screen keeps the earlier PreviousViewModel, so the error
            // screen is never a Back target.
            if (CurrentViewModel as ErrorViewModel == null)
                PreviousViewModel = CurrentViewModel;
            CurrentViewModel = vm;
        }

        /// <summary>
        /// Displays SuccessInstallView
        /// </summary>
        private void GoToSuccessInstallState()
        {
            App.Log.Info("SuccessInstallState called");
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(SuccessInstallViewModel));
            if (vm == null) { vm = new SuccessInstallViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }

        /// <summary>
        /// Displays InstallationFailedView
        /// </summary>
        private void GoToInstallationFailedState()
        {
            App.Log.Info("InstallationFailedState called");
            MainViewRef.head.Visibility = System.Windows.Visibility.Visible;
            percentageTextChangeTimer.Stop();
            percentageChangeTimer.Stop();
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(InstallationFailedViewModel));
            if (vm == null) { vm = new InstallationFailedViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }

        /// <summary>
        /// Displays ANimation View
        /// </summary>
        private void GoToAnimationState()
        {
            // The header stays collapsed for the whole animation screen.
            MainViewRef.head.Visibility = System.Windows.Visibility.Collapsed;
            App.Log.Info("AnimationState called");
            ViewModelBase vm = ViewModels.FirstOrDefault(vm1 => vm1.GetType() == typeof(AnimationViewModel));
            if (vm == null) { vm = new AnimationViewModel(); ViewModels.Add(vm); }
            CurrentViewModel = vm;
        }
        #endregion Ends

        #region -Event Handlers-

        /// <summary>
        /// Resolves the Lets Start Click event. Checks for internet connection.
        /// In case the connection is proper, goes either to Analytics View, or to CHoose the Disc View
        /// Depending on the current mode, if the USB drives have been already reloaded trigger
        /// In the other case - goes to Analytics View
        /// </summary>
        private void ResolveLetsStartButtonClick()
        {
            bool internetConnectionPassed = InternetConnection.CheckForInternetConnection();

            // If the connection is fine
            if (internetConnectionPassed)
            {
                // Double check for the installation mode
                if (((App)Application.Current).isExportMode)
                {
                    // Export mode skips the analytics screen and goes straight to drive resolution
                    // after a fresh reload.
                    App.Log.Info("LetStartCommand recieved, we are in export mode, going to Disk Views (depending on USB drives amount)");
                    ReloadDriveInfos();
                    CurrentProcedure = ResolveHelpUsButtonClick;
                    CurrentProcedure();
                }
                else
                {
                    App.Log.Info("LetStartCommand recieved, we are in usual mode, going to Analytics View ");
                    CurrentProcedure = GoToHelpUsState;
                    CurrentProcedure();
                }
            }
            else
            {
                // On failure the error screen is shown, and this method is recorded as the current
                // procedure.
                GoToErrorState();
                CurrentProcedure = ResolveLetsStartButtonClick;
            }
        }

        /// <summary>
        /// Resolves the Help Us Button Click event
        /// Depending on number of USB drives changes the View.
        /// </summary>
        private void ResolveHelpUsButtonClick()
        {
            // Compatibility is tested before free space, so a drive that is both NTFS and full
            // shows the incompatible screen. With one drive, a missing target also counts as
            // incompatible.
            if (UsbDriveCount > 0)
            {
                if (UsbDriveCount == 1)
                {
                    if ((TargetUsbDrive != null) && TargetUsbDrive.IsDiskCompatible)
                    {
                        if (TargetUsbDrive.IsSpaceAvailable)
                        {
                            GoToLetsDoItState();
                        }
                        else
                        {
                            GoToStorageFullState();
                        }
                    }
                    else
                    {
                        GoToIncompatibleState();
                    }
                }
                else
                {
                    // Two or more drives always go through the chooser, even if only one of them
                    // is usable.
                    GoToDiskViewState();
                }
            }
            else
            {
                GoToNotFoundState();
            }
        }


        private void BackCommandState(object param)
        {
            App.Log.Info("BackCommandStateHelper called");
            string state = param as string;


            switch (state)
            {
                case "GoToLetsStartState":
                {
                    GoToLetsStartState();
                    break;
                }   

                case "GoToHelpUsState":
                {
                    // With several drives, Back from the chooser leaves the drive step. Back from
                    // any later screen returns to the chooser and clears the selection.
                    if(UsbDriveCount > 1)
                    {
                        if (CurrentViewModel as ChooseDiskViewModel != null)
                        {
                            // Export mode has no analytics screen, so Back goes to the start
                            // instead.
                            if (((App)Application.Current).isExportMode)
                            {
                                GoToLetsStartState();
                            }
                            else
                            {
                                GoToHelpUsState();
                            }
                            
                        }
                        else
                        {
                            SelectedDisk.IsSelected = false;
                            GoToDiskViewState();
                        }
                    }
                    else
                    {
                        // With zero or one drive there is no chooser to return to.
                        if(((App)Application.Current).isExportMode)
                        {
                            GoToLetsStartState();
                        }
                        else
                        {
                            GoToHelpUsState();
                        }
                        
                    }
                    
                    break;
                }
                    
            }
        }

        /// <summary>
        /// Resolves the Back Command Call from the events of Left and Right Arrow
        /// </summary>
        /// <param name="param"></param>
        private void BackCommandStateHelper(object param)
        {
            App.Log.Info("BackCommandStateHelper called");
            // Relies on ToString giving the full type name with exactly two namespace parts, so
            // index 2 is the class name, as in QuaroLix.ViewModel.HelpUsViewModel.
            var curVM = CurrentViewModel.ToString().Split('.');
            var curModel = curVM[2];
            App.Log.Info("BackCommandStateHelper recieved, param=" + curModel);

            switch (curVM[2])
            {
                case "HelpUsViewModel":
                {
                    BackCommandState("GoToLetsStartState");
                    break;
                }
                
                case "ErrorViewModel":
                {
                    BackCommandState("GoToLetsStartState");
                    break;
                }
                // Every other screen backs toward the analytics step, which BackCommandState
                // resolves further by drive count and mode.
                default:
                {
                    BackCommandState("GoToHelpUsState");
                    break;
                }
            }
        }

        /// <summary>
        /// Resolves the Error View Back Button CLick event
        /// In case number of disks is not 0 - changes the view to the previous one, otherwise - resets to the initial view
        /// </summary>
        private void ResolveErrorBackButtonView()
        {
            // With no drives listed, the wizard restarts rather than returning to an earlier
            // screen.
            if(DiskItems.Count == 0)
            {
                GoToLetsStartState();
            }
            else
            {
                CurrentViewModel = PreviousViewModel;
            }
        }

        #endregion

        #region -Helper Methods-

        /// <summary>
        /// Gives the knowledge about error state
        /// </summary>
        /// <returns>true in case the installation error occured</returns>
        public bool IsErrorState()
        {
            return isError;
        }

        /// <summary>
        /// Check disk if selected and sets as a SelectedDisk
        /// </summary>
        public void ResolveDiskItemClick()
        {
            if (SelectedDisk != null)
            {
                TargetUsbDrive = SelectedDisk;
                // A drive that is incompatible, full or not selected still becomes the target, but
                // the chooser stays on screen.
                if (TargetUsbDrive.IsDiskCompatible && TargetUsbDrive.IsSpaceAvailable && TargetUsbDrive.IsSelected)
                {
                    GoToLetsDoItState();
                }
            }
        }

        /// <summary>
        /// Resolves the Automatical Update Action
        /// </summary>
        private void UpdateCommandHelper()
        {
            // Does nothing outside update mode, so the command can be bound on every start.
            if (IsUpdateMode == true)
            {
                MainViewRef.head.Visibility = System.Windows.Visibility.Collapsed;
                // ApplicationIdle delays Install until pending input, layout and render work is
                // done, so the collapsed header takes effect first.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    Install();
                }));
            }
        }

        /// <summary>
        /// Resolves the SuccessOKbutton command action
        /// Stops the App or resets the configuration if export mode is enabled
        /// </summary>
        private void SuccessCommandHelper()
        {
            if (IsUpdateMode == true)
            {
                ShutDownApp();
            }
            else
            {
                bool isExportMode = ((App)Application.Current).isExportMode;
                // Export work runs only when the desktop app is installed. Otherwise export mode
                // goes straight to the animation.
                if (isExportMode && installer.CheckInstalledDesktopApp())
                {
                    App.Log.Info("SuccessCloseBtnCommand recieved, we are in export mode, and desktop app is installed");
                    installer.ExportConfig(installer.GetDesktopAppPath());

                    // We have to clean up a little - Installer creates a temp folder, which should be 
                    // deleted when we are switching to the export mode.

                    if (Directory.Exists(Path.Combine(Path.GetTempPath(), Constants.QuaroLix)))
                    {
                        Directory.Delete(Path.Combine(Path.GetTempPath(), Constants.QuaroLix), true);
                    }

                    // Runs after the temp package folder has been removed.
                    installer.PatchSettingsJSONFile();
                }
                
                // The analytics choice is written only outside export mode, matching the export
                // flow, which skips the analytics screen.
                if (!isExportMode)
                {
                    App.Log.Info("SuccessCloseBtnCommand recieved, we are in usual mode");
                    installer.UpdateAnalyticsOption(_AnaliticsOption);
                }

                GoToAnimationState();
            }
        }


        /// <summary>
        /// Resolves the ShutDown Application action
        /// </summary>
        private void ShutDownApp()
        {
            // The installed app is restarted only after a successful update. Any other update
            // outcome just shuts down.
            if(IsUpdateMode == true && CurrentViewModel as SuccessInstallViewModel!=null)
            {
                App.Log.Info("ShutDownApp  - update mode is enabled and we have successfully updated the application");
                StartApp();
            }

            App.Log.Info("ShutDownApp  - shutting down the application completely");
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Starts the installed Presentation Lite application
        /// </summary>
        private void StartApp()
        {
            string installExePath = string.Empty;
            var installPath = ((App)Application.Current).installPath;
            installExePath = System.IO.Path.Combine(installPath, @"GarlanixPresentation\Software\Windows\GarlanixPresentation.exe");

            // A missing executable is only logged; ShutDownApp still shuts down afterwards.
            if (File.Exists(installExePath))
            {
                App.Log.Info("GarlanixPresentationLite Launching exe " + installExePath + Environment.NewLine);
                ProcessStartInfo pro = new ProcessStartInfo();
                pro.FileName = installExePath;
                pro.UseShellExecute = true;
                // Arguments starts empty, so += leaves it as exactly "/showmenu".
                pro.Arguments += "/showmenu";
                Process.Start(pro);
            }
            else
            {
                App.Log.Info("GarlanixPresentationLite - Cannot find QuaroLix path " + @"'" + installExePath + @"'" + Environment.NewLine);
            }
        }
        #endregion

        #region -Async Methods-

        /// <summary>
        /// Downloading zip package containing packages
        /// </summary>
        private async Task<bool> DownloadInstallationPackage()
        {
            App.Log.Info("DownloadInstallationPackage just before the start");
            Downloader downloader = new Downloader();
            downloader.appVersion = ((App)Application.Current).appVersion;
            downloader.prodVersion = ((App)Application.Current).prodVersion;
            // Task.Run keeps the blocking download off the UI thread.
            bool result = await Task.Run(() => downloader.Download());
            App.Log.Info("DownloadInstallationPackage result=" + result);
            return result;
        }

        /// <summary>
        /// Performs the packages download and the installation
        /// </summary>
        private async void Install()
        {
            // Steps run strictly in order: stop the running app, download, back up the config
            // (update mode), install, restore the config, then show success. Any failed step ends
            // on the failed screen.
            App.Log.Info("Install called, just before the start");
            try
            {
                // Updating the View
                if(IsUpdateMode == false)
                {
                    // In update mode the installing screen is already current from Initialize, so
                    // the view is not switched again.
                    MainViewRef.head.Visibility = System.Windows.Visibility.Collapsed;
                    GoToInstallingState();
                }

                // Starting the Packages Download Process

                string destinationRootPath = ((App)Application.Current).installPath;
                string rootPath = string.Empty;

                if (((App)Application.Current).isExportMode)
                {
                    // GetTempPath ends with a backslash, so plain concatenation names a folder
                    // inside the temp directory. SuccessCommandHelper deletes this same folder in
                    // export mode.
                    rootPath = Path.GetTempPath() + Constants.QuaroLix;
                }
                else
                {
                    // Outside export mode, the packages are taken relative to the folder of the
                    // running executable.
                    rootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }

                installer = new Installer();
                installer.RootFolderPath = rootPath;
                // When the app was started without an install path, the drive chosen in the wizard
                // becomes the destination.
                installer.DestinationRootPath = destinationRootPath == "" ? TargetUsbDrive.SelectedDisk : destinationRootPath;
                installer.MainVM = this;
                
                
                // Reset before the timers start, so a repeated install counts up from 0 again.
                PercentageProgress = 0;
                percentageTextChangeTimer.Start();
                percentageChangeTimer.Start();

                // Shut the App down
                App.Log.Info("Install - just before the start, shutting down the app");

                // The running presentation app must be shut down before anything is downloaded. If
                // that fails, nothing is downloaded and the failed screen is shown.
                bool appShutdown = installer.ShutdownApp();


                if (appShutdown)
                {

                    App.Log.Info("Install - just before the start, app has been successfully shut down");
                    // The download runs on a thread pool thread, so the dispatcher timers keep
                    // ticking meanwhile.
                    var packagesDownloaded = await DownloadInstallationPackage();

                    // Case when packages are downloaded
                    if (packagesDownloaded)
                    {
                        App.Log.Info("Install - just before the start, packages has been successfully downloaded, installing");

                        // Automatic increments end once the download finishes. The text timer
                        // keeps running, so later changes to PercentageProgress still appear.
                        percentageChangeTimer.Stop();
                        percentageTextChangeTimer.Start();

                        // Update Specific Routine
                        if (IsUpdateMode)
                        {
                            // In update mode the configuration is backed up before the installer
                            // replaces the drive contents. It is restored only on success.
                            installer.BackupConfig();
                        }

                        // Allowing user to see the percentage progress change
                        await Task.Delay(500);

                        // Performing the cleanup and installation
                        await Task.Run(() => RunInstaller());
                        // Success needs both installer.Result and a progress of exactly 100. Below
                        // 100, the wait continues in UpdateCompletionProgressPercentage.
                        if (installer.Result)
                        {
                            if (PercentageProgress == 100)
                            {
                                // Update Specific Routine
                                if (IsUpdateMode)
                                {
                                    installer.RestoreConfigFtomBackup();
                                }

                                GoToSuccessInstallState();
                            }

                            else
                            {
                                await Task.Run(() => UpdateCompletionProgressPercentage());
                            }
                        }

                        else
                        {
                            // An error screen that is already showing is left in place rather than
                            // replaced by the failed screen.
                            if (!(CurrentViewModel is ErrorViewModel))
                                GoToInstallationFailedState();
                        }


                    }


                    else
                    {
                        if (!(CurrentViewModel is ErrorViewModel))
                            GoToInstallationFailedState();
                    }

                }

                else
                {
                    if (!(CurrentViewModel is ErrorViewModel))
                        GoToInstallationFailedState();
                }

            }
            catch (Exception ex)
            {
                // Any exception from the steps above lands here. As an async void method, Install
                // has no caller that could observe it.
                GoToInstallationFailedState();
                App.Log.Error("Installing packages error occured " + ex.Message);
            }
        }

        /// <summary>
        /// Waits until the progress has passed 100% and the installation has succeeded, then shows the success view
        /// </summary>
        private async Task UpdateCompletionProgressPercentage()
        {
            // Polls every 500 ms and exits only when PercentageProgress is above 100 and
            // installer.Result is true. Within this class the timer raises the value to 50 at
            // most.
            do
            {
                await Task.Delay(500);
            } while (PercentageProgress <= 100 || !installer.Result);

            // The loop runs off the UI thread, so the success screen is reached through the
            // dispatcher.
            await Application.Current.Dispatcher.BeginInvoke(new Action(CompleteInstallation));
        }

        /// <summary>
        /// Restores the configuration in update mode and displays the success view
        /// </summary>
        private void CompleteInstallation()
        {
            // Update Specific Routine
            if (IsUpdateMode)
            {
                installer.RestoreConfigFtomBackup();
            }

            GoToSuccessInstallState();
        }
        #endregion

        #region -Other Methods- 
        /// <summary>
        /// Checks whether the drive complies with the host filesystem rule
        /// </summary>
        /// <param name="disk">Disc info</param>
        /// <returns>false in case the drive is formatted as NTFS</returns>
        private bool IsDriveCompatible(DriveInfo disk)
        {
            // Only NTFS is rejected. Any other reported format, FAT32 and exFAT included, passes.
            if (disk.DriveFormat == "NTFS")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Changes the percentage text on timer.
        /// </summary>
        private void percentageTextChangeTimer1_Tick(object sender, EventArgs e)
        {
            // Values from 0 to 100 are displayed. 101 is never displayed; it stops both timers
            // instead.
            if (PercentageProgress < 101)
            {
                InstallingViewRef.PercentageCount = PercentageProgress.ToString();
            }
                
            if (PercentageProgress == 101)
            {
                percentageTextChangeTimer.Stop();
                percentageChangeTimer.Stop();
            }
        }

        /// <summary>
        /// Changes the percentage value on timer
        /// </summary>
        private void percentageChangeTimer1_Tick(object sender, EventArgs e)
        {
            // Fake progress while downloading: one point per 1000 ms tick, so reaching 50 takes
            // about 50 seconds. Past 50 this timer adds nothing.
            if (PercentageProgress < 50)
            {
                PercentageProgress++;
            }
        }

        /// <summary>
        /// Initializes the both timers 
        /// </summary>
        private void InitializeTimer()
        {
            // Update Percentage Text
            percentageTextChangeTimer.Tick += new EventHandler(percentageTextChangeTimer1_Tick);
            // The text refreshes every 300 ms, faster than the 1000 ms increment, so each new
            // value appears within a third of a second.
            percentageTextChangeTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            // Update Percentage Align
            percentageChangeTimer.Tick += new EventHandler(percentageChangeTimer1_Tick);
            percentageChangeTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
        }


        /// <summary>
        /// Reloads all drives for the final list
        /// </summary>
        private void ReloadDriveInfos()
        {
            // Minimum free space, in bytes. A drive with exactly 50,000,000 bytes free counts as
            // full, because the test below is a strict greater-than.
            long minimumFreeSpaceAvailable = 50000000;

            try
            {
                var d = QuaroLix.Util.UsbDriveListProvider.GetAllRemovableDrives();
                // The projection is deferred, so the DriveInfo properties are read only when
                // ToList runs below, after DiskItems has been cleared.
                var xs = d.Select(x => new ChooseDiskItem
                {
                    DiskName = String.IsNullOrEmpty(x.VolumeLabel) ? GetDefaultLabel(x) : x.VolumeLabel,
                    SelectedDisk = x.Name,
                    DriveFormat = x.DriveFormat,
                    IsSpaceAvailable = x.AvailableFreeSpace > minimumFreeSpaceAvailable,
                    IsDiskCompatible = IsDriveCompatible(x),
                    DiskDescription = x.DriveFormat == "NTFS" ? Resources.IncompatibleDrive :  x.AvailableFreeSpace > minimumFreeSpaceAvailable?"" : Resources.StorageFullDrive
                });


                DiskItems.Clear();
                xs.Distinct().ToList().ForEach(i => DiskItems.Add(i));
                PageItems.Clear();
            }

            catch (Exception ex)
            {
                App.Log.Error("ReloadDriveInfos error occured " + ex.Message);
            }
           
            // Only for development use
            if (((App)Application.Current).IsTestMode)
            {
                // Fake entries are added after the real ones, so they count toward UsbDriveCount
                // and the page dots.
                ChooseDiskItem i = new ChooseDiskItem { DiskName = "Fake USB #1", DiskDescription = Resources.StorageFullDrive };
                ChooseDiskItem i1 = new ChooseDiskItem { DiskName = "Fake USB #2" , DiskDescription = Resources.IncompatibleDrive};
                ChooseDiskItem i2 = new ChooseDiskItem { DiskName = "Fake USB #3" , DiskDescription = Resources.IncompatibleDrive};
                ChooseDiskItem i3 = new ChooseDiskItem { DiskName = "Fake USB #4" , DiskDescription = Resources.StorageFullDrive};
                ChooseDiskItem i4 = new ChooseDiskItem { DiskName = "Fake USB #5" , DiskDescription = Resources.IncompatibleDrive};
                ChooseDiskItem i5 = new ChooseDiskItem { DiskName = "Fake USB #6" , DiskDescription = Resources.StorageFullDrive };


                DiskItems.Add(i);
                DiskItems.Add(i1);
                DiskItems.Add(i2);
                DiskItems.Add(i3);
                DiskItems.Add(i4);
                DiskItems.Add(i5);


            }

            // Three drives fit on one chooser page, so the dot count is the count divided by 3,
            // rounded up. For example, 7 drives give 2 full pages plus 1 for the remainder, so 3
            // dots; 6 drives give exactly 2.
            int numberOfPages = DiskItems.Count/3;
            int remainder = DiskItems.Count%3;

            if (remainder != 0 && numberOfPages > 0)
            {
                PageItems.Add(new PageDotItem());
            }

            // A do-while, so at least one dot is always added. With 0 drives numberOfPages starts
            // at 0, the body runs once, and 1 dot remains.
            do
            {
                PageItems.Add(new PageDotItem());
                numberOfPages--;

            } while (numberOfPages > 0);

            // The arrows appear only when the list needs more than one page.
            ChooseDiskRLButtonsVisible = DiskItems.Count > 3;

            // In update mode the target is the listed drive whose root equals installPath, and
            // UsbDriveCount is left unchanged. If no drive matches, TargetUsbDrive becomes null.
            if (IsUpdateMode)
            {
                TargetUsbDrive = DiskItems.FirstOrDefault(x => x.SelectedDisk == ((App)Application.Current).installPath);
            }
            else
            {
                UsbDriveCount = DiskItems.Count;
                // With exactly one drive, it becomes the target without a click. With none or
                // several, the current target is kept.
                if (DiskItems.Count() == 1)
                {
                    TargetUsbDrive = DiskItems.FirstOrDefault();
                }

                // Only screens whose content depends on the drive list are re-resolved, so an
                // insertion or removal updates them. The start, analytics, installing and result
                // screens stay put.
                if ((CurrentViewModel as ChooseDiskViewModel) != null ||
                        (CurrentViewModel as LetsDoItViewModel) != null ||
                        (CurrentViewModel as NotFoundViewModel) != null ||
                        (CurrentViewModel as StorageFullViewModel) != null ||
                        (CurrentViewModel as IncompatibleViewModel) != null)
                {
                    ResolveHelpUsButtonClick();
                }
            }

            
        }


        /// <summary>
        /// Registers management event watching
        /// </summary>
        private void RegisterManagementEventWatching()
        {   
            _UsbDriveWatcher?.Stop();
            _UsbDriveWatcher?.Dispose();
            _UsbDriveWatcher = new ManagementEventWatcher();
            var query = new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent");
            _UsbDriveWatcher.EventArrived += new EventArrivedEventHandler(_usbDriveWatcher_EventArrived);
            _UsbDriveWatcher.Query = query;
            _UsbDriveWatcher.Start();
        }

        /// <summary>
        /// Watches USB Insertion or removal. Updates the UI by Reloading the drives and performing the checks
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void _usbDriveWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // WMI raises this on a watcher thread, not the UI thread, so all collection and screen
            // work below is marshalled through the dispatcher.
            var EventArrivedType = (UsbDriveEventType)Convert.ToInt16(e.NewEvent.Properties["EventType"].Value);
            // DriveName comes without a trailing backslash. One is added so it can equal
            // SelectedDisk, which holds DriveInfo.Name, such as "E:\".
            var EventArrivedDriveName = e.NewEvent.Properties["DriveName"].Value.ToString() + @"\";


            if (EventArrivedType == UsbDriveEventType.Inserted)
            {
                // Invoke blocks the watcher thread until the reload has finished.
                Application.Current.Dispatcher.Invoke(() => { ReloadDriveInfos(); });
            }
            if (EventArrivedType == UsbDriveEventType.Removed)
            {
                // BeginInvoke queues the work and returns at once.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (TargetUsbDrive != null)
                    {
                        // Removing the target drive fails the installation only while the
                        // installing screen is shown. On any other screen the list is just
                        // reloaded.
                        if (EventArrivedDriveName == TargetUsbDrive.SelectedDisk && CurrentViewModel as InstallingViewModel != null)
                        {
                            GoToInstallationFailedState();
                            // Cleared before the reload below, which assigns a target again if
                            // exactly one drive remains.
                            TargetUsbDrive = null;
                        }
                    }
                    ReloadDriveInfos();
                }));
            }
        }

        /// <summary>
        /// Returns the default label name for the disc
        /// </summary>
        /// <param name="disk">Disc info</param>
        /// <returns>String containing the default Label</returns>
        private string GetDefaultLabel(DriveInfo disk)
        {
            // Creates a new Shell.Application COM object on each call and keeps it in the static
            // field.
            _shellObject = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));
            if (_shellObject != null)
            {
                Folder2 folder = (Folder2)_shellObject.GetType().InvokeMember("NameSpace", System.Reflection.BindingFlags.InvokeMethod, null, _shellObject, new object[] { disk.Name });

                if (folder != null)
                {
                    FolderItem info = folder.Self;
                    // Removes the last five characters of the shell display name to form the
                    // label. This runs only for drives without a volume label.
                    if (info.Name != null)
                        return info.Name.Substring(0, info.Name.Length - 5);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Performs an initial installation
        /// Extracts all packages, performs cleanup of the usb device, installs other packages
        /// </summary>
        /// <returns>Result of the installer</returns>
        private bool RunInstaller()
        {
            return installer.Install();
        }
        #endregion Ends
    }
}
