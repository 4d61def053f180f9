/*
 * Renders the storage-full footer text from a localized resource into a named text block when the
 * view loads. Spans wrapped in highlight tags become bold, brush-colored nested text blocks. The
 * tag parsing matches the not-found view, but there is a single text target and the highlights
 * have no click handler or hand cursor.
 */
using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using QuaroLix.Converters;
using QuaroLix.Properties;
using QuaroLix.Util;
using System.Windows.Controls.Primitives;

namespace QuaroLix.View
{
    /// <summary>
    /// Interaction logic for StorageFullView.xaml
    /// </summary>
    public partial class StorageFullView : Control.NavigatedControl
    {
        public StorageFullView()
        {
            InitializeComponent();
        }

        void NavigatedControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnContentRendered();
        }

        void OnContentRendered()
        {
            string stringContent = Properties.Resources.StorageFullTextFooter;
            TextBlock textBlock = UIHelper.FindChild<TextBlock>(this, "StorageFullText_Footer");

            // Clearing first means that a repeated Loaded event replaces the footer instead of
            // appending to it.
            textBlock.Inlines.Clear();

            if (stringContent.Contains("<highlight>"))
            {
                string[] stringSeparators = new string[] { "<highlight>" };
                // An empty first piece means the string opens with a highlight tag, and that case
                // is parsed differently below.
                string[] splitString = stringContent.Split(stringSeparators, StringSplitOptions.None);

                // deal with '<highlight>' opening tag at beginning of string
                if (splitString[0] == "")
                {
                    string[] middleSeparator = new string[] { "<highlight/>" };
                    // Splitting on the closing tag instead leaves pieces where text before an
                    // opening tag is plain and text after it is highlighted. For example,
                    // "<highlight>Free<highlight/> space" yields an empty run, then "Free"
                    // highlighted, then " space".
                    string[] splitMiddle = stringContent.Split(middleSeparator, StringSplitOptions.None);

                    foreach (string sm in splitMiddle)
                    {
                        if (sm.Contains("<highlight>"))
                        {
                            textBlock.Inlines.Add(new Run(sm.Remove(sm.IndexOf("<highlight>"))));
                            TextBlock coloredTextBlock = new TextBlock();

                            // A separate TextBlock is used so that the highlighted span can have
                            // its own font weight, brush and wrapping inside the footer.
                            coloredTextBlock.Inlines.Add(new Run(sm.Substring(sm.IndexOf("<highlight>") + "<highlight>".Length))
                            {
                                FontWeight = FontWeights.Bold,
                                Foreground = (Brush)FindResource("ElectricoBrush")
                            });
                            coloredTextBlock.TextWrapping = TextWrapping.Wrap;
                            textBlock.Inlines.Add(coloredTextBlock);
                        }
                        else
                        {
                            textBlock.Inlines.Add(new Run(sm));
                        }

                    }
                    // Returning here keeps the opening-tag split branch below from running on the
                    // same text.
                    return;
                }
                else
                {
                    // Pieces after an opening tag carry its closing tag: the text before it is
                    // highlighted and the text after it stays plain, as does the text before the
                    // first tag.
                    foreach (string ss in splitString)
                    {
                        // For example, "Delete <highlight>files<highlight/> first" gives "Delete "
                        // plain, then "files" highlighted, then " first" plain.
                        if (ss.Contains("<highlight/>"))
                        {
                            TextBlock coloredTextBlock = new TextBlock();

                            coloredTextBlock.Inlines.Add(new Run(ss.Remove(ss.IndexOf("<highlight/>")))
                            {
                                FontWeight = FontWeights.Bold,
                                Foreground = (Brush)FindResource("ElectricoBrush")
                            });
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
                // A string with no tags is shown as one plain run.
                textBlock.Inlines.Add(new Run(stringContent));
            }
        }
    }
}
