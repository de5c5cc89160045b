/*
 * Holds one economic-indicator entry (an optional date-time, message text, display priority and an
 * asterisk flag) and renders it as chart or tooltip text. Entries order by date-time, then by
 * priority.
 */
using System;

namespace SolraDex{
    /// <summary>
    /// 経済指標のデータ
    /// </summary>
    [Serializable]public class EconomicData : IComparable, IComparable<EconomicData>{
        /// <summary>
        /// Null when the source line has no date; DateTime and Date then throw
        /// InvalidOperationException through Nullable.Value.
        /// </summary>
        private DateTime? dateTime=null;
        private string    message;
        private int       priority;
        /// <summary>
        /// When set, both display formats show "***" in place of the time.
        /// </summary>
        private bool      asterflg;

		/// <summary> 日付があるかどうか 各行の先頭に日付がないものもある </summary>
		public bool HasDate{get{return dateTime != null;}}
		/// <summary> 日時 </summary>
		public DateTime DateTime{get{return dateTime.Value;}}
		/// <summary> 日時 </summary>
		public DateTime Date{get{return dateTime.Value.Add(-dateTime.Value.TimeOfDay);}}
		/// <summary> 本文 </summary>
		public string Message{get{return message;}}
		/// <summary> 優先度 </summary>
		public int Priority{get{return priority;}}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="dateTime">日時</param>
		/// <param name="message">本文</param>
		/// <param name="priority">表示される優先度 -2:日本, 0:これ以外の通貨</param>
		/// <exception cref="ArgumentNullException">messageがnull</exception>
		public EconomicData(DateTime? dateTime, string message, int priority, bool asterflg){
			if(message == null){throw new ArgumentNullException("message");}

			this.dateTime = dateTime;
			// Full-width parentheses are turned into ASCII ones, e.g. "（a）" becomes "(a)".
			this.message  = message.Replace('（', '(').Replace('）', ')');
			this.priority = priority;
            this.asterflg = asterflg;
		}

		/// <summary>
		/// ツールチップ用表示
		/// </summary>
		/// <returns>ツールチップ用表示</returns>
		public string ToLongString(){
            // The object cast lets ?? substitute "" for a missing date, so the date part prints as
            // nothing. A date of March 5 at 21:30 gives "3/5(day) 21:30 " before the message.
            if ( asterflg ) return string.Format("{0:M/d(ddd) }***  {1}", (object)dateTime??"", message);
			else return string.Format("{0:M/d(ddd) H:mm }{1}", (object)dateTime??"", message);			
		}
        /// <summary>
        /// チャート画面表示
        /// </summary>
        /// <returns>ツールチップ用表示</returns>
        public string ToShortString()
        {
            if (asterflg) return string.Format("***  {0}", message);
            else return string.Format("{0:H:mm}{1}", (object)dateTime ?? "", message);
        }
		/// <summary>
		/// ツールチップ用表示
		/// </summary>
		/// <returns>ツールチップ用表示</returns>
		public override string ToString(){
			return ToShortString();
		}

		public int CompareTo(object obj){
			// Throws InvalidCastException when obj is not an EconomicData.
			return CompareTo((EconomicData)obj);
		}

		public int CompareTo(EconomicData other){
			if(this.dateTime != null && other.dateTime != null){
				int res = this.dateTime.Value.CompareTo(other.dateTime.Value);
				if(res == 0){
					// At the same time, the lower priority sorts first, so -2 (Japan) comes before
					// 0.
					res = this.priority.CompareTo(other.priority);
				}
				return res;
			}
			// If either entry has no date, the two count as equal.
			return 0;
		}

	}
}
