/*
 * Renders the failure message of the installer page, choosing the update-failed or the
 * installation-failed text and target TextBlock from the application's isUpdateMode flag. On each
 * Loaded, OnContentRendered clears that TextBlock and rebuilds it, turning text between an opening
 * and a closing marker into bold hand-cursor links and leaving the rest as plain runs. The links
 * and the XAML hyperlink handler behave the same way: they resolve the customer-support address
 * through LocalizationRegionConverter and open it with Process.Start unless it is blank.
 */
using QuaroLix.Converters;
using QuaroLix.Properties;
using QuaroLix.Util;
using log4net;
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
    /// Interaction logic for InstallationFailedView.xaml
    /// </summary>
    public partial class InstallationFailedView : UserControl
    {
        public InstallationFailedView()
        {
            InitializeComponent();
        }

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

        private void OnContentRendered()
        {
            string textContent = string.Empty;
            TextBlock textBlock = null;
            // The mode flag is read on every load, so the body follows the current mode; only the
            // TextBlock for that mode is filled and the other is not touched here.
            if (((App)App.Current).isUpdateMode)
            {
                textContent = Properties.Resources.UpdateFailedTextBody;
                textBlock = UIHelper.FindChild<TextBlock>(this, "UpdatingFailed_Body");
            }
            else
            {
                textContent = Properties.Resources.InstallationFailedTextBody;
                textBlock = UIHelper.FindChild<TextBlock>(this, "InstallationFailed_Body");
            }

            // Clearing first stops repeated Loaded events from adding the text twice. If there is
            // no opening marker, the body is plain text.
            textBlock.Inlines.Clear();
            if (textContent.Contains("<highlight>"))
            {
                // Empty pieces are kept, so a message that opens with a link gives an empty first
                // piece and takes the branch below.
                var arrayNoHighlightList1 = textContent.Split(new string[] { "<highlight>" }, System.StringSplitOptions.None);
                if (arrayNoHighlightList1[0] == "")
                {
                    // Split again on the closing marker, so each piece holding an opening marker
                    // breaks into the plain text before it and the link after it. For opening
                    // marker + 'Retry' + closing marker + ' or contact us', the pieces are opening
                    // marker + 'Retry' and ' or contact us'.
                    var arrayNoHighlightList2 = textContent.Split(new string[] { "<highlight/>" }, System.StringSplitOptions.None);
                    foreach (var item in arrayNoHighlightList2)
                    {
                        if (item.Contains("<highlight>"))
                        {
                            textBlock.Inlines.Add(new Run(item.Remove(item.IndexOf("<highlight>"))));
                            TextBlock tb = new TextBlock();
                            // Adding the marker's length to its index skips the marker itself, so
                            // only the link text goes into the bold run.
                            tb.Inlines.Add(new Run(item.Substring(item.IndexOf("<highlight>") + "<highlight>".Length))
                            {
                                // FindResource searches the element and application resources and
                                // throws if ElectricoBrush is not found.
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
                            textBlock.Inlines.Add(new Run(item));
                        }
                    }
                }
                else
                {
                    // In each piece after an opening marker, the text before the closing marker
                    // becomes one bold link and the text after it plain text.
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
                            textBlock.Inlines.Add(new Run(item.Substring(item.IndexOf("<highlight/>") + "<highlight/>".Length)));
                        }
                        else
                        {
                            // A piece with no closing marker, such as the text before the first
                            // opening marker, stays plain.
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
        /// Every generated link shares this handler; marking the event handled keeps the click from
        /// also reaching the enclosing TextBlock and its ancestors.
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

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnContentRendered();
        }
    }
}
