using System;
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using DaldeVia;
using Microsoft.Win32;
using SolraDex;
using Xunit;

namespace FxToolbar.Tests
{
	/// <summary>
	/// The installer's steps that run on Mono's registry. Mono's Installer.Commit and Uninstall
	/// don't call the installer's handlers, and COM registration and RegistryEx's advapi32 calls
	/// don't run here: the steps after commit are run by themselves, and the uninstall handler
	/// runs past the steps that fail.
	/// </summary>
	public class InstallerTests : IDisposable
	{
		private const string Config = @"SOFTWARE\ZENMELIO\DaldeVia";
		private const string UserSid = "S-1-5-21-1000";

		public InstallerTests()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ZENMELIO", false);
			Registry.Users.DeleteSubKeyTree(UserSid, false);
		}

		private static FxToolbarInstaller Installer(string productCode)
		{
			FxToolbarInstaller installer = new FxToolbarInstaller();
			// As the setup passes /productcode=[ProductCode]; Mono's InstallContext keeps the slash in
			// the name it parses, so the parameter is set as .NET would parse it.
			installer.Context = new InstallContext();
			installer.Context.Parameters["productcode"] = productCode;
			return installer;
		}

		private static void Step(FxToolbarInstaller installer, string name, params object[] arguments)
		{
			typeof(FxToolbarInstaller).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, arguments);
		}

		private static Exception AfterUninstall(string productCode)
		{
			return Assert.Throws<TargetInvocationException>(() => Step(Installer(productCode), "OnAfterUninstall", new Hashtable())).InnerException;
		}

		[Fact]
		public void TheProductCodeIsRecordedAndRemovedWithItsEmptiedKeys()
		{
			Step(Installer("{AAAA-1}"), "RegisterConfig");
			Assert.Equal("{AAAA-1}", Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Config, "Installed", null));

			// Another product's uninstall leaves the code; the failing COM steps are reported.
			Assert.IsType<InstallException>(AfterUninstall("{BBBB-2}"));
			Assert.Equal("{AAAA-1}", Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Config, "Installed", null));

			Assert.IsType<InstallException>(AfterUninstall("{aaaa-1}"));
			Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZENMELIO"));
			Assert.NotNull(Registry.LocalMachine.OpenSubKey("SOFTWARE"));
		}

		[Fact]
		public void PruningStopsAtAKeyThatStillHoldsSomething()
		{
			Step(Installer("{AAAA-1}"), "RegisterConfig");
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZENMELIO\Other").Close();
			Step(Installer("{AAAA-1}"), "UnregisterConfig");
			Assert.Null(Registry.LocalMachine.OpenSubKey(Config));
			Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZENMELIO\Other"));

			Assert.Throws<TargetInvocationException>(() => Step(Installer(""), "UnregisterConfig"));
		}

		[Fact]
		public void UsersWithTheKeysGetTheToolbarShownAndEnabled()
		{
			string settings = @"Software\Microsoft\Windows\CurrentVersion\Ext\Settings\" + typeof(DaldeVia.FxToolbar).GUID.ToString("B");
			using (RegistryKey user = Registry.Users.CreateSubKey(UserSid))
			{
				using (RegistryKey prefs = user.CreateSubKey(Preferences.BaseKey))
				{
					prefs.SetValue("Hidden", 1);
					prefs.SetValue("RateItemCount", 3);
				}
				using (RegistryKey flags = user.CreateSubKey(settings))
				{
					flags.SetValue("Flags", 1);
				}
			}
			Registry.Users.CreateSubKey(UserSid + "_Classes").Close();

			Step(Installer("{AAAA-1}"), "InitializeRegistry");

			using (RegistryKey user = Registry.Users.OpenSubKey(UserSid))
			{
				Assert.Null(user.OpenSubKey(Preferences.BaseKey).GetValue("Hidden"));
				Assert.Equal(3, user.OpenSubKey(Preferences.BaseKey).GetValue("RateItemCount"));
				Assert.Equal(0, user.OpenSubKey(settings).GetValue("Flags"));
			}
			using (RegistryKey other = Registry.Users.OpenSubKey(UserSid + "_Classes"))
			{
				Assert.Empty(other.GetSubKeyNames());
			}
			Registry.Users.DeleteSubKeyTree(UserSid + "_Classes", false);
		}
	}
}
