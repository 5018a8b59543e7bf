using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace CalvoMex {
    partial class FormAuthorize {
        private System.ComponentModel.IContainer components;
        private Button buttonCancel;
        private Button buttonOK;
        private WebBrowser webBrowser1;
        private SplitContainer splitContainer1;
        private Label label1;
        private TextBox textBoxPIN;
        private Label label2;
        private ToolTip toolTip1;
        private TextBox textBoxAccountName;
        private Label label3;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose ( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose ( );
            }
            base.Dispose ( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage ( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" ), SuppressMessage ( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
        private void InitializeComponent ( ) {
            components = new System.ComponentModel.Container ( );
            var resources = new ComponentResourceManager ( typeof ( FormAuthorize ) );
            buttonCancel = new Button ( );
            buttonOK = new Button ( );
            webBrowser1 = new WebBrowser ( );
            splitContainer1 = new SplitContainer ( );
            label2 = new Label ( );
            label1 = new Label ( );
            textBoxPIN = new TextBox ( );
            label3 = new Label ( );
            textBoxAccountName = new TextBox ( );
            toolTip1 = new ToolTip ( components );
            ( (ISupportInitialize)( splitContainer1 ) ).BeginInit ( );
            splitContainer1.Panel1.SuspendLayout ( );
            splitContainer1.Panel2.SuspendLayout ( );
            splitContainer1.SuspendLayout ( );
            SuspendLayout ( );
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = ( (AnchorStyles)( ( AnchorStyles.Bottom | AnchorStyles.Right ) ) );
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point ( 165 , 680 );
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size ( 75 , 23 );
            buttonCancel.TabIndex = 0;
            buttonCancel.Text = "Cancel";
            toolTip1.SetToolTip ( buttonCancel , resources.GetString ( "buttonCancel.ToolTip" ) );
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += ButtonCancelClick;
            // 
            // buttonOK
            // 
            buttonOK.Anchor = ( (AnchorStyles)( ( AnchorStyles.Bottom | AnchorStyles.Right ) ) );
            buttonOK.Enabled = false;
            buttonOK.Location = new System.Drawing.Point ( 84 , 680 );
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size ( 75 , 23 );
            buttonOK.TabIndex = 1;
            buttonOK.Text = "OK";
            toolTip1.SetToolTip ( buttonOK , "Press OK to save the new settings and close the form.\r\nYou can then use this Accountname as a source\r\nin a Twitter-transformation." );
            buttonOK.UseVisualStyleBackColor = true;
            buttonOK.Click += ButtonOkClick;
            // 
            // webBrowser1
            // 
            webBrowser1.Dock = DockStyle.Fill;
            webBrowser1.Location = new System.Drawing.Point ( 0 , 0 );
            webBrowser1.MinimumSize = new System.Drawing.Size ( 20 , 20 );
            webBrowser1.Name = "webBrowser1";
            webBrowser1.Size = new System.Drawing.Size ( 879 , 715 );
            webBrowser1.TabIndex = 2;
            webBrowser1.DocumentCompleted += WebBrowserDocumentCompleted;
            // 
            // splitContainer1
            // 
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.IsSplitterFixed = true;
            splitContainer1.Location = new System.Drawing.Point ( 0 , 0 );
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add ( textBoxAccountName );
            splitContainer1.Panel1.Controls.Add ( label3 );
            splitContainer1.Panel1.Controls.Add ( label2 );
            splitContainer1.Panel1.Controls.Add ( label1 );
            splitContainer1.Panel1.Controls.Add ( textBoxPIN );
            splitContainer1.Panel1.Controls.Add ( buttonCancel );
            splitContainer1.Panel1.Controls.Add ( buttonOK );
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add ( webBrowser1 );
            splitContainer1.Size = new System.Drawing.Size ( 1135 , 715 );
            splitContainer1.SplitterDistance = 252;
            splitContainer1.TabIndex = 3;
            // 
            // label2
            // 
            label2.Anchor = ( (AnchorStyles)( ( ( AnchorStyles.Top | AnchorStyles.Left )
                                                | AnchorStyles.Right ) ) );
            label2.Location = new System.Drawing.Point ( 12 , 61 );
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size ( 228 , 210 );
            label2.TabIndex = 5;
            label2.Text = resources.GetString ( "label2.Text" );
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point ( 50 , 322 );
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size ( 28 , 13 );
            label1.TabIndex = 3;
            label1.Text = "PIN:";
            // 
            // textBoxPIN
            // 
            textBoxPIN.Enabled = false;
            textBoxPIN.Font = new System.Drawing.Font ( "Microsoft Sans Serif" , 15.75F , FontStyle.Bold , GraphicsUnit.Point , ( (byte)( 0 ) ) );
            textBoxPIN.ForeColor = System.Drawing.Color.SteelBlue;
            textBoxPIN.Location = new System.Drawing.Point ( 84 , 314 );
            textBoxPIN.Name = "textBoxPIN";
            textBoxPIN.Size = new System.Drawing.Size ( 103 , 31 );
            textBoxPIN.TabIndex = 2;
            toolTip1.SetToolTip ( textBoxPIN , "This must contain the PIN-code you receive in the right pane.\r\nYou can enter it manually, but usually it is filled in automatically.\r\n" );
            textBoxPIN.TextChanged += TextBoxPinTextChanged;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point ( 12 , 14 );
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size ( 79 , 13 );
            label3.TabIndex = 6;
            label3.Text = "Account name:";
            // 
            // textBoxAccountName
            // 
            textBoxAccountName.Anchor = ( (AnchorStyles)( ( ( AnchorStyles.Top | AnchorStyles.Left )
                                                            | AnchorStyles.Right ) ) );
            textBoxAccountName.Location = new System.Drawing.Point ( 15 , 30 );
            textBoxAccountName.Name = "textBoxAccountName";
            textBoxAccountName.Size = new System.Drawing.Size ( 225 , 20 );
            textBoxAccountName.TabIndex = 7;
            toolTip1.SetToolTip ( textBoxAccountName , resources.GetString ( "textBoxAccountName.ToolTip" ) );
            textBoxAccountName.TextChanged += TextBoxAccountNameTextChanged;
            // 
            // FormAuthorize
            // 
            AutoScaleDimensions = new System.Drawing.SizeF ( 6F , 13F );
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size ( 1135 , 715 );
            Controls.Add ( splitContainer1 );
            Icon = ( (System.Drawing.Icon)( resources.GetObject ( "$this.Icon" ) ) );
            MinimizeBox = false;
            Name = "FormAuthorize";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Show;
            Text = "Cylerio - Twitter authorization";
            Shown += FormAuthorize_Shown;
            splitContainer1.Panel1.ResumeLayout ( false );
            splitContainer1.Panel1.PerformLayout ( );
            splitContainer1.Panel2.ResumeLayout ( false );
            ( (ISupportInitialize)( splitContainer1 ) ).EndInit ( );
            splitContainer1.ResumeLayout ( false );
            ResumeLayout ( false );
        }

        #endregion
    }
}
