/*
 * Covers the DaldeVia UI pieces: rate item parsing and labels, country lookup in calendar text,
 * how the preference dialog maps values to its combo boxes, and how toolbar rate slots follow
 * preferences. Two facts read private fields by reflection. The connected fact shows live rate
 * text after its collection fixture's Connect runs.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DaldeVia;
using DaldeVia.dialog;
using SolraDex;
using Xunit;
using RateItem = DaldeVia.ToolStripRateItem.RateItem;

namespace FxToolbar.Tests
{
	public class RateItemTests
	{
		[Fact]
		public void NamesParseToFxOrCfdWithTheirLabels()
		{
			// A known FX name parses as valid FX, and its label inserts a slash.
			RateItem usdjpy = RateItem.Parse("USDJPY");
			Assert.True(usdjpy.IsFx && usdjpy.IsValid);
			Assert.Equal("USDJPY", usdjpy.ToString());
			Assert.Equal("USD/JPY", usdjpy.ToLabelString());

			RateItem jp225 = RateItem.Parse("JP225");
			Assert.True(jp225.IsCfd);
			Assert.Equal("日本225種株価指数(日経225)", jp225.ToLabelString());

			// An unknown name is invalid with empty text, and a null name labels as "---/---".
			RateItem unknown = RateItem.Parse("XXXYYY");
			Assert.False(unknown.IsValid);
			Assert.Equal("", unknown.ToString());
			Assert.Equal("---/---", RateItem.Parse(null).ToLabelString());
		}

		[Fact]
		public void EqualityComparesTheValueAcrossBothEnums()
		{
			// A parsed RateItem equals the matching value of either FxRateItem or CfdRateItem.
			Assert.True(RateItem.Parse("USDJPY") == FxRateItem.USDJPY);
			Assert.True(RateItem.Parse("USDJPY").Equals(FxRateItem.USDJPY));
			Assert.True(RateItem.Parse("GOLD").Equals(CfdRateItem.GOLD));
		}
	}

	public class CountryDataTests
	{
		[Fact]
		public void CalendarTextFindsItsCountry()
		{
			EconomicData data = new EconomicData(DateTime.Today, "（豪）雇用統計", 0, false);
			// Lookup works on the short form with its time prefix and returns the same instance as
			// a bare "(豪)".
			Assert.NotNull(CountryData.FindLabel(data.ToShortString()).Icon);
			Assert.Same(CountryData.FindLabel("(豪)"), CountryData.FindLabel(data.Message));
			Assert.Equal("雇用統計", CountryData.RemoveLabel(data.Message));
			Assert.NotNull(CountryData.FindLabel("0:00(スイス)中銀総裁講演"));
			// Text without a parenthesised country gives null, and RemoveLabel returns it
			// unchanged.
			Assert.Null(CountryData.FindLabel("0:00 要人発言"));
			Assert.Equal("0:00 要人発言", CountryData.RemoveLabel("0:00 要人発言"));
		}
	}

	public class PreferenceDlgTests
	{
		[Fact]
		public void AlarmsAndRateCountMapToTheBoxes()
		{
			using (PreferenceDlg dlg = new PreferenceDlg())
			{
				dlg.Alarms = new[] { 15, 7 };
				// The unmatched 7 and the missing third entry both come back as 30.
				Assert.Equal(new[] { 15, 30, 30 }, dlg.Alarms);
				dlg.Alarms = new[] { 1, 0, 10 };
				// Zero is kept as given.
				Assert.Equal(new[] { 1, 0, 10 }, dlg.Alarms);
				Assert.Equal("5分前", ((ComboBox)dlg.Controls.Find("alarmComboBox1", true)[0]).Items[3]);

				dlg.FxRateVisibleCount = 6;
				Assert.Equal(6, dlg.FxRateVisibleCount);
				Assert.Equal("6個", ((ComboBox)dlg.Controls.Find("rateCountComboBox", true)[0]).Text);
			}
		}
	}

	public class FxToolbarTests
	{
		internal static ToolStripRateItem[] RateItems(DaldeVia.FxToolbar toolbar)
		{
			// Reads the private rateItems field by name.
			return (ToolStripRateItem[])typeof(DaldeVia.FxToolbar).GetField("rateItems", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(toolbar);
		}

		[Fact]
		public void PreferencesChooseTheRateSlots()
		{
			using (DaldeVia.FxToolbar toolbar = new DaldeVia.FxToolbar())
			{
				// Default rejects changes, so a clone is edited instead.
				Preferences prefs = (Preferences)Preferences.Default.Clone();
				prefs.RateItemCount = 2;
				prefs.RateItems = new[] { "GBPJPY", "US30", "EURUSD" };
				toolbar.Preferences = prefs;

				ToolStripRateItem[] items = RateItems(toolbar);
				Assert.Equal(6, items.Length);
				// Six slots always exist, but only the first RateItemCount are Available; the
				// third is still labelled EUR/USD, and the fourth has no name and stays invalid.
				Assert.Equal(new[] { true, true, false, false, false, false }, items.Select(i => i.Available));
				Assert.Equal(FxRateItem.GBPJPY, items[0].SelectedRate.ToFxRateItem());
				Assert.Equal(CfdRateItem.US30, items[1].SelectedRate.ToCfdRateItem());
				Assert.Equal("EUR/USD", items[2].Control.Items["selectButton"].Text);
				Assert.False(items[3].SelectedRate.IsValid);
				// The image list is keyed by the rate name.
				Assert.NotNull(items[0].ImageList.Images["GBPJPY"]);
				Assert.Equal(2, toolbar.Preferences.RateItemCount);
			}
		}
	}

	/// <summary>
	/// Facts in the "connected" collection share one fixture, and each new instance calls its
	/// Connect.
	/// </summary>
	[Collection("connected")]
	public class ConnectedToolbarTests
	{
		public ConnectedToolbarTests(ConnectedServer server)
		{
			server.Connect();
		}

		[Fact]
		public void ARateItemShowsHeadAndFootsOfItsRate()
		{
			using (ToolStripRateItem item = new ToolStripRateItem())
			{
				item.SelectedRate = FxRateItem.EURJPY;
				ToolStripMultiFontLabel label = (ToolStripMultiFontLabel)item.Control.Items["rateLabel"];
				Assert.Equal("162.4", label.PreText);
				// The head sits in PreText, and Text shows the bid foot and ask foot joined by a
				// slash.
				Assert.Equal("58/64", label.Text);

				// A default RateItem shows dashes in place of every part.
				item.SelectedRate = new RateItem();
				Assert.Equal("---", label.PreText);
				Assert.Equal("---/---", label.Text);
			}
		}
	}
}
