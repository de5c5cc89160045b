using System;
using System.Collections.Generic;

namespace SolraDex
{
	/// <summary>
	/// 銘柄ごとのレート一覧。1 行 1 銘柄の "NAME,BID,ASK" から作ります。
	/// </summary>
	/// <remarks>
	/// ツールバーへは値渡しで届くため Serializable です。
	/// </remarks>
	[Serializable]
	public class RateDataCollection
	{
		private Dictionary<string, RateData> rates = new Dictionary<string, RateData>();

		/// <exception cref="FormatException">3 項目でない行がある</exception>
		public RateDataCollection(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] fields = line.Split(',');
				if (fields.Length != 3)
				{
					throw new FormatException("Rate line needs NAME,BID,ASK: " + line);
				}
				this.rates[fields[0].Trim()] = new RateData(fields[1].Trim(), fields[2].Trim());
			}
		}

		/// <summary>
		/// 銘柄名のレート。ない場合は null。
		/// </summary>
		public RateData this[string name]
		{
			get
			{
				RateData data;
				return this.rates.TryGetValue(name, out data) ? data : null;
			}
		}
	}

	/// <summary>
	/// 1 銘柄のレート。Bid と Ask は書かれたとおりに保持します。
	/// </summary>
	[Serializable]
	public class RateData
	{
		/// <summary>
		/// 下 2 桁。ツールバーでは大きく表示される部分です。
		/// </summary>
		private const int FootLength = 2;

		private string bid;
		private string ask;

		public RateData(string bid, string ask)
		{
			this.bid = bid;
			this.ask = ask;
		}

		public string Bid
		{
			get { return this.bid; }
		}

		public string Ask
		{
			get { return this.ask; }
		}

		/// <summary>
		/// Bid の下 2 桁を除いた部分。"150.123" なら "150.1"。
		/// </summary>
		public string BidHead
		{
			get { return this.bid.Substring(0, this.bid.Length - FootLength); }
		}

		/// <summary>
		/// Bid の下 2 桁
		/// </summary>
		public string BidFoot
		{
			get { return this.bid.Substring(this.bid.Length - FootLength); }
		}

		/// <summary>
		/// Ask の下 2 桁
		/// </summary>
		public string AskFoot
		{
			get { return this.ask.Substring(this.ask.Length - FootLength); }
		}
	}
}
