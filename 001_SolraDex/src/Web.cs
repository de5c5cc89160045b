using System;
using System.Net;

namespace SolraDex
{
	/// <summary>
	/// Web アクセスの共通処理
	/// </summary>
	public static class Web
	{
		/// <summary>
		/// URL へのリクエストを作ります。HTTP ではリダイレクトを自動でたどります。
		/// </summary>
		public static WebRequest GetWebRequest(string url)
		{
			WebRequest request = WebRequest.Create(url);
			HttpWebRequest httpRequest = request as HttpWebRequest;
			if (httpRequest != null)
			{
				httpRequest.AllowAutoRedirect = true;
			}
			return request;
		}
	}
}
