/*
 * Shows a fixed-size license dialog when a network license check comes back excluded, and lets the
 * user retry, change the key, open the customer area or buy licenses. The constructor stores the
 * license, the first check result and the article number, then builds the controls. All texts are
 * filled by SetLabels once the form is shown. Retry, or a confirmed key change, runs a new check
 * that replaces the stored result: if it is still excluded the texts are refreshed, otherwise
 * DialogResult becomes OK and the dialog closes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Diagnostics;
using Cysaren.Licensing.Resources;
using System.Reflection;
using System.Globalization;
using System.Drawing;

namespace Cysaren.Licensing.UI
{
    public class NetworkCheckDialog : Form
    {
        // Private members -------------------------------------------------------------------------
        private readonly int articleNumber;
        /// <summary>
        /// Used for the key dialog and for the instance count and short key shown in the texts.
        /// </summary>
        private readonly ILicense license;
        /// <summary>
        /// Replaced by every check; SetLabels reads the count of its GetNames entries.
        /// </summary>
        private FilterSettings networkCheckResult;
		
		/// <summary>
		/// When left null, SetLabels falls back to the product name of the process main module.
		/// </summary>
		private string productName;

        private System.ComponentModel.IContainer components = null;
        private Panel headerPanel;
        private Label labelHeader;
        private Label labelSubtitle;
        private Panel panelStepContainer;
        private Label descriptionLabel;
        private Button customerAreaButton;
        private Label customerAreaLabel;
        private Button changeKeyButton;
        private Button closeButton;
        private Button retryButton;
        private Label footerBorderLabel;
        private Label headerBorderLabel;
        private TableLayoutPanel tableLayoutPanel;
        private Panel contentPanel;
        private Panel footerPanel;
        private Label image;
        private Label purchaseLicensesLabel;
        private Label changeKeyLabel;
        private Button purchaseLicensesButton;

		/// <summary>
		/// Get/Set the name of the product shown in the descriptions;
		/// </summary>
		public string ProductName
		{
			get { return productName; }
			set { productName = value; }
		}
        // Constructors -----------------------------------------------------------------------------
        public NetworkCheckDialog(ILicense pLicense, FilterSettings pNetworkCheckResult, int pArticleNumber)
        {
            // The fields are set before InitializeComponent, but no text is filled until the Shown
            // event runs SetLabels.
            license = pLicense;
            networkCheckResult = pNetworkCheckResult;
            articleNumber = pArticleNumber;
            InitializeComponent();
        }

        // Event Handlers -------------------------------------------------------------------------
        private void CustomerAreaButton_Click(object sender, EventArgs e)
        {
            BrowserLinks.OpenCustomerArea();
        }

        private async void RetryButton_Click(object sender, EventArgs e)
        {
            await CheckNetworkCheckRequirementsAsync();
        }

        private async void ChangeKeyButton_Click(object sender, EventArgs e)
        {
            // OpenLicenseKeyDialog returns NULL when user cancels.
            // When user cancels no other action is needed.
            if (license.OpenLicenseKeyDialog() == true)
            {
                // The check runs again only when the key dialog returns true, because a new key
                // may bring new licenses.
                await CheckNetworkCheckRequirementsAsync();
            }
        }

        private void PurchaseLicensesButton_Click(object sender, EventArgs e)
        {
            BrowserLinks.OpenPurchasePage(articleNumber);
        }

        /// <summary>
        /// Filling texts here rather than in the constructor lets a ProductName set after
        /// construction but before showing appear in them.
        /// </summary>
        private void NetworkCheckDialog_Shown(object sender, EventArgs e)
        {
            SetLabels();
            retryButton.Focus();
        }

        // Other methods -------------------------------------------------------------------------
        private async Task CheckNetworkCheckRequirementsAsync()
        {
            // Pause dialog during network check
            retryButton.Enabled = false;
            changeKeyButton.Enabled = false;
            // With retry and change key disabled, neither a click nor Enter (the AcceptButton) can
            // start a second check while this one is awaited.
            UseWaitCursor = true;
            // The finally block re-enables the buttons and clears the wait cursor even when
            // GetLicenseInfoAsync throws.
            try
            {
                // Check for network and new licenses
                networkCheckResult = await NetworkCheckFactory.CreateClient().GetLicenseInfoAsync();

                // Close dialog
                if (networkCheckResult.IsExclude())
                {
                    // Try again
                    SetLabels();
                }
                else
                {
                    // User got new licenses by getting online or by receiving updates
                    // No user-interaction: Don't ask for new key anymore
                    DialogResult = DialogResult.OK;
                }
            }
            finally
            {
                // This also runs after DialogResult was set to OK; a modal form then closes once
                // the handler returns.
                retryButton.Enabled = true;
                changeKeyButton.Enabled = true;
                retryButton.Focus();
                UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Runs on Shown and after each check that is still excluded, so every call rebuilds the
        /// window icon and rewrites all texts.
        /// </summary>
        private void SetLabels()
        {
			// Set the Application title
			bool isCallerEntryAssembly = object.Equals(Assembly.GetEntryAssembly(), this.GetType().Assembly);
			// The setup icon is used only when this class's assembly is the entry assembly;
			// otherwise the product icon is used.
			if (isCallerEntryAssembly)
			{
				Icon = new Icon(Resources.Resources.GetSetupIcon(), 16, 16);
			}
			else
			{
				Icon = new Icon(Resources.Resources.GetProductIcon(), 16, 16);
			}
			this.Text = NetworkCheckDialogResources.GetWindowTitle();

            // The bold font is created only once, so repeated calls do not stack new Font objects.
            if (!labelHeader.Font.Bold)
                labelHeader.Font = new Font(labelHeader.Font, FontStyle.Bold);
            labelHeader.Text = NetworkCheckDialogResources.GetHeaderTitle();
            labelSubtitle.Text = NetworkCheckDialogResources.GetHeaderSubtitle();

            // The using block disposes the 48x48 icon once ToBitmap has produced the image.
            using (Icon icon = new Icon(Resources.Resources.GetProductIcon(), 48, 48))
            {
                image.Image = icon.ToBitmap();
				ProcessModule main;
				// The Process is disposed right after MainModule is read; if MainModule is null,
				// info is null and productName stays null.
				using (Process current = Process.GetCurrentProcess())
					main = current.MainModule;
				FileVersionInfo info = main?.FileVersionInfo;
				// This local shadows the field, so the fallback never changes ProductName itself.
				string productName = this.ProductName;
				if (productName == null)
				{
					productName = info?.ProductName;
				}

				changeKeyButton.Text = NetworkCheckDialogResources.GetChangeKeyButtonText();
                // Format arguments in order: product name, number of entries from GetNames, and
                // the license's InstanceCount.
                descriptionLabel.Text = string.Format(CultureInfo.CurrentCulture, NetworkCheckDialogResources.GetDescription(), productName, networkCheckResult.GetNames().Count(), license.InstanceCount);
                changeKeyLabel.Text = string.Format(CultureInfo.CurrentCulture, NetworkCheckDialogResources.GetChangeKeyDescription(), license.ShortLicenseKey);
                customerAreaLabel.Text = NetworkCheckDialogResources.GetCustomerAreaDescription();
                customerAreaButton.Text = NetworkCheckDialogResources.GetCustomerAreaButtonText();
                closeButton.Text = NetworkCheckDialogResources.GetCloseButtonText();
                purchaseLicensesButton.Text = NetworkCheckDialogResources.GetPurchaseButtonText();
                retryButton.Text = NetworkCheckDialogResources.GetRetryButtonText();
                purchaseLicensesLabel.Text = string.Format(CultureInfo.CurrentCulture, NetworkCheckDialogResources.GetPurchaseDescription(), productName);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The table has five rows: header, border, content (the only row set to 100 percent),
        /// border and footer. closeButton is the CancelButton with DialogResult Cancel, so Esc
        /// closes the dialog; retryButton is the AcceptButton. Brace texts are placeholders that
        /// SetLabels overwrites.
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
            this.customerAreaLabel = new Label();
            this.changeKeyButton = new Button();
            this.closeButton = new Button();
            this.retryButton = new Button();
            this.footerBorderLabel = new Label();
            this.headerBorderLabel = new Label();
            this.tableLayoutPanel = new TableLayoutPanel();
            this.contentPanel = new Panel();
            this.purchaseLicensesLabel = new Label();
            this.changeKeyLabel = new Label();
            this.purchaseLicensesButton = new Button();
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
            this.customerAreaButton.Location = new Point(252, 139);
            this.customerAreaButton.Name = "customerAreaButton";
            this.customerAreaButton.Size = new Size(165, 23);
            this.customerAreaButton.TabIndex = 16;
            this.customerAreaButton.Text = "{Customer Area}";
            this.customerAreaButton.UseVisualStyleBackColor = true;
            this.customerAreaButton.Click += new EventHandler(this.CustomerAreaButton_Click);
            // 
            // customerAreaLabel
            // 
            this.customerAreaLabel.AutoSize = true;
            this.customerAreaLabel.Location = new Point(0, 111);
            this.customerAreaLabel.Margin = new Padding(0);
            this.customerAreaLabel.MaximumSize = new Size(417, 0);
            this.customerAreaLabel.Name = "customerAreaLabel";
            this.customerAreaLabel.Size = new Size(84, 13);
            this.customerAreaLabel.TabIndex = 14;
            this.customerAreaLabel.Text = "{Customer Area}";
            // 
            // changeKeyButton
            // 
            this.changeKeyButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.changeKeyButton.Location = new Point(252, 195);
            this.changeKeyButton.Name = "changeKeyButton";
            this.changeKeyButton.Size = new Size(165, 23);
            this.changeKeyButton.TabIndex = 17;
            this.changeKeyButton.Text = "{Change Key}";
            this.changeKeyButton.UseVisualStyleBackColor = true;
            this.changeKeyButton.Click += new EventHandler(this.ChangeKeyButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.None;
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.ImeMode = ImeMode.NoControl;
            this.closeButton.Location = new Point(408, 13);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(79, 23);
            this.closeButton.TabIndex = 13;
            this.closeButton.Text = "{Close}";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // retryButton
            // 
            this.retryButton.Anchor = AnchorStyles.None;
            this.retryButton.ImeMode = ImeMode.NoControl;
            this.retryButton.Location = new Point(319, 13);
            this.retryButton.Name = "retryButton";
            this.retryButton.Size = new Size(79, 23);
            this.retryButton.TabIndex = 12;
            this.retryButton.Text = "{Retry}";
            this.retryButton.UseVisualStyleBackColor = true;
            this.retryButton.Click += new EventHandler(this.RetryButton_Click);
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
            this.contentPanel.Controls.Add(this.changeKeyButton);
            this.contentPanel.Controls.Add(this.purchaseLicensesButton);
            this.contentPanel.Controls.Add(this.purchaseLicensesLabel);
            this.contentPanel.Controls.Add(this.changeKeyLabel);
            this.contentPanel.Controls.Add(this.descriptionLabel);
            this.contentPanel.Controls.Add(this.customerAreaButton);
            this.contentPanel.Controls.Add(this.customerAreaLabel);
            this.contentPanel.Dock = DockStyle.Fill;
            this.contentPanel.Location = new Point(40, 72);
            this.contentPanel.Margin = new Padding(40, 13, 40, 4);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new Size(417, 237);
            this.contentPanel.TabIndex = 22;
            // 
            // purchaseLicensesLabel
            // 
            this.purchaseLicensesLabel.AutoSize = true;
            this.purchaseLicensesLabel.Location = new Point(0, 55);
            this.purchaseLicensesLabel.MaximumSize = new Size(417, 0);
            this.purchaseLicensesLabel.Name = "purchaseLicensesLabel";
            this.purchaseLicensesLabel.Size = new Size(102, 13);
            this.purchaseLicensesLabel.TabIndex = 20;
            this.purchaseLicensesLabel.Text = "{PurchaseLicenses}";
            // 
            // changeKeyLabel
            // 
            this.changeKeyLabel.AutoSize = true;
            this.changeKeyLabel.Location = new Point(0, 167);
            this.changeKeyLabel.MaximumSize = new Size(417, 0);
            this.changeKeyLabel.Name = "changeKeyLabel";
            this.changeKeyLabel.Size = new Size(33, 13);
            this.changeKeyLabel.TabIndex = 19;
            this.changeKeyLabel.Text = "{Key}";
            // 
            // purchaseLicensesButton
            // 
            this.purchaseLicensesButton.Location = new Point(252, 83);
            this.purchaseLicensesButton.Name = "purchaseLicensesButton";
            this.purchaseLicensesButton.Size = new Size(165, 23);
            this.purchaseLicensesButton.TabIndex = 13;
            this.purchaseLicensesButton.Text = "{Ordner Now}";
            this.purchaseLicensesButton.UseVisualStyleBackColor = true;
            this.purchaseLicensesButton.Click += new EventHandler(this.PurchaseLicensesButton_Click);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.retryButton);
            this.footerPanel.Controls.Add(this.closeButton);
            this.footerPanel.Dock = DockStyle.Fill;
            this.footerPanel.Location = new Point(0, 314);
            this.footerPanel.Margin = new Padding(0);
            this.footerPanel.Name = "footerPanel";
            this.footerPanel.Size = new Size(497, 46);
            this.footerPanel.TabIndex = 23;
            // 
            // NetworkCheckDialog
            // 
            this.AcceptButton = this.retryButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(497, 360);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "NetworkCheckDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "NetworkCheckDialog";
            this.Shown += new EventHandler(this.NetworkCheckDialog_Shown);
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            this.tableLayoutPanel.ResumeLayout(false);
            this.contentPanel.ResumeLayout(false);
            this.contentPanel.PerformLayout();
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
