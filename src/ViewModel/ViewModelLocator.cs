/*
 * Registers the page view models in the SimpleIoc default container and exposes each one as a
 * property that resolves it through ServiceLocator, so XAML bindings can reach it. The constructor
 * must run before any getter, because it points ServiceLocator at SimpleIoc.Default.
 * SimpleIoc.Default is static, so registrations made by any locator instance land in the same
 * shared container.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace QuaroLix.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {


        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Must come first so that the later ServiceLocator.Current.GetInstance calls reach
            // this container.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<LetsStartViewModel>();
            SimpleIoc.Default.Register<ErrorViewModel>();
            SimpleIoc.Default.Register<HelpUsViewModel>();
            SimpleIoc.Default.Register<IncompatibleViewModel>();
            SimpleIoc.Default.Register<InstallingViewModel>();
            SimpleIoc.Default.Register<NotFoundViewModel>();
            SimpleIoc.Default.Register<LetsStartViewModel>();
            SimpleIoc.Default.Register<StorageFullViewModel>();
            SimpleIoc.Default.Register<LetsDoItViewModel>();
            SimpleIoc.Default.Register<ChooseDiskViewModel>();
            SimpleIoc.Default.Register<SuccessInstallViewModel>();
            SimpleIoc.Default.Register<InstallationFailedViewModel>();
            SimpleIoc.Default.Register<AnimationViewModel>();

            
        }

        public MainViewModel Main
        {
            get
            {
                // Without a key, GetInstance returns the container's cached default instance, so
                // every read of this property yields the same MainViewModel.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public LetsStartViewModel LetsStart
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LetsStartViewModel>();
            }
        }
        public ErrorViewModel Error
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ErrorViewModel>();
            }
        }

        public HelpUsViewModel HelpUs
        {
            get
            {
                return ServiceLocator.Current.GetInstance<HelpUsViewModel>();
            }
        }

        public IncompatibleViewModel Incompatible
        {
            get
            {
                return ServiceLocator.Current.GetInstance<IncompatibleViewModel>();
            }
        }

        public InstallingViewModel Installing
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InstallingViewModel>();
            }
        }

        /// <summary>
        /// Bindings must use the property name LetsDo, which is shorter than the LetsDoItViewModel
        /// type name.
        /// </summary>
        public LetsDoItViewModel LetsDo
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LetsDoItViewModel>();
            }
        }

        public NotFoundViewModel NotFound
        {
            get
            {
                return ServiceLocator.Current.GetInstance<NotFoundViewModel>();
            }
        }

        public StorageFullViewModel StorageFull
        {
            get
            {
                return ServiceLocator.Current.GetInstance<StorageFullViewModel>();
            }
        }

        public ChooseDiskViewModel ChooseDisk
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ChooseDiskViewModel>();
            }
        }

        public SuccessInstallViewModel SuccessInstall
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SuccessInstallViewModel>();
            }
        }

        public InstallationFailedViewModel InstallationFailed
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InstallationFailedViewModel>();
            }
        }

        public AnimationViewModel Animation
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AnimationViewModel>();
            }
        }

        /// <summary>
        /// Does nothing, so calling it leaves the cached view model instances in SimpleIoc.Default.
        /// </summary>
        public static void Cleanup()
        {

        }
    }
}
