/*
 * Handles license commands driven by switches read from the full process command line rather than
 * from constructor arguments. Register installs the key given after /register, and RegisterOrQuery
 * installs its own key or accepts an already valid license, falling back to the interactive Query
 * dialog otherwise. Query styles the dialog from /product, /version and /title and parents it to a
 * window named by /parentHandle, either a numeric handle or "ByTitle", which looks up a process
 * window matching the /title text. The borrowed owner handle is released once the dialog closes.
 * ShowRunningInstances reports which other hosts use the key.
 */
using System;
using Cysaren.Licensing.Resources;
using Cysaren.Licensing.UI;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
// ReSharper disable PossibleNullReferenceException

namespace Cysaren.Licensing
{
	public class CysarenLicenseCli : ServerRegistrationBase
	{
		private readonly ILicense mLicense;
		private readonly Icon mProductIcon;

		public CysarenLicenseCli(string pLicense, Icon pProductIcon = null)
		{
			mLicense = CysarenLicense.Create(pLicense);
			mProductIcon = pProductIcon;
		}

		private static NativeWindow FindParentWindowByTitle()
		{
			var args = Environment.CommandLine;
			// The lazy capture ends at the first quote followed by whitespace or end of line, so
			// "/title 'My App' /x" yields "My App".
			Match match = Regex.Match( args, "/title '(?<title>.+?)'(\\s|$)" );
			if ( !match.Success )
			{
				return null;
			}

			var strTitle = match.Groups[ "title" ].Value;
			Process[] processes = Process.GetProcesses();

			for ( var i = 0 ; i < processes.Length ; i++ )
			{
				Process p = processes[ i ];
				// Takes the first process whose main window title begins with the requested text;
				// because the capture holds at least one character, processes with an empty title
				// never match.
				if ( !p.MainWindowTitle.StartsWith( strTitle ) )
				{
					continue;
				}

				// Wraps the foreign window without owning it; Query releases the handle in its
				// finally block.
				var window = new NativeWindow();
				window.AssignHandle( p.MainWindowHandle );
				return window;
			}

			return null;
		}

		private static NativeWindow FindParentWindow()
		{
			string args = Environment.CommandLine;
			Match match = Regex.Match( args, @"/parentHandle (?<parentHandle>.+?)(\s|$)" );
			if ( !match.Success )
			{
				return null;
			}

			string strParentHandle = match.Groups[ "parentHandle" ].Value;
			if ( strParentHandle.Equals( "ByTitle", StringComparison.Ordinal ) )
			{
				return FindParentWindowByTitle();
			}

			// The handle must be a decimal 32-bit integer, e.g. "/parentHandle 1234" gives IntPtr
			// 1234; anything else yields no owner and a screen-centred dialog.
			if ( !int.TryParse( strParentHandle, out int iParentHandle ) )
			{
				return null;
			}

			IntPtr parentHandle = new IntPtr( iParentHandle );
			var window = new NativeWindow();
			window.AssignHandle( parentHandle );
			return window;
		}

		public override void Deregister()
		{
			mLicense.UninstallLicenseKey();
		}

		public override bool Query()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault( false );

			using ( var dialog = new LicenseKeyDialog( mLicense ) )
			{
				dialog.ProductIcon = new Icon( mProductIcon , 48 , 48 );

				NativeWindow owner = null;
				dialog.ShowInTaskbar = false;
				// Only word characters are captured, so "/product Foo Bar" sets the name to "Foo".
				Match match = Regex.Match( Environment.CommandLine , "/product (?<product>\\w+?)(\\s|$)" );
				if ( match.Success )
				{
					dialog.ProductName = match.Groups[ "product" ].Value;
				}

				match = Regex.Match( Environment.CommandLine , "/version (?<version>[0-9\\.]+?)(\\s|$)" );
				if ( match.Success )
				{
					dialog.ProductVersion = match.Groups[ "version" ].Value;
				}

				match = Regex.Match( Environment.CommandLine , "/title '(?<title>.+?)'(\\s|$)" );
				if ( match.Success )
				{
					dialog.Text = match.Groups[ "title" ].Value;
				}

				dialog.Font = new Font( "Tahoma", 8.25f );
				dialog.MinimizeBox = false;
				try
				{
					owner = FindParentWindow();
					dialog.StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
					// Only an OK result counts as success; cancelling or closing returns false.
					return dialog.ShowDialog( owner ) == DialogResult.OK;
				}
				finally
				{
					// Detaches the wrapper so the other process's window is left untouched.
					if ( owner != null )
					{
						owner.ReleaseHandle();
					}
				}
			}
		}

		public override bool Register()
		{
			// The key may contain only digits, uppercase letters and hyphens; matching is limited
			// to one second, and an InstallLicenseKey return of 0 is treated as success.
			Match match = Regex.Match( Environment.CommandLine , "/register (?<key>[0-9A-Z\\-]+?)(\\s|$)" , RegexOptions.None , TimeSpan.FromSeconds( 1 ) );
			return match.Success && mLicense.InstallLicenseKey( match.Groups[ "key" ].Value ) == 0;
		}

		public override bool RegisterOrQuery()
		{
			Match match = Regex.Match( Environment.CommandLine , "/registerOrQuery (?<key>[0-9A-Z\\-]+?)(\\s|$)" );
			int result;
			if ( match.Success )
			{
				result = mLicense.InstallLicenseKey( match.Groups[ "key" ].Value );
			}
			else if ( mLicense.Validate() == 0 )
			{
				return true;
			}
			else
			{
				// A nonzero placeholder so that, with no key switch and a failing validation,
				// control falls through to the dialog.
				result = 1;
			}

			if ( result == 0 )
			{
				return true;
			}

			return Query();
		}

		protected override void ShowRunningInstances()
		{
			// Create the network check.
			ILicenseInfoProvider networkClient = NetworkCheckFactory.CreateClient();
			// Blocks on the asynchronous lookup until the host information arrives.
			FilterSettings result = networkClient.GetLicenseInfoAsync().Result;

			// Get the message string.
			string message;
			System.Collections.Generic.List<string> hosts = result.GetNames().ToList();
			if ( hosts.Any() )
			{
				var builder = new StringBuilder();
				builder.AppendLine( string.Format( "The current license key which allows {0} parallel running instance(s) is currently used on the following other hosts:" , mLicense.InstanceCount ) );

				for ( var i = 0 ; i < hosts.Count ; i++ )
				{
					// Right-aligns the one-based index in four columns, e.g. "   1: hostA".
					builder.AppendLine( string.Format( "{0,4}: {1}" , i + 1 , hosts[ i ] ) );
				}

				builder.AppendLine().AppendLine( "The list is not guaranteed to be complete." );
				message = builder.ToString();
			}
			else
			{
				// The message box that follows shows an error icon when the result reports
				// exclusion, otherwise an information icon.
				message = string.Format( "The current license key which allows {0} parallel running instance(s) is currently not used on any other hosts." , mLicense.InstanceCount );
			}

			// Show the message.
			MessageBox.Show( message , @"License Manager" , MessageBoxButtons.OK , result.IsExclude() ? MessageBoxIcon.Error : MessageBoxIcon.Information );
		}
	}
}
