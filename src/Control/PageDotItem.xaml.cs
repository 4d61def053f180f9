/*
 * Backs one page-indicator dot with a single bindable Active flag, so markup can restyle the dot
 * when it changes.
 */
namespace QuaroLix.Control
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PageDotItem.xaml
    /// </summary>
    public partial class PageDotItem : UserControl
    {
        /// <summary>
        /// Defaults to false, so dots start inactive, and AffectsRender redraws the dot on each
        /// change.
        /// </summary>
        public static DependencyProperty ActiveProperty =
            DependencyProperty.Register(
            "Active",
            typeof(bool),
            typeof(PageDotItem),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.AffectsRender));

        public PageDotItem()
        {
            this.InitializeComponent();
        }

        public bool Active
        {
            get
            {
                return (bool)this.GetValue(ActiveProperty);
            }

            set
            {
                this.SetValue(ActiveProperty, value);
            }
        }
    }
}
