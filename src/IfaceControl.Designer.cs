namespace IfaceControlLib
{
    partial class IfaceControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.IfaceWB = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // IfaceWB
            // 
            this.IfaceWB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IfaceWB.Location = new System.Drawing.Point(0, 0);
            this.IfaceWB.MinimumSize = new System.Drawing.Size(20, 20);
            this.IfaceWB.Name = "IfaceWB";
            this.IfaceWB.Size = new System.Drawing.Size(800, 600);
            this.IfaceWB.TabIndex = 0;
            this.IfaceWB.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.IfaceWB_Navigating);
            this.IfaceWB.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.IfaceWB_DocumentCompleted);
            this.IfaceWB.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.IfaceWB_Navigated);
            // 
            // IfaceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.IfaceWB);
            this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.Name = "IfaceControl";
            this.Size = new System.Drawing.Size(800, 600);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.IfaceControl_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.IfaceControl_MouseUp);
            this.ResumeLayout(false);

            OperatorsXPathReaders.OnLoadOperatorXML += new XmlXPathReaderDictionary.loadOperatorXML(OperatorsXPathReaders_OnLoadOperatorXML);

        }

        #endregion

        private string OperatorsXPathReaders_OnLoadOperatorXML(object sender, XmlXPathReaderDictionary.loadOperatorXMLArgs _args)
        {
            if (OnLoadOperatorXML != null)
            {
                loadOperatorXMLArgs opaXMLArgs = new loadOperatorXMLArgs();
                opaXMLArgs.operatorId = _args.operatorId;
                return OnLoadOperatorXML(this, opaXMLArgs);
            }

            return "";
        }

        private System.Windows.Forms.WebBrowser IfaceWB;
    }
}
