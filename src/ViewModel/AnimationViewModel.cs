using GalaSoft.MvvmLight;

namespace QuaroLix.ViewModel
{
    // helper class to fix the Cider to set the DataContext of per control
    public class AnimationViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds no state or commands. ViewModelBase supplies property change notification.
        /// </summary>
        public AnimationViewModel()
        {

        }
    }
}
