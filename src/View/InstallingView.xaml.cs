/*
 * Animates an installation progress circle on a canvas. PercentageCount holds the percentage as a
 * string, and a DispatcherTimer repeatedly calls UpdateViewItemsPosition, which resizes the circle
 * in proportion to that value and re-centres the number and the percent sign. The constructor
 * registers this view with the main view model, shrinks the circle to 1 by 1 and starts the timer.
 */
using GalaSoft.MvvmLight;
using QuaroLix.Control;
using QuaroLix.ViewModel;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace QuaroLix.View
{
    /// <summary>
    /// Interaction logic for InstallingView.xaml
    /// </summary>
    public partial class InstallingView : UserControl
    {
        public static DependencyProperty PercentageCountProperty = DependencyProperty.Register("PercentageCount", typeof(string), typeof(InstallingView), new FrameworkPropertyMetadata("0",
            FrameworkPropertyMetadataOptions.AffectsRender));
        public string PercentageCount
        {
            get { return (string)GetValue(PercentageCountProperty); }
            set { SetValue(PercentageCountProperty, value); }
        }

        private DispatcherTimer ellipseResizeTimer = new DispatcherTimer();
        private int number;
        private MainViewModel MainVM { get; set; }
        public InstallingView()
        {
            InitializeComponent();
            MainVM = ((ViewModelLocator)Application.Current.Resources["Locator"]).Main;
            MainVM.InstallingViewRef = this;
            InitialViewItemsPosition();
            InitializeTimer();
        }

        /// <summary>
        /// PercentageCount must parse as an integer, because int.Parse throws otherwise. The
        /// circle's side is 7 units per percent, so 50 gives 350 and 100 gives 700, and each item
        /// is centred in Front_Canvas from its current actual size.
        /// </summary>
        public void UpdateViewItemsPosition()
        {
            // Resize the percentage progress
            PercentageProgress.Width = 7 * int.Parse(PercentageCount);
            PercentageProgress.Height = 7 * int.Parse(PercentageCount);
            double left = (Front_Canvas.ActualWidth - PercentageProgress.Width) / 2;
            Canvas.SetLeft(PercentageProgress, left);
            // Width equals Height here, so using Width still centres the circle vertically.
            double top = (Front_Canvas.ActualHeight - PercentageProgress.Width) / 2;
            Canvas.SetTop(PercentageProgress, top);

            // Adjust the placement of the percentage number
            left = (Front_Canvas.ActualWidth - PercentageNumber.ActualWidth) / 2;
            Canvas.SetLeft(PercentageNumber, left);
            top = (Front_Canvas.ActualHeight - PercentageNumber.ActualHeight) / 2;
            Canvas.SetTop(PercentageNumber, top);

            // Adjust the placement of the percentage symbol
            var percentage = int.Parse(PercentageCount);
            var spacing = 0;
            // Spacing grows with the digit count (one, two, three or more) so the percent sign
            // sits past the last digit.
            if (percentage < 10)
            {
                spacing = 50;
            }
            else if (percentage < 100)
            {
                spacing = 85;
            }
            else
            {
                spacing = 120;
            }
            // Shifts the centred position right by half of spacing plus 25: on an 800-wide canvas
            // with two digits and a 30-wide sign, (800 + 85 + 25 - 30) / 2 = 440 instead of 385.
            left = (Front_Canvas.ActualWidth + spacing + 25 - PercentageSymbol.ActualWidth) / 2;
            Canvas.SetLeft(PercentageSymbol, left);
            // Subtracting 35 raises the sign by 17.5 from the vertical centre.
            top = (Front_Canvas.ActualHeight - 35 - PercentageSymbol.ActualHeight) / 2;
            Canvas.SetTop(PercentageSymbol, top);
        }
        private void ellipseResizeTimer_Tick(object sender, EventArgs e)
        {
            UpdateViewItemsPosition();
        }
        private void InitializeTimer()
        {
            ellipseResizeTimer.Tick += ellipseResizeTimer_Tick;
            // A 1 ms interval re-runs the layout as often as the dispatcher gets to it.
            ellipseResizeTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);         //1 millisec
            ellipseResizeTimer.Start();
            // The timer runs only while the view is in the tree.
            Loaded += (s, e) => ellipseResizeTimer.Start();
            Unloaded += (s, e) => ellipseResizeTimer.Stop();
        }
        private void InitialViewItemsPosition()
        {
            PercentageProgress.Width = 1;
            PercentageProgress.Height = 1;
            Panel.SetZIndex(PercentageProgress, 0);
        }
    }
}
