using System;
using System.Drawing;

namespace SolraDex
{
	/// <summary>
	/// ニュースの配信元。設定ファイルの NewsSource から作られ、ニュースダイアログに表示されます。
	/// </summary>
	[Serializable]
	public class FxNewsSource
	{
		/// <summary>
		/// 配信元のない状態
		/// </summary>
		public static readonly FxNewsSource Empty = new FxNewsSource("", null, "");

		private string name;
		private Image icon;
		private string disclaimersURL;

		public FxNewsSource(string name, Image icon, string disclaimersURL)
		{
			this.name = name;
			this.icon = icon;
			this.disclaimersURL = disclaimersURL;
		}

		/// <summary>
		/// 配信元の名前
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// 配信元のアイコン。ない場合は null。
		/// </summary>
		public Image Icon
		{
			get { return this.icon; }
		}

		/// <summary>
		/// 免責事項のページの URL
		/// </summary>
		public string DisclaimersURL
		{
			get { return this.disclaimersURL; }
		}
	}
}
