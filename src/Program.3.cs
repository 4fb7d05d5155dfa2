using Cysaren.Licensing;
using System;

internal static class Program
{
	/// <summary>
	///   The main entry point for the application.
	/// </summary>
	[STAThread]
	internal static void Main( string[] pArgs )
	{
		// Firewall setup runs first, before any command is processed, so it happens on every start
		// of the tool.
		var firewallSetup = new FirewallRuleSetup();
		firewallSetup.ApplyFirewallCommand();

		// Run the program.
		var program = new CysarenLicenseCli( Cysaren.Licensing.Resources.Resources.GetLicense() , Cysaren.Licensing.Resources.Resources.GetProductIcon() );
		// RunCommand picks the action from the command-line arguments.
		program.RunCommand();
	}
}
