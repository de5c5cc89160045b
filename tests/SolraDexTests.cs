/*
 * Exercises the SolraDex preferences store, economic calendar entries and their parser, rate
 * parsing, the RSS reader and the remote controller through xunit facts. Preferences facts wipe
 * the registry key under the current user before and after each run. Calendar facts build their
 * input relative to DateTime.Now, so outcomes follow the clock. The RSS fact serves feeds from a
 * local TestHttpServer and round-trips the reader through BinaryFormatter. The assembly attribute
 * turns off parallel runs, so facts sharing that registry key or the clock do not overlap.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;
using SolraDex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FxToolbar.Tests
{
	/// <summary>
	/// xunit builds a new instance for every fact, so the constructor and Dispose bracket each fact
	/// with an absent key; passing false to DeleteSubKeyTree lets a missing key pass silently.
	/// </summary>
	public class PreferencesTests : IDisposable
	{
		public PreferencesTests() { Registry.CurrentUser.DeleteSubKeyTree(Preferences.BaseKey, false); }
		public void Dispose() { Registry.CurrentUser.DeleteSubKeyTree(Preferences.BaseKey, false); }

		[Fact]
		public void SavedValuesAreReadBackByANewInstance()
		{
			// Pins the key path, so the cleanup deletes the same key the facts exercise.
			Assert.Equal(@"Software\ZENMELIO\DaldeVia", Preferences.BaseKey);
			Preferences prefs = new Preferences();
			prefs.RateItemCount = 3;
			prefs.RateItems = new[] { "GBPJPY", "US30" };
			prefs.AlarmEnabled = true;
			// The values differ from the defaults (count 3 against 4), so the fresh instance below
			// can only match by reading what Save stored.
			prefs.Save();

			Preferences read = new Preferences();
			Assert.Equal(3, read.RateItemCount);
			Assert.Equal(new[] { "GBPJPY", "US30" }, read.RateItems);
			Assert.True(read.AlarmEnabled);
			// Passes only if Preferences equality compares values, since these are two separate
			// instances.
			Assert.Equal(prefs, read);
		}

		[Fact]
		public void DefaultsApplyWithoutAKeyAndDefaultIsReadOnly()
		{
			// No key exists here, so every value comes from the built-in defaults.
			Preferences prefs = Preferences.Default;
			Assert.Equal(4, prefs.RateItemCount);
			Assert.Equal(new[] { "USDJPY", "EURJPY", "JP225", "GOLD", "AUDJPY", "US30" }, prefs.RateItems);
			Assert.Equal(new[] { 30, 5, 1 }, prefs.Alarms);
			Assert.True(prefs.ShowFxNews);
			Assert.False(prefs.IsHidden);
			// Default is a shared instance: both its setters and Save throw
			// InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => prefs.IsHidden = true);
			Assert.Throws<InvalidOperationException>(() => prefs.Save());

			// Clone yields a writable copy, and changing the copy leaves Default untouched.
			Preferences copy = (Preferences)prefs.Clone();
			copy.IsHidden = true;
			Assert.True(copy.IsHidden);
			Assert.False(Preferences.Default.IsHidden);
		}

		[Fact]
		public void AValueKeepsItsTypeAndAlarmsDropNonNumbers()
		{
			Preferences prefs = new Preferences();
			// Splitting "30,,x,5" on commas drops the empty and non-numeric pieces, leaving {30,
			// 5}.
			prefs.SetValue("Alarms", "30,,x,5");
			Assert.Equal(new[] { 30, 5 }, prefs.Alarms);
			// Alarms is stored as a string, and setting an int raises ArgumentException instead of
			// converting it.
			Assert.Throws<ArgumentException>(() => prefs.SetValue("Alarms", 5));
			prefs.Alarms = new[] { 10, 1 };
			// The array setter joins with commas: {10, 1} becomes "10,1".
			Assert.Equal("10,1", prefs.GetValue("Alarms", null));
		}
	}

	public class EconomicDataTests
	{
		[Fact]
		public void TextUsesAsciiBracketsAndTheUnfixedTimeMark()
		{
			DateTime at = new DateTime(2026, 12, 14, 8, 30, 0);
			// Full-width parentheses in the input come back as ASCII parentheses in Message.
			EconomicData fixedTime = new EconomicData(at, "（米）雇用統計", 0, false);
			EconomicData unfixed = new EconomicData(at.Date, "（米）要人発言", 0, true);
			EconomicData undated = new EconomicData(null, "(米)X", 0, false);

			Assert.Equal("(米)雇用統計", fixedTime.Message);
			// The short form prefixes H:mm with no leading zero, giving "8:30".
			Assert.Equal("8:30(米)雇用統計", fixedTime.ToShortString());
			// The expected text is built with the same culture-dependent "ddd" format, so the
			// check holds under any culture.
			Assert.Equal(at.ToString("M/d(ddd) H:mm ") + "(米)雇用統計", fixedTime.ToLongString());
			// With the last argument true, "***" and two spaces stand where the time would be.
			Assert.Equal(at.ToString("M/d(ddd) ") + "***  (米)要人発言", unfixed.ToLongString());
			Assert.Equal("(米)X", undated.ToLongString());
			// A null date prints the message alone and reports HasDate false.
			Assert.False(undated.HasDate);
		}

		[Fact]
		public void OrderIsByTimeThenPriorityAndUndatedComparesEqual()
		{
			DateTime at = new DateTime(2026, 12, 14, 8, 30, 0);
			EconomicData us = new EconomicData(at, "(米)A", 0, false);
			EconomicData jp = new EconomicData(at, "(日)B", -2, false);
			EconomicData later = new EconomicData(at.AddMinutes(1), "(日)C", -2, false);
			EconomicData undated = new EconomicData(null, "(米)D", 0, false);

			// At equal times the lower priority value sorts first: -2 comes before 0.
			Assert.True(jp.CompareTo(us) < 0);
			// Time outranks priority: one minute later loses even with priority -2.
			Assert.True(us.CompareTo(later) < 0);
			// An undated entry compares equal to a dated one.
			Assert.Equal(0, undated.CompareTo(us));
		}
	}

	public class EconomicCalendarTests
	{
		private static string Line(DateTime at, string message)
		{
			// Invariant culture keeps the date separators and digits fixed, matching the format
			// the calendar parses.
			return at.ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture) + "\t" + message;
		}

		[Fact]
		public void NearestAroundAndMultipleFollowTheClock()
		{
			DateTime now = DateTime.Now;
			string text = string.Join("\n",
				Line(now.AddHours(1), "（米）雇用統計"),
				Line(now.AddDays(-3), "（米）古い指標"),
				Line(now.AddHours(1), "（日）日銀会合"),
				Line(DateTime.Today.AddHours(-12), "（欧）過去の指標"),
				DateTime.Today.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) + " ***\t（英）時刻未定",
				"\t（米）日付なし",
				Line(DateTime.Today.AddDays(3), "（豪）先の指標"));
			EconomicCalendar calendar = new EconomicCalendar(text);

			// Kept: yesterday noon (Today minus 12 hours), today's unfixed-time entry and the two
			// entries at now plus one hour. Dropped: the entry three days back, the undated line
			// and the one three days ahead. Within the shared minute, (日) precedes (米).
			EconomicData[] arounds = calendar.GetAroundContents();
			Assert.Equal(4, arounds.Length);
			Assert.Equal("(欧)過去の指標", arounds[0].Message);
			Assert.Equal("(英)時刻未定", arounds[1].Message);
			Assert.Equal("(日)日銀会合", arounds[2].Message);
			Assert.Equal("(米)雇用統計", arounds[3].Message);

			// The nearest entry is the first one after now, and two entries share its time, so
			// HasNearestContentMultiple is true.
			Assert.Equal("(日)日銀会合", calendar.GetNearestContent().Message);
			Assert.True(calendar.HasNearestContentMultiple);
		}

		[Fact]
		public void NoFutureEntryGivesNoNearest()
		{
			// A trailing CRLF is accepted, and a past-only calendar yields one around entry and no
			// nearest entry.
			EconomicCalendar calendar = new EconomicCalendar(Line(DateTime.Now.AddDays(-1).Date, "（米）A") + "\r\n");
			Assert.Single(calendar.GetAroundContents());
			Assert.Null(calendar.GetNearestContent());
			Assert.False(calendar.HasNearestContentMultiple);
			// Month 13 makes the constructor throw FormatException instead of skipping the line.
			Assert.Throws<FormatException>(() => new EconomicCalendar("2026/13/01 10:00\t(米)A"));
		}
	}

	public class RateDataCollectionTests
	{
		[Fact]
		public void RatesSplitIntoHeadAndFoots()
		{
			// Each line is name, bid and ask separated by commas.
			RateDataCollection rates = new RateDataCollection("USDJPY,150.123,150.126\nJP225,38500,38510\n");
			RateData usdjpy = rates["USDJPY"];
			Assert.Equal("150.123", usdjpy.Bid);
			Assert.Equal("150.126", usdjpy.Ask);
			// The last two characters form the foot: "150.123" splits into "150.1" and "23", and
			// "38500" gives the head "385".
			Assert.Equal("150.1", usdjpy.BidHead);
			Assert.Equal("23", usdjpy.BidFoot);
			Assert.Equal("26", usdjpy.AskFoot);
			Assert.Equal("385", rates["JP225"].BidHead);
			// An unknown name yields null from the indexer.
			Assert.Null(rates["EURUSD"]);
			// A line without an ask raises FormatException.
			Assert.Throws<FormatException>(() => new RateDataCollection("USDJPY,150.123"));
		}
	}

	public class RssNewsTests
	{
		/// <summary>
		/// {0} takes the item elements for each case.
		/// </summary>
		private const string Feed = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>t</title>{0}</channel></rss>";

		[Fact]
		public void ReadFindsTheLatestItem()
		{
			using (TestHttpServer server = new TestHttpServer())
			{
				server.Set("/news.xml", string.Format(Feed,
					"<item><title>older</title><pubDate>Sun, 13 Dec 2026 09:00:00 +0900</pubDate></item>" +
					"<item><title>newest</title><description>&lt;b&gt;body&lt;/b&gt;</description><pubDate>Sun, 13 Dec 2026 10:30:00 +0900</pubDate></item>" +
					"<item><title>undated</title></item>"));
				RssNews news = new RssNews(server.BaseUrl + "news.xml");
				// Before Read the title is an empty string, not null.
				Assert.Equal("", news.LatestNewsTitle);

				news.Read();
				Assert.Equal(3, news.Items.Count);
				// The latest item is picked by pubDate, not by position: "newest" sits between an
				// older and an undated item.
				Assert.Equal("newest", news.LatestNewsTitle);
				// The XML parser decodes the escaped entities in the description.
				Assert.Equal("<b>body</b>", news.LatestNewsItem.Description);
				// PubDate is converted to local time.
				Assert.Equal(new DateTimeOffset(2026, 12, 13, 10, 30, 0, TimeSpan.FromHours(9)).LocalDateTime, news.LatestNewsItem.PubDate);

				// The served feed is emptied before the copy is made, so the next Read shows
				// whether the copy still fetches from the same URL.
				server.Set("/news.xml", string.Format(Feed, ""));
				// The controller hands the news on by value, as a copy that remoting deserializes.
				BinaryFormatter formatter = new BinaryFormatter();
				using (MemoryStream stream = new MemoryStream())
				{
					formatter.Serialize(stream, news);
					stream.Position = 0;
					news = (RssNews)formatter.Deserialize(stream);
				}
				// The deserialized copy reads the emptied feed, clears the old items and resets
				// both latest values.
				news.Read();
				Assert.Empty(news.Items);
				Assert.Null(news.LatestNewsItem);
				Assert.Equal("", news.LatestNewsTitle);
			}
		}
	}

	public class FxRemoteControllerTests
	{
		[Fact]
		public void ReloadIsThrottledAndOfflineCallsReload()
		{
			FxRemoteController controller = new FxRemoteController();
			int loads = 0;
			controller.LoadInitialConfigEvent += (s, e) => loads++;

			// Offline, the first call raises the event, and a second call straight after raises
			// nothing.
			controller.LoadInitialConfig(false);
			Assert.Equal(1, loads);
			controller.LoadInitialConfig(true);
			Assert.Equal(1, loads);

			FxRemoteController online = new FxRemoteController();
			online.IsOnline = true;
			// This handler shares the counter, so expected counts continue from 1; online, false
			// raises nothing and true reloads.
			online.LoadInitialConfigEvent += (s, e) => loads++;
			online.LoadInitialConfig(false);
			Assert.Equal(1, loads);
			online.LoadInitialConfig(true);
			Assert.Equal(2, loads);
		}

		[Fact]
		public void AlarmRingsOncePerInterval()
		{
			FxRemoteController controller = new FxRemoteController();
			// A false call and a true call each succeed once, then repeats of either are refused.
			Assert.True(controller.CanRingAlarm(false));
			Assert.True(controller.CanRingAlarm(true));
			Assert.False(controller.CanRingAlarm(false));
			Assert.False(controller.CanRingAlarm(true));
		}

		[Fact]
		public void TerminateRaisesItsEventOnce()
		{
			FxRemoteController controller = new FxRemoteController();
			int terminated = 0;
			controller.TerminateEvent += (s, e) => terminated++;
			// A second Terminate raises no further event, and Terminating stays true.
			controller.Terminate();
			controller.Terminate();
			Assert.Equal(1, terminated);
			Assert.True(controller.Terminating);
		}

		[Fact]
		public void AStampAheadOfTheClockCountsAsRollback()
		{
			FxRemoteController controller = new FxRemoteController();
			Assert.False(controller.TimeRollbacked);
			// Reads the private lastHeartBeat field by name, so renaming that field breaks this
			// fact.
			FieldInfo heartBeat = typeof(FxRemoteController).GetField("lastHeartBeat", BindingFlags.Instance | BindingFlags.NonPublic);
			// A stamp three seconds ahead is tolerated, while one a minute ahead counts as
			// rollback.
			heartBeat.SetValue(controller, DateTime.Now.AddSeconds(3));
			Assert.False(controller.TimeRollbacked);
			heartBeat.SetValue(controller, DateTime.Now.AddMinutes(1));
			Assert.True(controller.TimeRollbacked);
		}

		[Fact]
		public void PreferencesAreClonedAndChangesRaiseOneEvent()
		{
			FxRemoteController controller = new FxRemoteController();
			int changed = 0;
			controller.PreferencesChanged += (s, e) => changed++;

			// The getter returns a copy, so editing it leaves the controller's value unchanged.
			Preferences prefs = controller.Preferences;
			prefs.RateItemCount = 2;
			Assert.NotEqual(2, controller.Preferences.RateItemCount);

			// Assigning an equal value a second time raises no event.
			controller.Preferences = prefs;
			controller.Preferences = prefs;
			Assert.Equal(1, changed);
			// The setter also stores a copy, so later edits to prefs do not reach the controller.
			prefs.RateItemCount = 5;
			Assert.Equal(2, controller.Preferences.RateItemCount);
		}
	}
}
