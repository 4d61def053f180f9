/*
 * Lets the user drag the window from anywhere. A left-button press records the start point, and
 * once the pointer has moved past the system drag thresholds with the button held, DragMove takes
 * over moving the window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace QuaroLix
{
    /// <summary>
    /// Interaction logic for MainWindow
    /// </summary>
    public partial class MainWindow : Window
    {
        bool inDrag;
        private Point startPoint;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event fires before child controls handle the press, so the start point
            // is recorded wherever the click lands.
            startPoint = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(this);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The threshold check keeps a plain click on a control from starting a window
                // move.
                if ((Math.Abs(mousePos.X - startPoint.X) > SystemParameters.MinimumHorizontalDragDistance)
                || (Math.Abs(mousePos.Y - startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    DragMove();
                }
            }
        }
    }
}
