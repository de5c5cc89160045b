/*
 * Parses tab-separated calendar lines into EconomicData entries once, in the constructor, and then
 * answers queries against the current clock. GetAroundContents keeps only dated entries from
 * yesterday through tomorrow and sorts them. GetNearestContent and HasNearestContentMultiple both
 * build on that sorted array. Nearest depends on the sort order to return the earliest entry that
 * has not yet passed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SolraDex
{
	/// <summary>
	/// 経済カレンダー。1 行 1 指標の "yyyy/MM/dd HH:mm&lt;TAB&gt;本文" から作ります。
	/// </summary>
	/// <remarks>
	/// 時刻の代わりに "***" がある行は時刻未定の指標、日付の欄が空の行は日付のない指標です。
	/// ツールバーへは値渡しで届くため Serializable です。
	/// </remarks>
	[Serializable]
	public class EconomicCalendar
	{
		private const string DateFormat = "yyyy/MM/dd";
		private const string DateTimeFormat = "yyyy/MM/dd HH:mm";
		private const string UnfixedTime = "***";
		private const string JapanLabel = "(日)";

		/// <summary>
		/// 読み込んだ全ての指標
		/// </summary>
		private List<EconomicData> contents = new List<EconomicData>();

		/// <exception cref="FormatException">日付または時刻が読めない行がある</exception>
		public EconomicCalendar(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			// CR and LF both split lines and empty entries are dropped, so CRLF endings and blank
			// lines add nothing.
			foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int tab = line.IndexOf('\t');
				if (tab < 0)
				{
					// A line without a tab stops the whole parse, so one bad line rejects the
					// entire text.
					throw new FormatException("No tab in calendar line: " + line);
				}

				string when = line.Substring(0, tab).Trim();
				string message = line.Substring(tab + 1).Trim();
				// An empty time field leaves this null, which is how undated entries are stored.
				DateTime? dateTime = null;
				bool asterflg = false;
				if (when.Length != 0)
				{
					// With the "***" marker only the date before it is parsed, giving midnight of
					// that day; any other text must match the full date and time format or
					// ParseExact throws.
					asterflg = when.EndsWith(UnfixedTime);
					dateTime = asterflg
						? DateTime.ParseExact(when.Substring(0, when.Length - UnfixedTime.Length).Trim(), DateFormat, CultureInfo.InvariantCulture)
						: DateTime.ParseExact(when, DateTimeFormat, CultureInfo.InvariantCulture);
				}

				// 日本の指標は同時刻の他の指標より先に並ぶ
				int priority = message.Replace('（', '(').Replace('）', ')').StartsWith(JapanLabel) ? -2 : 0;
				// Full-width parentheses are normalised first, so the label matches in either
				// width; a match gives priority -2 and anything else gets 0.
				this.contents.Add(new EconomicData(dateTime, message, priority, asterflg));
			}
		}

		/// <summary>
		/// 前日 0:00 から翌日の終わりまでの日付のある指標を、時刻と優先度の順に返します。
		/// </summary>
		public EconomicData[] GetAroundContents()
		{
			// The window is half-open, three whole days: from 00:00 yesterday inclusive to 00:00
			// of the day after tomorrow exclusive.
			DateTime from = DateTime.Today.AddDays(-1);
			DateTime to = DateTime.Today.AddDays(2);
			List<EconomicData> arounds = this.contents.FindAll(
				(data) => data.HasDate && from <= data.DateTime && data.DateTime < to);
			// Nearest relies on this order when it returns the first entry at or after now.
			arounds.Sort();
			return arounds.ToArray();
		}

		/// <summary>
		/// 現在時刻以降で最初の指標。なければ null。
		/// </summary>
		public EconomicData GetNearestContent()
		{
			return Nearest(this.GetAroundContents());
		}

		/// <summary>
		/// 直近の指標と同じ時刻に他の指標もあるか
		/// </summary>
		public bool HasNearestContentMultiple
		{
			get
			{
				EconomicData[] arounds = this.GetAroundContents();
				EconomicData nearest = Nearest(arounds);
				// The count includes nearest itself, so only a value above one means another entry
				// shares its time.
				return nearest != null && 1 < Array.FindAll(arounds,
					(data) => data.DateTime == nearest.DateTime).Length;
			}
		}

		private static EconomicData Nearest(EconomicData[] arounds)
		{
			DateTime now = DateTime.Now;
			// Array.Find returns the first match in array order, or null when every entry is
			// already past.
			return Array.Find(arounds, (data) => now <= data.DateTime);
		}
	}
}
