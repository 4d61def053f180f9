/*
 * Code-behind for a navigated page that only loads its XAML layout through InitializeComponent and
 * adds no behaviour.
 */
using QuaroLix.Control;
using QuaroLix.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace QuaroLix.View
{
    /// <summary>
    /// Interaction logic for LetsDoItView.xaml
    /// </summary>
    public partial class LetsDoItView : NavigatedControl
    {
        public LetsDoItView()
        {
            InitializeComponent();
        }
    }
}
