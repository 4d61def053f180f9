/*
 * Fills the footer of a navigated error page from a localized resource string, rendering text
 * between an opening and a closing marker as bold, clickable inline links and the rest as plain
 * runs. The Loaded handler calls OnContentRendered, which clears and rebuilds the named TextBlock
 * each time. Both the XAML hyperlink handler and every generated link resolve the customer-support
 * address through LocalizationRegionConverter and open it with Process.Start when it is not blank.
 */
using QuaroLix.Converters;
using QuaroLix.Control;
using QuaroLix.Properties;
using QuaroLix.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace QuaroLix.View
{
    /// <summary>
    /// Interaction logic for IncompatibleView.xaml
    /// </summary>
    public partial class IncompatibleView : NavigatedControl
    {
        public IncompatibleView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Same steps as tb_MouseDown: the CustomerSupportURL resource goes in as the converter
        /// parameter with a null value, and a blank result opens nothing; marking the event handled
        /// keeps it from bubbling further.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var converterClass = new LocalizationRegionConverter();
            var url = converterClass.Convert(null, typeof(string), Properties.Resources.CustomerSupportURL, null);
            if (!string.IsNullOrWhiteSpace(url.ToString()))
            {
                System.Diagnostics.Process.Start(url.ToString());
            }
            e.Handled = true;
        }

        private void NavigatedControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnContentRendered();
        }
        private void OnContentRendered()
        {
            string textContent = Properties.Resources.ErrorTextFooter;
            // The footer string is used as stored in resources, with no region-based rewriting
            // before it is parsed.
            var textBlock = UIHelper.FindChild<TextBlock>(this, "IncompatibleText_Footer");
            // Clearing first stops repeated Loaded events from adding the text twice. If there is
            // no opening marker, the footer is plain text.
            textBlock.Inlines.Clear();
            if (textContent.Contains("<highlight>"))
            {
                // With StringSplitOptions.None, empty pieces are kept, so index 0 is empty exactly
                // when the text begins with the opening marker.
                var arrayNoHighlightList1 = textContent.Split(new string[] { "<highlight>" }, System.StringSplitOptions.None);
                // A leading link leaves an empty first piece. The text is then split again on the
                // closing marker, and in each piece that still holds the opening marker, the text
                // after it becomes a link.
                if (arrayNoHighlightList1[0] == "")
                {
                    var arrayNoHighlightList2 = textContent.Split(new string[] { "<highlight/>" }, System.StringSplitOptions.None);
                    foreach (var item in arrayNoHighlightList2)
                    {
                        if (item.Contains("<highlight>"))
                        {
                            // Text before the opening marker in this piece stays plain: for
                            // 'Contact ' + opening marker + 'support' it gives 'Contact ' and then
                            // the link 'support'. For the first piece of a string that starts with
                            // a link, this run is empty.
                            textBlock.Inlines.Add(new Run(item.Remove(item.IndexOf("<highlight>"))));
                            TextBlock tb = new TextBlock();
                            tb.Inlines.Add(new Run(item.Substring(item.IndexOf("<highlight>") + "<highlight>".Length))
                            {
                                FontWeight = FontWeights.Bold,
                                Cursor = Cursors.Hand,
                                Foreground = (Brush)FindResource("ElectricoBrush")
                            });
                            tb.MouseDown += tb_MouseDown;
                            tb.TextWrapping = TextWrapping.Wrap;
                            textBlock.Inlines.Add(tb);
                        }
                        else
                        {
                            // Pieces without an opening marker, such as the text after the last
                            // closing marker, are added as plain runs.
                            textBlock.Inlines.Add(new Run(item));
                        }
                    }
                }
                else
                {
                    // In each piece after an opening marker, the text before the closing marker is
                    // rendered as one bold link and the text after it as plain text.
                    foreach (var item in arrayNoHighlightList1)
                    {
                        if (item.Contains("<highlight/>"))
                        {
                            TextBlock tb = new TextBlock();
                            tb.Inlines.Add(new Run(item.Remove(item.IndexOf("<highlight/>")))
                            {
                                FontWeight = FontWeights.Bold,
                                Cursor = Cursors.Hand,
                                Foreground = (Brush)FindResource("ElectricoBrush")
                            });
                            tb.MouseDown += tb_MouseDown;
                            tb.TextWrapping = TextWrapping.Wrap;
                            textBlock.Inlines.Add(tb);
                            // Skipping past the closing marker by its length leaves only the text
                            // that follows it, which stays plain.
                            textBlock.Inlines.Add(new Run(item.Substring(item.IndexOf("<highlight/>") + "<highlight/>".Length)));
                        }
                        else
                        {
                            textBlock.Inlines.Add(new Run(item));
                        }
                    }
                }
            }
            else
            {
                textBlock.Inlines.Add(new Run(textContent));
            }
        }

        /// <summary>
        /// Opens the customer-support address resolved by LocalizationRegionConverter; if the
        /// converter returns a blank string nothing is started, and the event is still marked
        /// handled.
        /// </summary>
        private void tb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var converterClass = new LocalizationRegionConverter();
            var url = converterClass.Convert(null, typeof(string), Properties.Resources.CustomerSupportURL, null);
            if (!string.IsNullOrWhiteSpace(url.ToString()))
            {
                System.Diagnostics.Process.Start(url.ToString());
            }
            e.Handled = true;
        }
    }
}
