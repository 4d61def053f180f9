/*
 * Error page with an ErrorMessage property and a footer built from the ErrorTextFooter resource,
 * in which highlighted spans are bold, show a hand cursor and respond to clicks. The footer is
 * built in the Loaded handler by splitting on the highlight tags, using the same two layouts as
 * the disk-choice body. The hyperlink and every highlighted span open the customer-support
 * address. CustomerSupportURL is passed through LocalizationRegionConverter, and the result is
 * started as a process only when it is not blank.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QuaroLix.Util;
using QuaroLix.Converters;
using System.Diagnostics;

namespace QuaroLix.View
{
    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : QuaroLix.Control.NavigatedControl
    {
        /// <summary>
        /// The registration's owner type is InstallingView. The default value is the ErrorTextBody
        /// resource, and AffectsRender asks for a new render pass on each change.
        /// </summary>
        public static DependencyProperty ErrorMessageProprety = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(InstallingView),
            new FrameworkPropertyMetadata(QuaroLix.Properties.Resources.ErrorTextBody, FrameworkPropertyMetadataOptions.AffectsRender));

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProprety); }
            set { SetValue(ErrorMessageProprety, value); }
        }
        public ErrorView()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            LocalizationRegionConverter converter = new LocalizationRegionConverter();

            // Calls the converter with a null value and the resource string as its parameter.
            // ToString is then called on its result, so the converter must not return null.
            string result = converter.Convert(null, typeof(string), QuaroLix.Properties.Resources.CustomerSupportURL, null).ToString();

            if (!string.IsNullOrWhiteSpace(result))
            {
                System.Diagnostics.Process.Start(result);
            }

            // Marks the click handled so it stops routing further.
            e.Handled = true;
        }

        private void OnContentRendered()
        {
            string text = QuaroLix.Properties.Resources.ErrorTextFooter;
            var tb = UIHelper.FindChild<TextBlock>(this, "ErrorText_Footer");
            tb.Inlines.Clear();
            if (text.Contains("<highlight>"))
            {
                string[] splittedString = text.Split(new string[] { "<highlight>" }, StringSplitOptions.None);
                // Text that opens with the tag is split on the closing tag; other text is split on
                // the opening tag.
                if (splittedString[0] == "")
                {
                    string[] highlights = text.Split(new string[] { "<highlight/>" }, StringSplitOptions.None);
                    foreach (string str in highlights)
                    {
                        if (str.Contains("<highlight>"))
                        {
                            tb.Inlines.Add(new Run(str.Remove(str.IndexOf("<highlight>"))));
                            TextBlock textBox = new TextBlock();
                            textBox.Inlines.Add(new Run(str.Substring(str.IndexOf("<highlight>") + "<highlight>".Length)) { FontWeight = FontWeights.Bold, Cursor = Cursors.Hand, Foreground = FindResource("ElectricoBrush") as Brush });
                            // Each bold span gets its own MouseDown handler, so a click on it
                            // opens the support address just as the hyperlink does.
                            textBox.MouseDown += tb_MouseDown;
                            textBox.TextWrapping = TextWrapping.Wrap;
                            tb.Inlines.Add(textBox);
                        }
                        else
                        {
                            tb.Inlines.Add(new Run(str));
                        }
                    }
                }

                else
                {
                    foreach (string str in splittedString)
                    {
                        if (str.Contains("<highlight/>"))
                        {
                            TextBlock tb1 = new TextBlock();
                            tb1.Inlines.Add(new Run(str.Remove(str.IndexOf("<highlight/>"))) { FontWeight = FontWeights.Bold, Cursor = Cursors.Hand, Foreground = FindResource("ElectricoBrush") as Brush });
                            tb1.MouseDown += tb_MouseDown;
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

        /// <summary>
        /// Handling the event keeps the press from routing on to the footer TextBlock that holds
        /// the span.
        /// </summary>
        private void tb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LocalizationRegionConverter converter = new LocalizationRegionConverter();

            string result = converter.Convert(null, typeof(string), QuaroLix.Properties.Resources.CustomerSupportURL, null).ToString();

            if (!string.IsNullOrWhiteSpace(result))
            {
                System.Diagnostics.Process.Start(result);
            }

            e.Handled = true;
        }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            // The footer is rebuilt on every Loaded; clearing the inlines first keeps a second
            // load from doubling it.
            OnContentRendered();
        }
    }
}
