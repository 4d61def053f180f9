/*
 * Code-behind for the main user control: after building its XAML, it fetches the main view model
 * from the application's Locator resource and gives that model a reference to this view.
 */
using QuaroLix.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace QuaroLix.View
{
    public partial class MainView : UserControl
    {
        private MainViewModel MainVM { get; set; }

        public MainView()
        {
            InitializeComponent();
            MainVM = ((ViewModelLocator)Application.Current.Resources["Locator"]).Main;
            MainVM.MainViewRef = this;
        }

        private void ErrorView_BackButtonClicked(object sender, RoutedEventArgs e)
        {
        }
    }
}
