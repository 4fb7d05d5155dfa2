namespace Cysaren.Licensing.UI
{
	/// <summary>
	/// Gets resources from LicenseKeyDialogResources file
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	internal sealed class LicenseKeyDialogResources
	{
		private static global::System.Resources.ResourceManager resourceMan;
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal LicenseKeyDialogResources()
		{
		}
		
		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		internal static global::System.Resources.ResourceManager GetResourceManager()
		{
			if ((resourceMan == null))
			{
				global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Cysaren.Licensing.UI.LicenseKeyDialogResources", typeof(LicenseKeyDialogResources).Assembly);
				resourceMan = temp;
			}
			return resourceMan;
		}

		/// <summary>
		///   Gets Cancel resources
		/// </summary>
		internal static string CancelButtonText()
		{
			return GetResourceManager().GetString("Button_Cancel", resourceCulture);
		}

		/// <summary>
		///   Gets Copy resources
		/// </summary>
		internal static string CopyButtonText()
		{
			return GetResourceManager().GetString("Button_Copy", resourceCulture);
		}

		/// <summary>
		///   Gets CustomerArea resources
		/// </summary>
		internal static string CustomersAreaButtonText()
		{
			return GetResourceManager().GetString("Button_CustomersArea", resourceCulture);
		}

		/// <summary>
		///   Gets Next resources
		/// </summary>
		internal static string NextButtonText()
		{
			return GetResourceManager().GetString("Button_Next", resourceCulture);
		}

		/// <summary>
		///   Gets LicenseKey resources
		/// </summary>
		internal static string LicenseKeyLabelText()
		{
			return GetResourceManager().GetString("Label_LicenseKey", resourceCulture);
		}

		/// <summary>
		///   Gets LicenseKeyDescription resources
		/// </summary>
		internal static string LicenseKeyDescriptionText()
		{
			return GetResourceManager().GetString("Label_LicenseKeyDescription", resourceCulture);
		}

		/// <summary>
		///   Gets Content resources
		/// </summary>
		internal static string InvalidKeyMessage()
		{
			return GetResourceManager().GetString("MessageBox_InvalidKey_Content", resourceCulture);
		}

		/// <summary>
		///   Gets Title resources
		/// </summary>
		internal static string InvalidKeyTitle()
		{
			return GetResourceManager().GetString("MessageBox_InvalidKey_Title", resourceCulture);
		}

		/// <summary>
		///   Gets LicenseKeyDialog_Example resources
		/// </summary>
		internal static string LicenseKeyExampleText()
		{
			return GetResourceManager().GetString("Textbox_LicenseKey_Example", resourceCulture);
		}

		/// <summary>
		///   Gets Message resources
		/// </summary>
		internal static string TextboxMessage()
		{
			return GetResourceManager().GetString("Textbox_Message", resourceCulture);
		}

		/// <summary>
		///   Gets Title resources
		/// </summary>
		internal static string WindowTitle()
		{
			return GetResourceManager().GetString("Window_Title", resourceCulture);
		}
	}
}
