/*
 * Shows a Windows Forms dialog where the user enters a license key, with a
 * LicenseKeyDialogViewModel built from an ILicenseManager holding the key text and checking it.
 * The constructor fills the localized texts and icons. Typed text goes to the view model and is
 * read back, and the view model's PropertyChanged pushes its own changes into the text box. When
 * the dialog is shown, the description label is filled with the product name and version. Next
 * awaits TryLicenseKey: results 1 and 2 show a warning, and any other result sets DialogResult.OK.
 */
namespace Cysaren.Licensing.UI
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// LicenseKeyDialog class
	/// </summary>
	public class LicenseKeyDialog : Form
	{
		/// <summary>
		/// Only the constructor taking pLicenseManagement assigns this, and every event handler
		/// that uses it reads it from here.
		/// </summary>
		private readonly LicenseKeyDialogViewModel m_ViewModel;
		private Icon m_Icon;
		/// <summary>
		/// When this or m_ProductVersion is null, GetMessage and OnNextClick fall back to the file
		/// version info of the current process's main module.
		/// </summary>
		private string m_ProductName;
		private string m_ProductVersion;

		#region Propierty

		/// <summary>
		/// Gets or sets ProductIcon property
		/// </summary>
		/// <value>ProductIcon</value>
		public Icon ProductIcon
		{
			get { return m_Icon; }
			set { m_Icon = value; }
		}

		/// <summary>
		/// Gets or sets ProductName property
		/// </summary>
		/// <value>ProductName</value>
		public string ProductName
		{
			get { return m_ProductName; }
			set { m_ProductName = value; }
		}

		/// <summary>
		/// Gets or sets ProductVersion property
		/// </summary>
		/// <value>ProductVersion</value>
		public string ProductVersion
		{
			get { return m_ProductVersion; }
			set { m_ProductVersion = value; }
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseKeyDialog"/> class.
		/// </summary>
		public LicenseKeyDialog()
		{
			InitializeComponent();

			// The setup icon is used when this dialog's own assembly is the entry assembly, as
			// when it runs as its own process. Otherwise the product icon is used, both at 16x16.
			Icon = Assembly.GetEntryAssembly() == GetType().Assembly ? new Icon(Resources.Resources.GetSetupIcon(), 16, 16) : new Icon(Resources.Resources.GetProductIcon(), 16, 16);

			Text = LicenseKeyDialogResources.WindowTitle();
			labelHeader.Text = LicenseKeyDialogResources.LicenseKeyLabelText();
			// Font(Font, FontStyle) builds a bold copy of the label's current font.
			labelHeader.Font = new Font(labelHeader.Font, FontStyle.Bold);
			labelSubtitle.Text = LicenseKeyDialogResources.LicenseKeyDescriptionText();

			// ToBitmap creates a separate Bitmap, so the Icon can be disposed once the 48x48 image
			// has been taken from it.
			using (var icon = new Icon(Resources.Resources.GetProductIcon(), 48, 48))
				image.Image = icon.ToBitmap();

			exampleLabel.Text = LicenseKeyDialogResources.LicenseKeyExampleText();
			pasteFromClipboardButton.Text = LicenseKeyDialogResources.CopyButtonText();
			nextButton.Text = LicenseKeyDialogResources.NextButtonText();
			customerAreaButton.Text = LicenseKeyDialogResources.CustomersAreaButtonText();
			cancelButton.Text = LicenseKeyDialogResources.CancelButtonText();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseKeyDialog"/> class.
		/// </summary>
		/// <param name="pLicenseManagement">The license details.</param>
		public LicenseKeyDialog(ILicenseManager pLicenseManagement)
			: this()
		{
			// Subscribing here lets later changes to LicenseKeyTextBox made by the view model,
			// such as a clipboard paste, reach the text box through OnViewModelPropertyChanged.
			m_ViewModel = new LicenseKeyDialogViewModel(pLicenseManagement);
			m_ViewModel.PropertyChanged += OnViewModelPropertyChanged;

			// If this differs from the current text, it raises TextChanged and goes through the
			// view model once more.
			textBox.Text = m_ViewModel.LicenseKeyTextBox;
		}

		/// <summary>
		/// Gets the description message with the product name and version
		/// </summary>
		/// <returns>Message</returns>
		private string GetMessage()
		{
			var mainModule = Process.GetCurrentProcess().MainModule;
			// MainModule can be null. In that case both fallbacks stay null, and string.Format
			// renders null arguments as empty text.
			var fileVersion = mainModule == null ? null : mainModule.FileVersionInfo;

			var culture = System.Globalization.CultureInfo.CurrentCulture;
			var format = LicenseKeyDialogResources.TextboxMessage();

			var productName = this.ProductName;
			if (productName == null && fileVersion != null)
				productName = fileVersion.ProductName;
			
			var productVersion = this.ProductVersion;
			if (productVersion == null && fileVersion != null)
				productVersion = fileVersion.ProductVersion;

			// For example, with a format of "{0} {1}", the name "App" and the version "2.0", the
			// result is "App 2.0".
			var result = string.Format(culture, format, productName, productVersion);

			return result;
		}

		#region Controls Events

		/// <summary>
		/// Handles Click event of the customerAreaButton control
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event data</param>
		private void OnCustomerAreaButtonClick(object sender, EventArgs e)
		{
			BrowserLinks.OpenCustomerArea();
		}

		/// <summary>
		/// Handles Activated event of the dialog
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event data</param>
		private void OnActivated(object sender, EventArgs e)
		{
			var dialog = (LicenseKeyDialog)sender;

			// Passes true on activation, while the paste button passes false. Activation is
			// skipped while the box is empty.
			if (!string.IsNullOrEmpty(dialog.textBox.Text))
				dialog.m_ViewModel.PasteFromClipboard(true);
		}

		/// <summary>
		/// Handles Click event of the nextButton control
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event data</param>
		private async void OnNextClick(object sender, EventArgs e)
		{
			// Results 1 and 2 keep the dialog open behind a warning. Any other value sets
			// DialogResult, which ends a modal ShowDialog with OK.
			switch (await m_ViewModel.TryLicenseKey())
			{
				case 1:
				case 2:
					{
						// Uses the same name and version fallback as GetMessage, written with
						// null-conditional operators.
						var fileVersion = Process.GetCurrentProcess().MainModule?.FileVersionInfo;
						var productName = ProductName ?? fileVersion?.ProductName;
						var productVersion = ProductVersion ?? fileVersion?.ProductVersion;

						MessageBox.Show(String.Format(System.Globalization.CultureInfo.CurrentCulture, LicenseKeyDialogResources.InvalidKeyMessage(), productName, productVersion), LicenseKeyDialogResources.InvalidKeyTitle(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					break;
				default:
					{
						DialogResult = DialogResult.OK;
					}
					break;
			}
		}

		/// <summary>
		/// Handles Click event of the pasteFromClipboardButton control
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event data</param>
		private void OnPasteFromClipboardButtonClick(object sender, EventArgs e)
		{
			m_ViewModel.PasteFromClipboard(false);
		}

		/// <summary>
		/// Handles Shown event of the dialog
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event data</param>
		private void OnDialogShown(object sender, EventArgs e)
		{
			// This runs on Shown rather than in the constructor, so ProductName and ProductVersion
			// set by the caller after construction are picked up.
			descriptionLabel.Text = GetMessage();
			textBox.Focus();
		}

		/// <summary>
		/// Handles TextChanged event of the textBox control
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event data</param>
		private void OnTextBoxTextChanged(object sender, EventArgs e)
		{
			// The view model may change the text it stores. Writing it back raises TextChanged
			// again only when the value differs, which ends the round trip. Setting Text resets
			// the caret, so it is moved back to the end for continued typing.
			m_ViewModel.LicenseKeyTextBox = textBox.Text;

			textBox.Text = m_ViewModel.LicenseKeyTextBox;
			textBox.Focus();
			textBox.SelectionStart = textBox.Text.Length;
		}

		/// <summary>
		/// Handles PropertyChanged event of the viewModel control
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="e">Event data</param>
		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var viewModel = (LicenseKeyDialogViewModel)sender;

			// Only the LicenseKeyTextBox property is mirrored, and other property names are
			// ignored.
			if (Equals(e.PropertyName, "LicenseKeyTextBox"))
				textBox.Text = viewModel.LicenseKeyTextBox;
		}

		#endregion

		#region Designer

		private IContainer components = null;
		private Panel headerPanel;
		private Label labelHeader;
		private Label labelSubtitle;
		private Panel panelStepContainer;
		private Label descriptionLabel;
		private Button customerAreaButton;
		private Label exampleLabel;
		private TextBox textBox;
		private Button pasteFromClipboardButton;
		private Button cancelButton;
		private Button nextButton;
		private Label footerBorderLabel;
		private Label headerBorderLabel;
		private TableLayoutPanel tableLayoutPanel;
		private Panel contentPanel;
		private Panel footerPanel;
		private Label image;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The container is disposed only on explicit disposal. InitializeComponent never
			// assigns it, so here it stays null.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out the controls of the dialog.
		/// </summary>
		private void InitializeComponent()
		{
			this.headerPanel = new Panel();
			this.image = new Label();
			this.labelHeader = new Label();
			this.panelStepContainer = new Panel();
			this.labelSubtitle = new Label();
			this.descriptionLabel = new Label();
			this.customerAreaButton = new Button();
			this.exampleLabel = new Label();
			this.textBox = new TextBox();
			this.pasteFromClipboardButton = new Button();
			this.cancelButton = new Button();
			this.nextButton = new Button();
			this.footerBorderLabel = new Label();
			this.headerBorderLabel = new Label();
			this.tableLayoutPanel = new TableLayoutPanel();
			this.contentPanel = new Panel();
			this.footerPanel = new Panel();
			this.headerPanel.SuspendLayout();
			this.tableLayoutPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.footerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// headerPanel
			// 
			this.headerPanel.BackColor = SystemColors.Window;
			this.headerPanel.Controls.Add(this.image);
			this.headerPanel.Controls.Add(this.labelHeader);
			this.headerPanel.Controls.Add(this.panelStepContainer);
			this.headerPanel.Controls.Add(this.labelSubtitle);
			this.headerPanel.Dock = DockStyle.Fill;
			this.headerPanel.Location = new Point(0, 0);
			this.headerPanel.Margin = new Padding(0);
			this.headerPanel.Name = "headerPanel";
			this.headerPanel.Size = new Size(497, 58);
			this.headerPanel.TabIndex = 6;
			// 
			// image
			// 
			this.image.Location = new Point(443, 5);
			this.image.Name = "image";
			this.image.Size = new Size(48, 48);
			this.image.TabIndex = 8;
			// 
			// labelHeader
			// 
			this.labelHeader.AutoSize = true;
			this.labelHeader.BackColor = Color.Transparent;
			this.labelHeader.ImeMode = ImeMode.NoControl;
			this.labelHeader.Location = new Point(21, 10);
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new Size(50, 13);
			this.labelHeader.TabIndex = 1;
			this.labelHeader.Text = "{Header}";
			// 
			// panelStepContainer
			// 
			this.panelStepContainer.Anchor = AnchorStyles.None;
			this.panelStepContainer.BackgroundImageLayout = ImageLayout.None;
			this.panelStepContainer.BorderStyle = BorderStyle.Fixed3D;
			this.panelStepContainer.CausesValidation = false;
			this.panelStepContainer.Location = new Point(8, 105);
			this.panelStepContainer.Name = "panelStepContainer";
			this.panelStepContainer.Size = new Size(478, 194);
			this.panelStepContainer.TabIndex = 7;
			// 
			// labelSubtitle
			// 
			this.labelSubtitle.AutoSize = true;
			this.labelSubtitle.BackColor = Color.Transparent;
			this.labelSubtitle.ImeMode = ImeMode.NoControl;
			this.labelSubtitle.Location = new Point(40, 26);
			this.labelSubtitle.Margin = new Padding(0);
			this.labelSubtitle.MaximumSize = new Size(350, 0);
			this.labelSubtitle.Name = "labelSubtitle";
			this.labelSubtitle.Size = new Size(50, 13);
			this.labelSubtitle.TabIndex = 2;
			this.labelSubtitle.Text = "{Subtitle}";
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.AutoSize = true;
			this.descriptionLabel.Location = new Point(0, 0);
			this.descriptionLabel.Margin = new Padding(0);
			this.descriptionLabel.MaximumSize = new Size(417, 0);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new Size(68, 13);
			this.descriptionLabel.TabIndex = 12;
			this.descriptionLabel.Text = "{Description}";
			// 
			// customerAreaButton
			// 
			this.customerAreaButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.customerAreaButton.Location = new Point(252, 55);
			this.customerAreaButton.Name = "customerAreaButton";
			this.customerAreaButton.Size = new Size(165, 23);
			this.customerAreaButton.TabIndex = 13;
			this.customerAreaButton.Text = "{Customer Area}";
			this.customerAreaButton.UseVisualStyleBackColor = true;
			this.customerAreaButton.Click += new EventHandler(this.OnCustomerAreaButtonClick);
			// 
			// exampleLabel
			// 
			this.exampleLabel.AutoSize = true;
			this.exampleLabel.Location = new Point(0, 115);
			this.exampleLabel.Margin = new Padding(0);
			this.exampleLabel.Name = "exampleLabel";
			this.exampleLabel.Size = new Size(50, 13);
			this.exampleLabel.TabIndex = 14;
			this.exampleLabel.Text = "{Sample}";
			// 
			// textBox
			// 
			this.textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBox.CharacterCasing = CharacterCasing.Upper;
			this.textBox.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.textBox.Location = new Point(0, 155);
			this.textBox.MaxLength = 80;
			this.textBox.Name = "textBox";
			this.textBox.Size = new Size(417, 21);
			this.textBox.TabIndex = 15;
			this.textBox.TextChanged += new EventHandler(this.OnTextBoxTextChanged);
			// 
			// pasteFromClipboardButton
			// 
			this.pasteFromClipboardButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.pasteFromClipboardButton.Location = new Point(252, 190);
			this.pasteFromClipboardButton.Name = "pasteFromClipboardButton";
			this.pasteFromClipboardButton.Size = new Size(165, 23);
			this.pasteFromClipboardButton.TabIndex = 16;
			this.pasteFromClipboardButton.Text = "{Clipboard}";
			this.pasteFromClipboardButton.UseVisualStyleBackColor = true;
			this.pasteFromClipboardButton.Click += new EventHandler(this.OnPasteFromClipboardButtonClick);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = AnchorStyles.None;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.ImeMode = ImeMode.NoControl;
			this.cancelButton.Location = new Point(408, 13);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(79, 23);
			this.cancelButton.TabIndex = 13;
			this.cancelButton.Text = "{Cancel}";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// nextButton
			// 
			this.nextButton.Anchor = AnchorStyles.None;
			this.nextButton.ImeMode = ImeMode.NoControl;
			this.nextButton.Location = new Point(319, 13);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new Size(79, 23);
			this.nextButton.TabIndex = 12;
			this.nextButton.Text = "{Next}";
			this.nextButton.UseVisualStyleBackColor = true;
			this.nextButton.Click += new EventHandler(this.OnNextClick);
			// 
			// footerBorderLabel
			// 
			this.footerBorderLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.footerBorderLabel.BorderStyle = BorderStyle.Fixed3D;
			this.footerBorderLabel.Location = new Point(0, 313);
			this.footerBorderLabel.Margin = new Padding(0);
			this.footerBorderLabel.Name = "footerBorderLabel";
			this.footerBorderLabel.Size = new Size(497, 1);
			this.footerBorderLabel.TabIndex = 17;
			// 
			// headerBorderLabel
			// 
			this.headerBorderLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.headerBorderLabel.BorderStyle = BorderStyle.Fixed3D;
			this.headerBorderLabel.Location = new Point(0, 58);
			this.headerBorderLabel.Margin = new Padding(0);
			this.headerBorderLabel.Name = "headerBorderLabel";
			this.headerBorderLabel.Size = new Size(497, 1);
			this.headerBorderLabel.TabIndex = 20;
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.contentPanel, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.headerPanel, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.footerBorderLabel, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.headerBorderLabel, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.footerPanel, 0, 4);
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Location = new Point(0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 5;
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.Size = new Size(497, 360);
			this.tableLayoutPanel.TabIndex = 21;
			// 
			// contentPanel
			// 
			this.contentPanel.Controls.Add(this.descriptionLabel);
			this.contentPanel.Controls.Add(this.customerAreaButton);
			this.contentPanel.Controls.Add(this.exampleLabel);
			this.contentPanel.Controls.Add(this.pasteFromClipboardButton);
			this.contentPanel.Controls.Add(this.textBox);
			this.contentPanel.Dock = DockStyle.Fill;
			this.contentPanel.Location = new Point(40, 72);
			this.contentPanel.Margin = new Padding(40, 13, 40, 4);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new Size(417, 237);
			this.contentPanel.TabIndex = 22;
			// 
			// footerPanel
			// 
			this.footerPanel.Controls.Add(this.nextButton);
			this.footerPanel.Controls.Add(this.cancelButton);
			this.footerPanel.Dock = DockStyle.Fill;
			this.footerPanel.Location = new Point(0, 314);
			this.footerPanel.Margin = new Padding(0);
			this.footerPanel.Name = "footerPanel";
			this.footerPanel.Size = new Size(497, 46);
			this.footerPanel.TabIndex = 23;
			// 
			// LicenseKeyDialog
			// 
			this.AcceptButton = this.nextButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(497, 360);
			this.Controls.Add(this.tableLayoutPanel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "LicenseKeyDialog";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "LicenseKeyDialog";
			this.Activated += new EventHandler(this.OnActivated);
			this.Shown += new EventHandler(this.OnDialogShown);
			this.headerPanel.ResumeLayout(false);
			this.headerPanel.PerformLayout();
			this.tableLayoutPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.footerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
