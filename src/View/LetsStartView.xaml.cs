/*
 * Builds the footer of the start page from a localized resource string, rendering text between an
 * opening and a closing marker as bold, clickable inline links and the rest as plain runs.
 * UserControl_Loaded calls OnContentRendered, which clears and refills the footer TextBlock each
 * time. Each generated link opens, through Process.Start, the address that
 * LocalizationRegionConverter returns for the EulaURL resource, unless that address is blank.
 */
using QuaroLix.Converters;
using QuaroLix.Properties;
using QuaroLix.Util;
using QuaroLix.ViewModel;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace QuaroLix.View
{
    /// <summary>
    /// Interaction logic for LetsStartView.xaml
    /// </summary>
    public partial class LetsStartView : UserControl
    {
        public LetsStartView()
        {
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnContentRendered();
        }

        private void OnContentRendered()
        {
            string textLink = Properties.Resources.LetStartTextFooter;
            var textBlock = QuaroLix.Util.UIHelper.FindChild<TextBlock>(this, "TextLinkFooter");
            // Clearing first stops repeated Loaded events from adding the text twice. If there is
            // no opening marker, the footer is plain text.
            textBlock.Inlines.Clear();
            if (textLink.Contains("<highlight>"))
            {
                // StringSplitOptions.None keeps empty pieces, so index 0 is empty only when the
                // footer begins with the opening marker.
                var arrayNoHighlightList1 = textLink.Split(new string[] { "<highlight>" }, System.StringSplitOptions.None);
                if (arrayNoHighlightList1[0] == "")
                {
                    // With a leading link, the pieces are cut at the closing marker instead, and
                    // each one that holds an opening marker yields plain text before it and a link
                    // after it. For opening marker + 'Licence' + closing marker + ' applies', this
                    // gives an empty run, the link 'Licence' and the plain run ' applies'.
                    var arrayNoHighlightList2 = textLink.Split(new string[] { "<highlight/>" }, System.StringSplitOptions.None);
                    foreach (var item in arrayNoHighlightList2)
                    {
                        if (item.Contains("<highlight>"))
                        {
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
                            // Pieces with no opening marker, such as text after the last closing
                            // marker, are added as plain runs.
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
                            // Remove at the closing marker's index keeps only the link text before
                            // it.
                            tb.Inlines.Add(new Run(item.Remove(item.IndexOf("<highlight/>")))
                            {
                                FontWeight = FontWeights.Bold,
                                Cursor = Cursors.Hand,
                                Foreground = (Brush)FindResource("ElectricoBrush")
                            });
                            tb.MouseDown += tb_MouseDown;
                            tb.TextWrapping = TextWrapping.Wrap;
                            textBlock.Inlines.Add(tb);
                            // The remainder after the closing marker follows the link as plain
                            // text, keeping the source order.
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
                textBlock.Inlines.Add(new Run(textLink));
            }
        }

        /// <summary>
        /// Resolves the EulaURL resource through LocalizationRegionConverter, passed as the
        /// converter parameter with a null value, and starts the result only when it is not blank;
        /// the event is marked handled so the click does not bubble further.
        /// </summary>
        private void tb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var converterClass = new LocalizationRegionConverter();
            var url = converterClass.Convert(null, typeof(string), Properties.Resources.EulaURL, null);
            if (!string.IsNullOrWhiteSpace(url.ToString()))
            {
                System.Diagnostics.Process.Start(url.ToString());
            }
            e.Handled = true;
        }
    }
}
