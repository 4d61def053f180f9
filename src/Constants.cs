/*
 * Shared string constants: mode flag values, the installer mutex name, package and folder names,
 * the settings file name, and the User-Agent that GetAsync sends. Package names are built at
 * compile time from GarlanixPresentationFolder, giving GarlanixPresentation.zip,
 * GarlanixPresentationMac.zip and GarlanixPresentation.exe. A const may refer to one declared
 * further down.
 */
namespace QuaroLix
{
	public class Constants
	{
		// インストーラ更新フラグ
		public const string UpdateMode = "update";

		// インストールパス指定フラグ
		public const string InstallPath = "installpath";

		// Export指定フラグ
		public const string ExportMode = "export";
		public const string TestMode = "test";
		public const string SilentMode = "silent";

		public const string AppVersion = "appversion";

		// Installerのmutex
		public const string MUTEX_NAME = "GarlanixLiteInstallerUI";

		// GarlanixPresentationWINのパッケージの名称
		public const string GarlanixPresentationWinPackageName = GarlanixPresentationFolder + ".zip";

		// GarlanixPresentation Macのパッケージの名称
		public const string GarlanixPresentationMacPackageName = GarlanixPresentationFolder + "Mac.zip";

		// GarlanixPresentationのパッケージインストーラの名称
		public const string QuaroLix = "QuaroLix";

		// ソフトウェアフォルダ名
		public const string SoftwareFolder = "Software";

		// WINフォルダ名
		public const string WindowsFolder = "Windows";

		// 設定ファイル
		public const string SettingsJson = @"settings.json";

		// install folder
		public const string GarlanixPresentationFolder = "GarlanixPresentation";

		// Windows
		public const string GarlanixPresentationExe = GarlanixPresentationFolder + ".exe";

		// USER-AGENT
		public const string UserAgent = "Demalu";
	}
}
