/*
 * Builds the footer of a navigated page from a localized resource string, turning text between an
 * opening and a closing marker into bold, hand-cursor inline links. On each Loaded,
 * OnContentRendered picks the footer string, may rewrite a name and domain for one region id, then
 * clears and refills the named TextBlock. Every link shares tb_MouseDown, which opens the
 * privacy-policy address returned by LocalizationRegionConverter.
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
    /// Interaction logic for HelpUsView.xaml
    /// </summary>
    public partial class HelpUsView : NavigatedControl
    {
        public HelpUsView()
        {
            InitializeComponent();
        }
        private void OnContentRendered()
        {
            // The containment check ignores case, but the replacements below match only three
            // exact casings; text in any other casing passes through unchanged.
            string textLink = Properties.Resources.HelpUsTextFooter;

            if (textLink.ToLower().Contains("calbelia"))
            {
                // The region id is read only when the name is present; any id other than the
                // single case below leaves the text as it is.
                int userGeoId = RegionHelper.GetUserGeoId();

                switch (userGeoId)
                {
                    case 122: //JP
                        // The domain is swapped as one string first; the capitalised replacements
                        // after it would not match its lower-case form.
                        textLink = textLink.Replace("calbelia.com", "calvara.co.jp");
                        textLink = textLink.Replace("Calbelia", "Calvara");
                        textLink = textLink.Replace("CALBELIA", "CALVARA");
                        break;
                }
            }
            var textBlock = UIHelper.FindChild<TextBlock>(this, "HelpUsText_Footer");
            // Loaded can fire again when the control re-enters the tree, so old inlines are
            // dropped first to avoid duplicates. If there is no opening marker, the footer is
            // plain text.
            textBlock.Inlines.Clear();
            if (textLink.Contains("<highlight>"))
            {
                // Splitting with None keeps empty pieces, so a footer that starts with a link
                // yields an empty first piece and takes the branch below.
                var arrayNoHighlightList1 = textLink.Split(new string[] { "<highlight>" }, System.StringSplitOptions.None);
                if (arrayNoHighlightList1[0] == "")
                {
                    // A link comes first, so the text is split again on the closing marker. For
                    // opening marker + 'Terms' + closing marker + ' apply', the pieces are opening
                    // marker + 'Terms' and ' apply', giving an empty plain run, the link 'Terms',
                    // then the plain run ' apply'.
                    var arrayNoHighlightList2 = textLink.Split(new string[] { "<highlight/>" }, System.StringSplitOptions.None);
                    foreach (var item in arrayNoHighlightList2)
                    {
                        if (item.Contains("<highlight>"))
                        {
                            textBlock.Inlines.Add(new Run(item.Remove(item.IndexOf("<highlight>"))));
                            // Each link is its own TextBlock among the footer's inlines, wired to
                            // tb_MouseDown and set to wrap; FindResource throws if the
                            // ElectricoBrush key is not found.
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
                            textBlock.Inlines.Add(new Run(item));
                        }
                    }
                }
                else
                {
                    // In each piece after an opening marker, the text up to the closing marker
                    // becomes one link. "See
                    // <highlight>Terms<highlight/>" gives "See " as plain text and "Terms" in
                    // bold.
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
        /// Passes the PrivacyPolicyURL resource as the converter parameter and starts the result
        /// only when it is not blank; marking the event handled stops it bubbling to the footer and
        /// its ancestors.
        /// </summary>
        private void tb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var converterClass = new LocalizationRegionConverter();
            var url = converterClass.Convert(null, typeof(string), Properties.Resources.PrivacyPolicyURL, null);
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
    }
}
