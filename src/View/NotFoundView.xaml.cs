/*
 * Fills the not-found view's body and footer text blocks from localized resource strings, turning
 * spans marked with highlight tags into bold, hand-cursor, brush-colored nested text blocks. On
 * load the body is rendered first and then the footer. Only footer highlights get a mouse-down
 * handler, which, like the hyperlink click handler, resolves the customer support URL through the
 * region converter and opens it if it is not blank.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;

using QuaroLix.Converters;
using QuaroLix.Properties;
using QuaroLix.Util;

namespace QuaroLix.View
{
    public partial class NotFoundView : Control.NavigatedControl
    {
        public NotFoundView()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            LocalizationRegionConverter converter = new LocalizationRegionConverter();
            // The support URL resource goes in as the converter parameter with a null value, and
            // the converter's result is turned into a string.
            string url = converter.Convert(null, typeof(string), Properties.Resources.CustomerSupportURL, null).ToString();
            if (!string.IsNullOrWhiteSpace(url))
                System.Diagnostics.Process.Start(url);
            // Marking the event handled stops the click from bubbling further up the element tree.
            e.Handled = true;
        }

        void NavigatedControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnContentRendered(false);
            OnContentRendered(true);
        }

        /// <summary>
        /// isLink chooses the footer resource and text block over the body ones, and it decides
        /// whether highlighted spans react to mouse clicks.
        /// </summary>
        void OnContentRendered(bool isLink)
        {
            string stringContent = string.Empty;
            TextBlock textBlock = null;

            if (isLink)
            {
                stringContent = Properties.Resources.NotFoundTextFooter;
                textBlock = UIHelper.FindChild<TextBlock>(this, "NotFoundText_Footer");
            }
            else
            {
                stringContent = Properties.Resources.NotFoundTextBody;
                textBlock = UIHelper.FindChild<TextBlock>(this, "NotFoundText_Body");
            }

            // Clearing first means that a second Loaded event replaces the text instead of
            // appending another copy.
            textBlock.Inlines.Clear();

            if (stringContent.Contains("<highlight>"))
            {
                string[] stringSeparators = new string[] { "<highlight>" };
                // Example: "Call <highlight>us<highlight/> now" splits into "Call " and
                // "us<highlight/> now"; the first piece is not empty, so the second branch runs.
                string[] splitString = stringContent.Split(stringSeparators, StringSplitOptions.None);

                // deal with '<highlight>' opening tag at beginning of string
                if (splitString[0] == "")
                {
                    string[] middleSeparator = new string[] { "<highlight/>" };
                    // The whole string is split on the closing tag instead. Text before an opening
                    // tag in a piece stays plain, and text after it is highlighted. For example,
                    // "<highlight>Help<highlight/> here" gives "<highlight>Help" (an empty plain
                    // run, then "Help" highlighted) and " here" (plain).
                    string[] splitMiddle = stringContent.Split(middleSeparator, StringSplitOptions.None);

                    foreach (string sm in splitMiddle)
                    {
                        if (sm.Contains("<highlight>"))
                        {
                            textBlock.Inlines.Add(new Run(sm.Remove(sm.IndexOf("<highlight>"))));
                            TextBlock coloredTextBlock = new TextBlock();

                            // Each highlight sits in its own TextBlock embedded as an inline, so
                            // it can take a MouseDown handler and wrap.
                            coloredTextBlock.Inlines.Add(new Run(sm.Substring(sm.IndexOf("<highlight>") + "<highlight>".Length))
                            {
                                FontWeight = FontWeights.Bold,
                                Cursor = Cursors.Hand,
                                Foreground = (Brush)FindResource("ElectricoBrush")
                            });
                            if (isLink) { coloredTextBlock.MouseDown += tb_MouseDown; }
                            coloredTextBlock.TextWrapping = TextWrapping.Wrap;
                            textBlock.Inlines.Add(coloredTextBlock);
                        }
                        else
                        {
                            textBlock.Inlines.Add(new Run(sm));
                        }

                    }
                    // Returning here skips the opening-tag split branch below.
                    return;
                }
                else
                {
                    // Continuing the earlier example, "Call " is added plain, "us" is highlighted
                    // and " now" is added plain after it.
                    foreach (string ss in splitString)
                    {
                        if (ss.Contains("<highlight/>"))
                        {
                            TextBlock coloredTextBlock = new TextBlock();

                            coloredTextBlock.Inlines.Add(new Run(ss.Remove(ss.IndexOf("<highlight/>")))
                            {
                                FontWeight = FontWeights.Bold,
                                Cursor = Cursors.Hand,
                                Foreground = (Brush)FindResource("ElectricoBrush")
                            });
                            if (isLink) { coloredTextBlock.MouseDown += tb_MouseDown; }
                            coloredTextBlock.TextWrapping = TextWrapping.Wrap;
                            textBlock.Inlines.Add(coloredTextBlock);
                            textBlock.Inlines.Add(new Run(ss.Substring(ss.IndexOf("<highlight/>") + "<highlight/>".Length)));
                        }
                        else
                        {
                            textBlock.Inlines.Add(new Run(ss));
                        }

                    }
                }
            }
            else
            {
                // Text without any tag is shown as a single plain run.
                textBlock.Inlines.Add(new Run(stringContent));
            }
        }
        /// <summary>
        /// Performs the same URL lookup and launch as Hyperlink_Click, but it is wired only to
        /// highlighted spans in the footer.
        /// </summary>
        private void tb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LocalizationRegionConverter converter = new LocalizationRegionConverter();
            string url = converter.Convert(null, typeof(string), Properties.Resources.CustomerSupportURL, null).ToString();
            if (!string.IsNullOrWhiteSpace(url))
                System.Diagnostics.Process.Start(url);
            e.Handled = true;
        }
    }
}
