/*
 * Holds the settings for one download request as plain, settable strings. DemaluRequest reads them
 * to build the download path and query string, and IsValid requires ten of them to be non-empty.
 * Demalu uses ServerHost as the host, and ProductExtension becomes the extension of the file at
 * the end of the path.
 */
namespace QuaroLix.Client
{
	/// <summary>
	/// Requestの情報
	/// </summary>
	public class RequestInfo
	{
		// サーバのホストを指定する
		public string ServerHost { get; set; }

		// BusinessUnit
		public string BusinessUnit { get; set; }

		// Brand
		public string Brand { get; set; }

		// アプリケーション名を指定する
		public string ApplicationName { get; set; }

		// アプリケーションバージョンを指定する
		public string ApplicationVersion { get; set; }

		// 製品名
		public string ProductName { get; set; }

		// 製品バージョン
		public string ProductVersion { get; set; }

		// ダウンロードファイル拡張子(ex: zip, app, dmg, pkg)
		public string ProductExtension { get; set; }

		// OSを指定する
		public string OsFlag { get; set; }

		// OSのビット
		public string OsBit { get; set; }

		// 公開鍵のパス
		public string PublicKeyPath { get; set; }

		//Unique ID（ユーザごとにファイルを識別する）
		public string UniqueId { get; set; }

		public string SettingsDirectory { get; set; }
		/// <summary>
		/// リリース版アプリをインストールするフォルダ
		/// </summary>
		public string TargetDirectory { get; set; }
	}
}
