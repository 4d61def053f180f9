/*
 * Gives derived user controls a bubbling BackButtonClicked routed event, plus a mouse handler that
 * raises it, so ancestors of the control can react to its back button.
 */
namespace QuaroLix.Control
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class NavigatedControl : UserControl
    {
        public readonly static RoutedEvent BackButtonClickedEvent = EventManager.RegisterRoutedEvent(
                "BackButtonClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NavigatedControl));

        public event RoutedEventHandler BackButtonClicked
        {
            add { this.AddHandler(BackButtonClickedEvent, value); }
            remove { this.RemoveHandler(BackButtonClickedEvent, value); }
        }

        /// <summary>
        /// Has the mouse-button handler signature so XAML can wire it directly. It ignores sender
        /// and e and raises the event from this control.
        /// </summary>
        public void BackButtonPressed(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(BackButtonClickedEvent);
            this.RaiseEvent(newEventArgs);
        }
    }
}
