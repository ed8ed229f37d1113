/*
 * Shows the card-low notification settings of one named printer as two checkboxes and writes them
 * back whenever either box changes. On Load the form queries the printer's current settings. If
 * the query succeeds, it fills the boxes. If it fails, it shows a message and closes with an OK
 * result. Each checkbox handler reads both boxes and sends both flags in one set call. Quit closes
 * the form with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CaldeNix;

namespace DemoCSharp
{
    public class CardLow : Form
    {
        /// <summary>
        /// Printer name passed to every query and set call; it is set once, in the constructor.
        /// </summary>
        private string m_strPrinter;

        private IContainer components = null;
        private CheckBox m_chckMssg;
        private CheckBox m_chckSound;
        private Button button1;

        /// <summary>
        /// Stores the printer name before InitializeComponent so it is ready by the time Load
        /// fires.
        /// </summary>
        public CardLow(string strPrntr)
        {
            m_strPrinter = strPrntr;
            InitializeComponent();
        }

        private void CardLow_Load(object sender, EventArgs e)
        {
            // Zero defaults leave both boxes unchecked unless the query returns a nonzero flag;
            // any nonzero value, such as 2, checks the box.
            byte bySenMssg = 0;
            byte bySenSound = 0;

            uint lRet = PelnovanApi.PELNOVAN_QueryCardLowSettings(m_strPrinter, ref bySenMssg, ref bySenSound);

            if(lRet == 0)
            {
                // The boxes only show the settings just read, so CheckedChanged, which writes both
                // settings to the printer, is not handled while they are set.
                m_chckMssg.CheckedChanged -= m_chckMssg_CheckedChanged;
                m_chckSound.CheckedChanged -= m_chckSound_CheckedChanged;
                if (bySenMssg != 0)
                    m_chckMssg.Checked = true;
                if (bySenSound != 0)
                    m_chckSound.Checked = true;
                m_chckMssg.CheckedChanged += m_chckMssg_CheckedChanged;
                m_chckSound.CheckedChanged += m_chckSound_CheckedChanged;
            }
            else if (lRet == 50)
            {
                // Return code 50 is treated as the printer not supporting the feature. Any other
                // nonzero code is reported as not connected or busy.
                MessageBox.Show(this, "Not support!!!", "PELNOVAN_PrintOneCard");
                // Setting DialogResult before Close means a ShowDialog caller sees OK even when
                // the dialog closes on an error.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show(this, "Please make sure cs-270 is connected and not busy", "PELNOVAN_PrintOneCard");
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void m_chckMssg_CheckedChanged(object sender, EventArgs e)
        {
            // Each flag is 1 when its box is checked and 0 otherwise; for example, message checked
            // and sound unchecked sends (1, 0).
            byte bySenMssg = 0;
            byte bySenSound = 0;
            if(m_chckMssg.Checked)
                bySenMssg = 1;
            if (m_chckSound.Checked)
                bySenSound = 1;

            // The printer takes both flags in one call, so each box sends the other's current
            // state too.
            uint lRet = PelnovanApi.PELNOVAN_SetCardLowSettings(m_strPrinter, bySenMssg, bySenSound);

            // On failure the checkbox keeps its new state and is not reverted.
            if (lRet != 0)
            {
                MessageBox.Show(this, "Please make sure cs-270 is connected and not busy");
            }

        }

        /// <summary>
        /// Builds the same pair of flags as the message handler, so a change to either box sends
        /// both settings.
        /// </summary>
        private void m_chckSound_CheckedChanged(object sender, EventArgs e)
        {
            byte bySenMssg = 0;
            byte bySenSound = 0;
            if (m_chckMssg.Checked)
                bySenMssg = 1;
            if (m_chckSound.Checked)
                bySenSound = 1;

            uint lRet = PelnovanApi.PELNOVAN_SetCardLowSettings(m_strPrinter, bySenMssg, bySenSound);

            if (lRet != 0)
            {
                MessageBox.Show(this, "Please make sure cs-270 is connected and not busy");
            }
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both CheckedChanged handlers are attached here, which is why Load must detach them while
        /// it sets the boxes.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_chckMssg = new System.Windows.Forms.CheckBox();
            this.m_chckSound = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_chckMssg
            // 
            this.m_chckMssg.AutoSize = true;
            this.m_chckMssg.Location = new System.Drawing.Point(68, 38);
            this.m_chckMssg.Name = "m_chckMssg";
            this.m_chckMssg.Size = new System.Drawing.Size(121, 16);
            this.m_chckMssg.TabIndex = 0;
            this.m_chckMssg.Text = "Message Notification";
            this.m_chckMssg.UseVisualStyleBackColor = true;
            this.m_chckMssg.CheckedChanged += new System.EventHandler(this.m_chckMssg_CheckedChanged);
            // 
            // m_chckSound
            // 
            this.m_chckSound.AutoSize = true;
            this.m_chckSound.Location = new System.Drawing.Point(68, 75);
            this.m_chckSound.Name = "m_chckSound";
            this.m_chckSound.Size = new System.Drawing.Size(112, 16);
            this.m_chckSound.TabIndex = 1;
            this.m_chckSound.Text = "Sound Notification";
            this.m_chckSound.UseVisualStyleBackColor = true;
            this.m_chckSound.CheckedChanged += new System.EventHandler(this.m_chckSound_CheckedChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(80, 119);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 32);
            this.button1.TabIndex = 2;
            this.button1.Text = "Quit";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // CardLow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 188);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.m_chckSound);
            this.Controls.Add(this.m_chckMssg);
            this.Name = "CardLow";
            this.Text = "CardLow";
            this.Load += new System.EventHandler(this.CardLow_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
