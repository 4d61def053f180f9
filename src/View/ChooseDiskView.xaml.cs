/*
 * Drives a disk-choice page made of three parts: a horizontally scrolled DiskView list of
 * ChooseDiskItem entries, a PageItemsView row of PageDotItem dots marking the current page, and a
 * body text built from a resource with highlighted spans. PageNumber is the state they share. The
 * arrow buttons scroll by 3 and move it by one, and the scroll handlers pull it back when it
 * passes the last dot. Every dot update clears all dots before activating the one at PageNumber.
 * The body text is built in the Loaded handler.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using QuaroLix.Util;
using System.Windows.Threading;
using QuaroLix.Control;

namespace QuaroLix.View
{
    /// <summary>
    /// Interaction logic for ChooseDiskView.xaml
    /// </summary>
    public partial class ChooseDiskView : NavigatedControl
    {
        /// <summary>
        /// Index of the active dot in PageItemsView, kept in step with the scroll position by the
        /// button and scroll handlers.
        /// </summary>
        private int PageNumber;
        
        public ChooseDiskView()
        {
            InitializeComponent();

            // The first dot starts active to match the starting offset of 0. This needs
            // PageItemsView to hold at least one item once InitializeComponent returns.
            var pageDotSelected = (PageDotItem)PageItemsView.Items[0];
            pageDotSelected.Active = true;
            PageNumber = 0;
        }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            OnContentRendered();
        }

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                e.Source.ToString();
                // Walks up from the clicked Image through its Canvas and Grid parents to the
                // ChooseDiskItem, then selects the DiskView item with the same SelectedDisk. A
                // press on anything that is not an Image in that layout makes a cast return null,
                // the next dereference throws, and the catch clears the selection instead.
                var image = e.OriginalSource as Image;
                var canvas = image.Parent as Canvas;
                var grid = canvas.Parent as Grid;
                var chooseDiskItem = grid.Parent as ChooseDiskItem;
                for (int i = 0; i < DiskView.Items.Count; i++)
                {
                    var x = DiskView.Items[i] as ChooseDiskItem;
                    if (chooseDiskItem.SelectedDisk == x.SelectedDisk)
                    {
                        x.IsSelected = true;
                        // Setting null first makes the next assignment a real change even when x
                        // was already selected, so a selection change is raised again.
                        DiskView.SelectedItem = null;
                        DiskView.SelectedItem = x;
                        break;
                    }
                }
            }

            catch
            {
                DiskView.SelectedItem = null;
            }
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            // Reaches the ScrollViewer through the list's first visual child, which must be a
            // Decorator whose Child is the ScrollViewer.
            var decorator = VisualTreeHelper.GetChild(DiskView, 0) as Decorator;
            var scrollViewer = decorator.Child as ScrollViewer;

            // Scrolls only while more than 3 units of extent lie past the offset. For example,
            // with ExtentWidth 9, offsets 0 and 3 advance, but 6 does not, because 6 < 6 is false.
            if (scrollViewer.HorizontalOffset < scrollViewer.ExtentWidth - 3)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + 3);

                for (int i = 0; i < PageItemsView.Items.Count; i++)
                {
                    var pageDot = (PageDotItem)PageItemsView.Items[i];
                    pageDot.Active = false;
                }
                PageNumber++;
                // Needs a dot at the new PageNumber.
                var pageDotSelected = (PageDotItem)PageItemsView.Items[PageNumber];
                pageDotSelected.Active = true;
            }
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            var decorator = VisualTreeHelper.GetChild(DiskView, 0) as Decorator;
            var scrollViewer = decorator.Child as ScrollViewer;

            // Scrolls back only from a positive offset. A step of 3 from offset 1 asks for -2,
            // which the ScrollViewer clamps to 0.
            if (scrollViewer.HorizontalOffset > 0)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - 3);

                for (int i = 0; i < PageItemsView.Items.Count; i++)
                {
                    var pageDot = (PageDotItem)PageItemsView.Items[i];
                    pageDot.Active = false;
                }
                PageNumber--;
                var pageDotSelected = (PageDotItem)PageItemsView.Items[PageNumber];
                pageDotSelected.Active = true;
            }
        }

        private void DiskView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var decorator = VisualTreeHelper.GetChild(DiskView, 0) as Decorator;
            var scrollViewer = decorator.Child as ScrollViewer;
             // If fewer than 3 units of extent remain past the offset, nudges back by 1. For
             // example, offset 7.5 with ExtentWidth 10 gives 10.5 > 10, so it moves to 6.5, which
             // raises this event again, and 9.5 then stops it.
             double a = scrollViewer.HorizontalOffset + 3;
             if (a > scrollViewer.ExtentWidth )
                 scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - 1);

            // When PageNumber points past the last dot, steps it back by one per event and
            // re-marks the dots.
            int lastPageIndex = PageItemsView.Items.Count - 1;
            if (lastPageIndex < PageNumber)
            {
                for (int i = 0; i < PageItemsView.Items.Count; i++)
                {
                    var pageDot = (PageDotItem)PageItemsView.Items[i];
                    pageDot.Active = false;
                }
                PageNumber--;
                var pageDotSelected = (PageDotItem)PageItemsView.Items[PageNumber];
                pageDotSelected.Active = true;
            }
           
        }

        private void PageItemsView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // On each scroll of the dot row, makes the dot at PageNumber the only active one.
            for (int i = 0; i < PageItemsView.Items.Count; i++)
            {
                var pageDot = (PageDotItem)PageItemsView.Items[i];
                pageDot.Active = false;
            }
            var pageDotSelected = (PageDotItem)PageItemsView.Items[PageNumber];
            pageDotSelected.Active = true;
        }

        /// <summary>
        /// Builds the body from the NotFoundTextBody resource. Inlines are cleared first, and text
        /// with no opening highlight tag is shown plain.
        /// </summary>
        private void OnContentRendered()
        {
            string text = QuaroLix.Properties.Resources.NotFoundTextBody;
            var tb = UIHelper.FindChild<TextBlock>(this, "NotFoundText_Body");
            tb.Inlines.Clear();
            if (text.Contains("<highlight>"))
            {
                string[] splittedString = text.Split(new string[] { "<highlight>" }, StringSplitOptions.None);
                // An empty first piece means the text opens with the tag. The text is then split
                // on the closing tag, and in each piece the part before an opening tag is plain
                // and the part after it is bold. For example, "<highlight>A<highlight/> b" gives
                // an empty plain run, a bold A, then a plain " b".
                if (splittedString[0] == "")
                {
                    string[] highlights = text.Split(new string[] { "<highlight/>" }, StringSplitOptions.None);
                    foreach (string str in highlights)
                    {
                        if (str.Contains("<highlight>"))
                        {
                            tb.Inlines.Add(new Run(str.Remove(str.IndexOf("<highlight>"))));
                            TextBlock tb1 = new TextBlock();
                            // Each bold part gets its own wrapping TextBlock, added as an inline,
                            // with its colour taken from the ElectricoBrush resource.
                            tb1.Inlines.Add(new Run(str.Substring(str.IndexOf("<highlight>") + "<highlight>".Length)) { FontWeight = FontWeights.Bold, Foreground = FindResource("ElectricoBrush") as Brush });
                            tb1.TextWrapping = TextWrapping.Wrap;
                            tb.Inlines.Add(tb1);
                        }
                        else
                        {
                            tb.Inlines.Add(new Run(str));
                        }
                    }
                }

                else
                {
                    // Pieces are split on the opening tag; in a piece holding the closing tag, the
                    // text before that tag is drawn bold and the text after it plain.
                    foreach (string str in splittedString)
                    {
                        // For example, "a <highlight>B<highlight/> c" splits into "a " and
                        // "B<highlight/> c", giving a plain "a ", a bold B and a plain " c".
                        if (str.Contains("<highlight/>"))
                        {
                            TextBlock tb1 = new TextBlock();
                            tb1.Inlines.Add(new Run(str.Remove(str.IndexOf("<highlight/>"))) { FontWeight = FontWeights.Bold, Foreground = FindResource("ElectricoBrush") as Brush });
                            tb1.TextWrapping = TextWrapping.Wrap;
                            tb.Inlines.Add(tb1);
                            tb.Inlines.Add(new Run(str.Substring(str.IndexOf("<highlight/>") + "<highlight/>".Length)));
                        }
                        else
                        {
                            tb.Inlines.Add(new Run(str));
                        }
                    }
                }
            }
            else
            {
                tb.Inlines.Add(new Run(text));
            }
        }
    }
}
