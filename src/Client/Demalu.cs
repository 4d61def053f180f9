/*
 * Downloads installer packages over HTTPS and posts text data to a server. A DemaluRequest
 * supplies the host and, once at construction, the Windows and Mac download paths.
 * DownloadWinPackageAsync or DownloadMacPackageAsync pass these to DownloadAsync, which joins them
 * into a URL and calls GetAsync. GetAsync saves the response body to disk and returns an integer
 * status, which DownloadAsync turns into true only for 200. PostAsync is a separate helper that
 * sends a body and returns the response as text.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace QuaroLix.Client
{
	public class Demalu
	{
		public DemaluRequest DemaluRequest { get; private set; }
		/// <summary>
		/// Both paths are computed once in the constructor, so later edits to the RequestInfo do
		/// not change the paths used for downloading.
		/// </summary>
		public string QueryStringParametrsWin { get; private set; }
		public string QueryStringParametrsMac { get; private set; }

		public Demalu(DemaluRequest demaluRequest)
		{
			this.DemaluRequest = demaluRequest;
			QueryStringParametrsWin = demaluRequest.CreateDownloadLocationWinPack();
			QueryStringParametrsMac = demaluRequest.CreateDownloadLocationMacPack();
		}

		/// <summary>
		/// 指定したサーバからダウンロードを行う
		/// </summary>
		/// <param name="server"></param>
		/// <param name="param"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public async Task<bool> DownloadAsync(string server, string param, string fileName)
		{
			// The path is appended right after the slash that follows the host.
			int result = await GetAsync("https://" + server + "/", param, fileName);

			// Any other code means false: an error status such as 404 from the WebException
			// branch, -1 when no response arrived, or 0 for other failures.
			if (result == 200)
				return true;

			return false;
		}

		/// <summary>
		/// Demaluからアプリのwindows版をダウンロードする
		/// </summary>
		/// <returns></returns>
		public async Task<bool> DownloadWinPackageAsync()
		{
			// The saved file name is the Windows package constant; GetAsync chooses the folder.
			bool result = await DownloadAsync(DemaluRequest.RequestInfo.ServerHost, QueryStringParametrsWin, Constants.GarlanixPresentationWinPackageName);

			if (result)
				return true;

			return false;
		}

		/// <summary>
		/// DemaluからアプリのMac版をダウンロードする
		/// </summary>
		/// <returns></returns>
		public async Task<bool> DownloadMacPackageAsync()
		{
			// Same steps as the Windows download, with the Mac path and the Mac package name.
			bool result = await DownloadAsync(DemaluRequest.RequestInfo.ServerHost, QueryStringParametrsMac, Constants.GarlanixPresentationMacPackageName);

			if (result)
				return true;

			return false;
		}

		/// <summary>
		/// Demaluからダウンロードする
		/// </summary>
		/// <param name="uri">URI</param>
		/// <param name="param">param</param>
		/// <param name="fileName">ファイル名</param>
		/// <returns></returns>
		public async Task<int> GetAsync(string uri, string param, string fileName)
		{
			// Returns the HTTP status after writing the body to a local file. Exceptions raised
			// inside the try block become return codes: the error response's status, -1 for a
			// WebException without a response, and 0 for anything else.
			App.Log.Info("Downloading packages: package=" + fileName);

			// 保存先を指定する
			// Export指定の場合はTempフォルダを作成して、InstallerはそこにDLする
			if (((App)App.Current).isExportMode)
			{
				// In export mode the file goes into a QuaroLix folder under the user's temp path.
				// CreateDirectory does nothing if the folder already exists, and it runs before
				// the try block, so a failure here reaches the caller as an exception.
				System.IO.Directory.CreateDirectory(
					System.IO.Path.Combine(
						System.IO.Path.GetTempPath(), Constants.QuaroLix
					)
				);
				// GetTempPath ends with a directory separator, so this yields the temp folder,
				// then QuaroLix, then the package name.
				fileName = System.IO.Path.GetTempPath() + Constants.QuaroLix + @"\" + fileName;
			}
			else
			{
				//リリース版では、InstallerのPATHを基準に取る
				fileName = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + fileName;
			}
			//WebResponseはIDisposableを実装しているので、Usingを使用して処理が終わったら必ず破棄する
			//これをしないと、DLしたファイルがロック掛かって開けないとかいうトラブルがでる
			HttpWebResponse http = null;
			//ファイルを保存するためのStreamを作成する
			try
			{
				//URLにクエリ文字列を付加
				uri = uri + param;
				App.Log.Info("Download URL: " + uri);
				App.Log.Info("Save Path: " + fileName);
				// ServicePointManager settings are process-wide, so they also apply to requests
				// made later in the process, PostAsync included.
				ServicePointManager.Expect100Continue = true;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				var req = (HttpWebRequest)WebRequest.Create(uri);
				//gzip化されてるからUnzipする
				req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
				req.UserAgent = Constants.UserAgent;
				//ファイルが見つからない場合は例外が発生するので、それを弾く。
				http = (HttpWebResponse)await req.GetResponseAsync();

				// The file is created only after GetResponseAsync returns without throwing, so a
				// failed request creates no file; an existing file with that name is overwritten.
				// Leaving this block disposes the response and the file stream, which frees the
				// connection and the file handle.
				using (var response = http)
				using (Stream responseStream = http.GetResponseStream())
				using (Stream fs = System.IO.File.Create(fileName))
				{
					await responseStream.CopyToAsync(fs);
					App.Log.Info("Downloading packages: status code=" + (int)http.StatusCode);
					//ステータスコードを返す
					return (int)http.StatusCode;
				}
			}
			catch (Exception e)
			{
				//ネットワーク上に存在しないファイルをダウンロードすると例外発生
				if (e is WebException)
				{
					App.Log.Warn("Downloading packages: WebException occured: " + e.Message);
					var webException = (WebException)e;
					// Error statuses such as 404 arrive as a WebException that carries the
					// response; its status code is returned and the response is then disposed.
					http = webException.Response as HttpWebResponse;
					if (http != null)
					{
						using (http)
						{
							App.Log.Warn("Downloading packages: WebException status code" + (int)http.StatusCode);
							return (int)http.StatusCode;
						}
					}
					else
					{
						// A failure with no HTTP response at all, such as a name resolution or
						// connection error, gives -1.
						return -1;
					}
				}
				else
				{
					//例外が発生した場合は0を返す
					App.Log.Error("Downloading packages: error occured: " + e.Message);
					// Any other failure, for example a save path that cannot be written, gives 0.
					return 0;
				}
			}
		}

		/// <summary>
		/// ポストを行って、レスポンスを取得する
		/// </summary>
		/// <param name="uri"></param>
		/// <param name="data"></param>
		/// <param name="contentType"></param>
		/// <param name="method"></param>
		/// <returns></returns>
		public async Task<string> PostAsync(string uri, string data, string contentType, string method = "POST")
		{
			// ContentLength must be the UTF-8 byte count, not the character count; for example, é
			// is one character but two bytes.
			byte[] dataBytes = Encoding.UTF8.GetBytes(data);
			var request = (HttpWebRequest)WebRequest.Create(uri);
			request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			request.ContentLength = dataBytes.Length;
			request.ContentType = contentType;
			request.Method = method;
			// The body is written and its stream closed before the response is requested. Unlike
			// GetAsync, nothing here is caught, so the WebException thrown for an error status
			// reaches the caller.
			using (Stream requestBody = request.GetRequestStream())
			{
				await requestBody.WriteAsync(dataBytes, 0, dataBytes.Length);
			}
			// The whole body is read as text. StreamReader detects the encoding from a byte order
			// mark and otherwise uses UTF-8.
			using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
			using (Stream stream = response.GetResponseStream())
			using (StreamReader reader = new StreamReader(stream))
			{

				return await reader.ReadToEndAsync();
			}
		}
	}
}
