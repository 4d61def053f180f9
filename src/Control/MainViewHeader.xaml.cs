namespace QuaroLix.Control
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainViewHeader.xaml
    /// </summary>
    public partial class MainViewHeader : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML and adds no logic of its own.
        /// </summary>
        public MainViewHeader()
        {
            this.InitializeComponent();
        }
    }
}
