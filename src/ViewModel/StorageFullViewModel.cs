/*
 * Empty view model with no state or commands, registered and served by ViewModelLocator.
 */
using GalaSoft.MvvmLight;

namespace QuaroLix.ViewModel
{
    public class StorageFullViewModel : ViewModelBase
    {
        public StorageFullViewModel()
        {

        }
    }
}
