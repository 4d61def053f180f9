/*
 * Keeps the values one disk entry in a disk-choice list displays as WPF dependency properties, so
 * XAML can bind to them and the item redraws when any of them changes. Each property is registered
 * on a static field and exposed through a CLR property that only calls GetValue or SetValue. Code
 * in this file sets none of the values and keeps no link between them.
 */
namespace QuaroLix.Control
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ChooseDiskItem.xaml
    /// </summary>
    public partial class ChooseDiskItem : UserControl
    {
        /// <summary>
        /// The default text shows until a binding or setter supplies a name, and AffectsRender
        /// makes WPF redraw the item after each change.
        /// </summary>
        public static DependencyProperty DiskNameProperty =
            DependencyProperty.Register(
            "DiskName",
            typeof(string),
            typeof(ChooseDiskItem),
            new FrameworkPropertyMetadata(
                "DISKNAME",
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Typed as string, not bool, and kept apart from IsSelected below; nothing here keeps the
        /// two in step.
        /// </summary>
        public static DependencyProperty SelectedDiskProperty =
            DependencyProperty.Register(
            "SelectedDisk",
            typeof(string),
            typeof(ChooseDiskItem),
            new FrameworkPropertyMetadata(
                "SELECTEDDISK",
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static DependencyProperty DriveFormatProperty =
            DependencyProperty.Register(
            "DriveFormat",
            typeof(string),
            typeof(ChooseDiskItem),
            new FrameworkPropertyMetadata(
                "DRIVEFORMAT",
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Registered under the name IsSpaceAvailable rather than the field name, so XAML and
        /// bindings must use IsSpaceAvailable. It defaults to false.
        /// </summary>
        public static DependencyProperty AvailableSpaceProperty =
            DependencyProperty.Register(
            "IsSpaceAvailable",
            typeof(bool),
            typeof(ChooseDiskItem),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Registered as IsDiskCompatible, which bindings must use, and defaults to false.
        /// </summary>
        public static DependencyProperty DiskCompatibilityProperty =
            DependencyProperty.Register(
            "IsDiskCompatible",
            typeof(bool),
            typeof(ChooseDiskItem),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Registered as DiskDescription rather than after the field name.
        /// </summary>
        public static DependencyProperty DescriptionProperty =
            DependencyProperty.Register(
            "DiskDescription",
            typeof(string),
            typeof(ChooseDiskItem),
            new FrameworkPropertyMetadata(
                "DISKDESCPIPTION",
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Defaults to false, so a new item starts unselected.
        /// </summary>
        public static DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
            "IsSelected",
            typeof(bool),
            typeof(ChooseDiskItem),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.AffectsRender));

        public ChooseDiskItem()
        {
            // Loads the markup so the named elements in the XAML exist before any property is read
            // by them.
            this.InitializeComponent();
        }

        /// <summary>
        /// Bindings and XAML attribute values call SetValue directly and skip these wrappers, so
        /// logic added to any getter or setter below would not run for them.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (bool)this.GetValue(IsSelectedProperty);
            }

            set
            {
                this.SetValue(IsSelectedProperty, value);
            }
        }

        public string DiskName
        {
            get
            {
                return (string)this.GetValue(DiskNameProperty);
            }

            set
            {
                this.SetValue(DiskNameProperty, value);
            }
        }

        public string SelectedDisk
        {
            get
            {
                return (string)this.GetValue(SelectedDiskProperty);
            }

            set
            {
                this.SetValue(SelectedDiskProperty, value);
            }
        }

        public string DriveFormat
        {
            get
            {
                return (string)this.GetValue(DriveFormatProperty);
            }

            set
            {
                this.SetValue(DriveFormatProperty, value);
            }
        }

        public bool IsSpaceAvailable
        {
            get
            {
                return (bool)this.GetValue(AvailableSpaceProperty);
            }

            set
            {
                this.SetValue(AvailableSpaceProperty, value);
            }
        }

        public bool IsDiskCompatible
        {
            get
            {
                return (bool)this.GetValue(DiskCompatibilityProperty);
            }

            set
            {
                this.SetValue(DiskCompatibilityProperty, value);
            }
        }

        public string DiskDescription
        {
            get
            {
                return (string)this.GetValue(DescriptionProperty);
            }

            set
            {
                this.SetValue(DescriptionProperty, value);
            }
        }
    }
}
