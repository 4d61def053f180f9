/*
 * Code-behind for the install-success user control, which only loads its XAML-defined content and
 * has no logic of its own.
 */
using System.Management;
using System.Windows;
using System.Windows.Controls;

using QuaroLix.Converters;
using QuaroLix.Properties;
using QuaroLix.Util;

namespace QuaroLix.View
{
    public partial class SuccessInstallView : UserControl
    {
        public SuccessInstallView()
        {
            InitializeComponent();
        }
    }
}
