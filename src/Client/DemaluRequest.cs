/*
 * Wraps a RequestInfo and turns its fields into request strings for the download server. IsValid
 * reports whether the ten fields that the download URL draws on are all non-empty; the constructor
 * does not call it. The two CreateDownloadLocation methods build a lowercased, slash-separated
 * file path. CreateQueryStringParameters builds a query string with dlu.* keys.
 */
using System;
using System.Security.Cryptography;

namespace QuaroLix.Client
{
	/// <summary>
	/// demaluに送るリクエストのオブジェクト
	/// </summary>
	public class DemaluRequest
	{
		public RequestInfo RequestInfo { get; private set; }
		public DemaluRequest(RequestInfo requestInfo)
		{
			this.RequestInfo = requestInfo;
		}

		/// <summary>
		/// Checking stops at the first null or empty field. PublicKeyPath, UniqueId,
		/// SettingsDirectory and TargetDirectory are not required.
		/// </summary>
		public bool IsValid()
		{
			if (string.IsNullOrEmpty(this.RequestInfo.ServerHost))
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.RequestInfo.BusinessUnit))
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.RequestInfo.ApplicationName))
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.RequestInfo.ApplicationVersion))
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.RequestInfo.Brand))
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.RequestInfo.ProductName))
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.RequestInfo.ProductVersion))
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.RequestInfo.ProductExtension))
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.RequestInfo.OsFlag))
			{
				return false;
			}
			if (string.IsNullOrEmpty(this.RequestInfo.OsBit))
			{
				return false;
			}
			return true;
		}

		public string CreateDownloadLocationWinPack()
		{
			// The segment order is fixed: brand, business unit, application name and version,
			// product name and version, OS flag, OS bit.
			string[] proLoc = {
				this.RequestInfo.Brand,
				this.RequestInfo.BusinessUnit,
				this.RequestInfo.ApplicationName,
				this.RequestInfo.ApplicationVersion,
				this.RequestInfo.ProductName,
				this.RequestInfo.ProductVersion,
				this.RequestInfo.OsFlag,
				this.RequestInfo.OsBit,
			};

			string retqsw = string.Empty;
			foreach (string par in proLoc)
			{
				retqsw += par;
				retqsw += "/";
			}
			// Example: B, U, App, 1.0, P, 2, Win and 64 with extension zip give
			// b/u/app/1.0/p/2/win/64/p.zip. A null field adds nothing, which leaves an empty
			// segment between two slashes.
			retqsw += this.RequestInfo.ProductName + "." + this.RequestInfo.ProductExtension;
			retqsw = retqsw.ToLower();

			return retqsw;
		}

		public string CreateDownloadLocationMacPack()
		{
			// Builds the same path from the same fields, in the same order, as the Windows method.
			string[] proLoc = {
				this.RequestInfo.Brand,
				this.RequestInfo.BusinessUnit,
				this.RequestInfo.ApplicationName,
				this.RequestInfo.ApplicationVersion,
				this.RequestInfo.ProductName,
				this.RequestInfo.ProductVersion,
				this.RequestInfo.OsFlag,
				this.RequestInfo.OsBit,
			};

			string retqsw = string.Empty;
			foreach (string par in proLoc)
			{
				retqsw += par;
				retqsw += "/";
			}
			retqsw += this.RequestInfo.ProductName + "." + this.RequestInfo.ProductExtension;
			retqsw = retqsw.ToLower();

			return retqsw;
		}

		/// <summary>
		/// クエリストリングを作成する
		/// </summary>
		/// <returns></returns>
		public string CreateQueryStringParameters()
		{
			// Starts with dlu.uv with an empty value, then appends each field directly after its
			// key; a null UniqueId leaves dlu.uid empty.
			string retqs = string.Empty;

			retqs += "?dlu.uv=";
			retqs += "&dlu.han=" + this.RequestInfo.ApplicationName;
			retqs += "&dlu.hav=" + this.RequestInfo.ApplicationVersion;
			retqs += "&dlu.hpn=" + this.RequestInfo.ProductName;
			retqs += "&dlu.hpv=" + this.RequestInfo.ProductVersion;
			retqs += "&dlu.hpe=" + this.RequestInfo.ProductExtension;
			retqs += "&dlu.uos=" + this.RequestInfo.OsFlag;
			retqs += "&dlu.ubi=" + this.RequestInfo.OsBit;
			retqs += "&dlu.uid=" + this.RequestInfo.UniqueId; 

			return retqs;
		}
	}
}
