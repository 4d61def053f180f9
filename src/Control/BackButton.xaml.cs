namespace QuaroLix.Control
{
    using System.Windows.Controls;
    /// <summary>
    /// Interaction logic for BackButton.xaml
    /// </summary>
    public partial class BackButton : UserControl
    {
        /// <summary>
        /// The code-behind only loads the XAML and adds no logic of its own.
        /// </summary>
        public BackButton()
        {
            this.InitializeComponent();
        }
    }
}
