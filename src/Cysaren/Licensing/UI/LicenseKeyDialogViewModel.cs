namespace Cysaren.Licensing.UI
{
	using System.ComponentModel;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	using System.Windows.Forms;

	/// <summary>
	/// Holds the key of the LicenseKeyDialog's text box and installs it.
	/// </summary>
	internal sealed class LicenseKeyDialogViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// The form of key that "/register" accepts.
		/// </summary>
		private static readonly Regex s_LicenseKeyPattern = new Regex("^[0-9A-Z\\-]+$");

		private readonly ILicenseManager m_LicenseManager;
		private string m_LicenseKeyTextBox = string.Empty;

		public event PropertyChangedEventHandler PropertyChanged;

		public LicenseKeyDialogViewModel(ILicenseManager pLicenseManager)
		{
			m_LicenseManager = pLicenseManager;
		}

		/// <summary>
		/// Raises PropertyChanged only when the text changes, so the text box's round trip settles.
		/// </summary>
		public string LicenseKeyTextBox
		{
			get { return m_LicenseKeyTextBox; }
			set
			{
				if (value == m_LicenseKeyTextBox)
					return;

				m_LicenseKeyTextBox = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LicenseKeyTextBox)));
			}
		}

		/// <summary>
		/// Takes the clipboard's text into the text box; with pOnlyLicenseKeys only text of the form
		/// of a key. Returns whether the box changed.
		/// </summary>
		public bool PasteFromClipboard(bool pOnlyLicenseKeys)
		{
			if (!Clipboard.ContainsText())
				return false;

			var text = Clipboard.GetText().Trim();
			if (pOnlyLicenseKeys && !s_LicenseKeyPattern.IsMatch(text))
				return false;

			var previous = LicenseKeyTextBox;
			LicenseKeyTextBox = text;
			return previous != text;
		}

		/// <summary>
		/// Installs the text box's key off the UI thread and returns the install code.
		/// </summary>
		public Task<int> TryLicenseKey()
		{
			var licenseKey = LicenseKeyTextBox;
			return Task.Run(() => m_LicenseManager.InstallLicenseKey(licenseKey));
		}
	}
}
