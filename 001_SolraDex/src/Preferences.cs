/*
 * Keeps application settings in an in-memory dictionary that mirrors the values under a per-user
 * registry key built from the assembly's company and product attributes. The first GetValue,
 * SetValue or HasValue call loads that key through Reload, and changes stay in memory until Save
 * writes every entry back. Typed properties wrap GetValue and SetValue, storing booleans as 0 or 1
 * integers and lists as comma-joined strings. The shared Default instance is read-only, while
 * Clone yields a writable copy with its own dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace SolraDex
{
	/// <summary>
	/// Preferences。
	/// </summary>
	[Serializable]
	public sealed class Preferences : ICloneable
	{
		private const string BaseKeyFormat = @"Software\{company}\{product}";
		private static string baseKey = null;
		public static string BaseKey
		{
			get
			{
				// Built once and cached; both assembly attributes must be present, since their
				// Company and Product text fills the placeholders.
				if (baseKey == null)
				{
					Assembly assembly = Assembly.GetExecutingAssembly();
					AssemblyCompanyAttribute aca = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute));
					AssemblyProductAttribute apa = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
					baseKey = BaseKeyFormat.Replace("{company}", aca.Company).Replace("{product}", apa.Product);
				}
				return baseKey;
			}
		}
		private static Preferences defaultInstance = null;
		public static Preferences Default
		{
			get
			{
				if (null == defaultInstance)
				{
					// Created read-only, so calling SetValue or Save on the shared instance throws
					// InvalidOperationException.
					defaultInstance = new Preferences(true);
				}
				return defaultInstance;
			}
		}

		/// <summary>
		/// Stays false until Reload or Save runs; while false, the accessors trigger a Reload
		/// before touching the dictionary.
		/// </summary>
		private bool synced = false;
		private bool isReadonly = false;
		private Dictionary<string, object> hash = new Dictionary<string, object>();

		public Preferences()
		{
		}
		public Preferences(bool isReadonly)
		{
			this.isReadonly = isReadonly;
		}

		public string InitialConfURL
		{
			get { return (string)GetValue("InitialConfURL", "https://www.fxbroker.example/data/fx/config/FXToolbar/FX-toolbar.xml"); }
			set { SetValue("InitialConfURL", value); }
		}

		public bool IsHidden
		{
			// The cast needs an int, which is what the setter stores and what the registry returns
			// for a DWORD value written from an int.
			get { return 0 != (int)GetValue("Hidden", 0); }
			set { SetValue("Hidden", value ? 1 : 0); }
		}

		public bool ShowEconomicCalendar
		{
			get { return 0 != (int)GetValue("ShowEconomicCalendar", 1); }
			set { SetValue("ShowEconomicCalendar", value ? 1 : 0); }
		}

		public bool ShowFxNews
		{
			get { return 0 != (int)GetValue("ShowFxNews", 1); }
			set { SetValue("ShowFxNews", value ? 1 : 0); }
		}

		public bool ShowRateIcon
		{
			get { return 0 != (int)GetValue("ShowRateIcon", 0); }
			set { SetValue("ShowRateIcon", value ? 1 : 0); }
		}

		private static string[] Splitters = new string[] { "," };
		public string[] RateItems
		{
			// StringSplitOptions.None keeps empty entries, so a stored "A,,B" yields three items,
			// the middle one empty.
			get { return ((string)GetValue("RateItems", "USDJPY,EURJPY,JP225,GOLD,AUDJPY,US30")).Split(Splitters, StringSplitOptions.None); }
			set
			{
				if (value == null) { throw new ArgumentNullException(); }
				SetValue("RateItems", String.Join(Splitters[0], value));
			}
		}

		public int RateItemCount
		{
			get { return (int)GetValue("RateItemCount", 4); }
			set { SetValue("RateItemCount", value); }
		}

		public int[] Alarms
		{
			get
			{
				string[] strArray = 
						((string)GetValue("Alarms", "30,5,1")).Split(Splitters, StringSplitOptions.None);
				List<int> alarm = new List<int>();
				int val;
				foreach (string s in strArray)
				{
					// Entries that fail to parse are dropped, so a stored "30,x,1" yields {30, 1}.
					if (Int32.TryParse(s, out val)) { alarm.Add(val); }
				}
				return alarm.ToArray();
			}
			set
			{
				if (value == null) { throw new ArgumentNullException(); }
				List<string> strList = new List<string>(value.Length);
				foreach (int i in value)
				{
					strList.Add(i.ToString());
				}
				SetValue("Alarms", String.Join(Splitters[0], strList.ToArray()));
			}
		}

		public bool AlarmEnabled
		{
			get { return 0 != (int)GetValue("AlarmEnabled", 0); }
			set { SetValue("AlarmEnabled", value ? 1 : 0); }
		}


		public void Reload()
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(BaseKey);
			if (key != null)
			{
				try
				{
					foreach (string name in key.GetValueNames())
					{
						// Registry values overwrite same-named entries; entries absent from the
						// registry stay in the dictionary. A missing key still counts as synced.
						hash[name] = key.GetValue(name);
					}
				}
				finally
				{
					key.Close();
				}
			}
			synced = true;
		}

		public void Save()
		{
			if (isReadonly) { throw new InvalidOperationException("readonly."); }
			// CreateSubKey opens the key, or creates it if it does not exist yet.
			RegistryKey key = Registry.CurrentUser.CreateSubKey(BaseKey);
			if (key != null)
			{
				try
				{
					foreach (KeyValuePair<string, object> pair in hash)
					{
						key.SetValue(pair.Key, pair.Value);
					}
				}
				finally
				{
					key.Close();
				}
			}
			synced = true;
		}

		public static void Remove()
		{
			Registry.CurrentUser.DeleteSubKeyTree(BaseKey);
		}

		public object GetValue(string name, object defaultValue)
		{
			if (!synced) { Reload(); }

			object value;
			if (hash.TryGetValue(name, out value)) { return value; }
			return defaultValue;
		}

		public void SetValue(string name, object value)
		{
			if (isReadonly) { throw new InvalidOperationException("Preferences is readonly."); }
			if (!synced) { Reload(); }
			object oldValue;
			// A new value must keep the type of any existing one; for example, after a Reload
			// "Hidden" holds an int, so setting a bool there throws ArgumentException.
			if (hash.TryGetValue(name, out oldValue) && oldValue.GetType() != value.GetType()) { throw new ArgumentException("Invalid type."); }

			hash[name] = value;
		}

		public bool HasValue(string name)
		{
			if (!synced) { Reload(); }

			return hash.ContainsKey(name);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is Preferences)) { return false; }
			Preferences a = (Preferences)obj;
			// Only the dictionaries are compared; the read-only and synced flags play no part.
			if (this.hash.Count != a.hash.Count) { return false; }
			object x;
			foreach (KeyValuePair<string, object> pair in this.hash)
			{
				if (!a.hash.TryGetValue(pair.Key, out x) || !Object.Equals(pair.Value, x)) { return false; }
			}
			return true;
		}

		public override int GetHashCode()
		{
			int hashCode = 0;
			// Summing value hashes ignores order and keys, so dictionaries that Equals calls equal
			// give the same result.
			foreach (object value in hash.Values) { hashCode += value.GetHashCode(); }
			return hashCode;
		}

		public override string ToString()
		{
			List<string> list = new List<string>();
			foreach (KeyValuePair<string, object> pair in hash)
			{
				list.Add(pair.Key + " = " + pair.Value.ToString());
			}
			return String.Join(", ", list.ToArray());
		}

		public object Clone()
		{
			// MemberwiseClone also copies the synced flag, so a synced source does not reload in
			// the copy.
			Preferences newPref = (Preferences)this.MemberwiseClone();
			newPref.isReadonly = false;
			// The copied dictionary shares its value objects but not its entries, so changes to
			// the clone leave the source unchanged.
			newPref.hash = new Dictionary<string, object>(this.hash);
			return newPref;
		}

		public static bool operator ==(Preferences lhs, Preferences rhs)
		{
			// object.Equals returns true for two nulls and false for one null before calling the
			// Equals override.
			return object.Equals(lhs, rhs);
		}

		public static bool operator !=(Preferences lhs, Preferences rhs)
		{
			return !object.Equals(lhs, rhs);
		}

	}

}
