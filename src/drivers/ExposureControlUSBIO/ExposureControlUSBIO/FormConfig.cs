/*
 * Dialog that edits an ExposureControlUSBIOv2's output index and polarity. The constructor fills a
 * 12-entry list whose labels depend on the device version and selects the current index. TEST
 * drives the selected output while the mouse button is held. OK copies the choice and the inverted
 * ActiveLow box back into the plugin object and closes, leaving saving to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace com.bridenia.iAG.IO.ExposureControlUSBIO
{
    public class FormConfig : System.Windows.Forms.Form
    {
        public FormConfig(ExposureControlUSBIOv2 _ecUsbio)
        {
            InitializeComponent();
            ecUsbio = _ecUsbio;

            labelDeviceName.Text = "DeviceName:" + ecUsbio.UsbIoName;
            //Active high lowは反転させておく
            checkBoxIsActiveLow.Checked = !ecUsbio.IsActiveHigh;
            string[] paramArray;
            // Version 1 devices get Port0/Port1 labels and any other version Port1/Port2; only the
            // labels differ, since index i is passed to the plugin unchanged.
            if (ecUsbio.UsbIoVersion == 1)
            {
                paramArray = new string[] { "Port0 Bit0","Port0 Bit1","Port0 Bit2","Port0 Bit3","Port0 Bit4","Port0 Bit5","Port0 Bit6",
                                    "Port0 Bit7","Port1 Bit0","Port1 Bit1","Port1 Bit2","Port1 Bit3"};
            }
            else
            {
                paramArray = new string[] { "Port1 Bit0", "Port1 Bit1", "Port1 Bit2", "Port1 Bit3", "Port1 Bit4", "Port1 Bit5", "Port1 Bit6",
                                    "Port1 Bit7", "Port2 Bit0", "Port2 Bit1", "Port2 Bit2", "Port2 Bit3"};

            }
            comboBoxParam.Items.AddRange(paramArray);
            // An index outside 0–11 makes the ComboBox throw ArgumentOutOfRangeException here.
            comboBoxParam.SelectedIndex = ecUsbio.CurrentNum;

            // Cleared only after the checkbox has been set from the plugin, so that setting it
            // cannot show the restart notice.
            isInit = false;
        }

        private void buttonTest_MouseDown(object sender, MouseEventArgs e)
        {
            // Uses the list's current selection, not the saved CurrentNum, so a choice can be
            // tried before OK; MouseUp turns the same index off.
            ecUsbio.StartExposuring(comboBoxParam.SelectedIndex);
        }

        private void buttonTest_MouseUp(object sender, MouseEventArgs e)
        {
            ecUsbio.StopExposuring(comboBoxParam.SelectedIndex);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ecUsbio.CurrentNum = comboBoxParam.SelectedIndex;
            // The box shows active-low, so it is inverted back; the new polarity reaches the
            // device only after Initialize runs again.
            ecUsbio.IsActiveHigh = !checkBoxIsActiveLow.Checked;
            
            this.Close();
        }

        private void buttonAbout_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show("iAG ExposureControl Plugin " + ecUsbio.FullName, "about", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

        }

        private void checkBoxIsActiveLow_CheckedChanged(object sender, EventArgs e)
        {
            if(!this.isInit)
                System.Windows.Forms.MessageBox.Show("This item will be valid after restarting.");
        }

        #region private fields
        private bool isInit = true;
        private ExposureControlUSBIOv2 ecUsbio;

        #endregion
        #region designer method
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.comboBoxParam = new System.Windows.Forms.ComboBox();
            this.buttonTest = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonAbout = new System.Windows.Forms.Button();
            this.checkBoxIsActiveLow = new System.Windows.Forms.CheckBox();
            this.labelDeviceName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // comboBoxParam
            // 
            this.comboBoxParam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxParam.FormattingEnabled = true;
            this.comboBoxParam.Location = new System.Drawing.Point(12, 38);
            this.comboBoxParam.Name = "comboBoxParam";
            this.comboBoxParam.Size = new System.Drawing.Size(112, 20);
            this.comboBoxParam.TabIndex = 0;
            // 
            // buttonTest
            // 
            this.buttonTest.Location = new System.Drawing.Point(136, 35);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(70, 23);
            this.buttonTest.TabIndex = 1;
            this.buttonTest.Text = "TEST";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonTest_MouseDown);
            this.buttonTest.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonTest_MouseUp);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(136, 110);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(70, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonAbout
            // 
            this.buttonAbout.Location = new System.Drawing.Point(12, 110);
            this.buttonAbout.Name = "buttonAbout";
            this.buttonAbout.Size = new System.Drawing.Size(70, 23);
            this.buttonAbout.TabIndex = 3;
            this.buttonAbout.Text = "about";
            this.buttonAbout.UseVisualStyleBackColor = true;
            this.buttonAbout.Click += new System.EventHandler(this.buttonAbout_Click);
            // 
            // checkBoxIsActiveLow
            // 
            this.checkBoxIsActiveLow.AutoSize = true;
            this.checkBoxIsActiveLow.Checked = true;
            this.checkBoxIsActiveLow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxIsActiveLow.Location = new System.Drawing.Point(136, 75);
            this.checkBoxIsActiveLow.Name = "checkBoxIsActiveLow";
            this.checkBoxIsActiveLow.Size = new System.Drawing.Size(77, 16);
            this.checkBoxIsActiveLow.TabIndex = 4;
            this.checkBoxIsActiveLow.Text = "ActiveLow";
            this.checkBoxIsActiveLow.UseVisualStyleBackColor = true;
            this.checkBoxIsActiveLow.CheckedChanged += new System.EventHandler(this.checkBoxIsActiveLow_CheckedChanged);
            // 
            // labelDeviceName
            // 
            this.labelDeviceName.AutoSize = true;
            this.labelDeviceName.Location = new System.Drawing.Point(12, 9);
            this.labelDeviceName.Name = "labelDeviceName";
            this.labelDeviceName.Size = new System.Drawing.Size(71, 12);
            this.labelDeviceName.TabIndex = 5;
            this.labelDeviceName.Text = "DeviceName:";
            // 
            // FormConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(223, 145);
            this.ControlBox = false;
            this.Controls.Add(this.labelDeviceName);
            this.Controls.Add(this.checkBoxIsActiveLow);
            this.Controls.Add(this.buttonAbout);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonTest);
            this.Controls.Add(this.comboBoxParam);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConfig";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #region private members
        private IContainer components;
        private ComboBox comboBoxParam;
        private Button buttonTest;
        private Button buttonOK;
        private Button buttonAbout;
        private CheckBox checkBoxIsActiveLow;
        private Label labelDeviceName;
        #endregion



    }
}
