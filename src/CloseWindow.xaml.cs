/*
 * Code-behind for a WPF window that loads its XAML and makes the application's main window its
 * owner.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaroLix
{
	/// <summary>
	/// CloseWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class CloseWindow : Window
	{
		public CloseWindow()
		{
			InitializeComponent();

			Owner = Application.Current.MainWindow;
		}
	}
}
