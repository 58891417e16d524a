/*
 * Digit and comma buttons share buttonZnak_Click, C removes the last character, and OK closes the
 * form only when the text parses as a decimal. A caller can prefill the field with SetWartosc and
 * read it back as a decimal with GetWartosc. label1, textBox1 and button_przecinek are public so
 * that callers can reach them directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CyvoNo
{
    /// <summary>
    /// Number pad: the caller sets the prompt in label1 and reads textBox1 after OK.
    /// </summary>
    public class Rabil : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.Button button0;
        public System.Windows.Forms.Button button_przecinek;
        private System.Windows.Forms.Button buttonC;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonAnuluj;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.button9 = new System.Windows.Forms.Button();
            this.button0 = new System.Windows.Forms.Button();
            this.button_przecinek = new System.Windows.Forms.Button();
            this.buttonC = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonAnuluj = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", ((System.Single)(9F)), System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(0, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 16);
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // textBox1
            // 
            this.textBox1.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.textBox1.Location = new System.Drawing.Point(45, 28);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(150, 26);
            this.textBox1.TabIndex = 0;
            this.textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button1.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button1.Location = new System.Drawing.Point(45, 62);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(46, 32);
            this.button1.TabIndex = 1;
            this.button1.Text = "1";
            this.button1.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button2.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button2.Location = new System.Drawing.Point(97, 62);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(46, 32);
            this.button2.TabIndex = 2;
            this.button2.Text = "2";
            this.button2.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button3
            // 
            this.button3.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button3.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button3.Location = new System.Drawing.Point(149, 62);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(46, 32);
            this.button3.TabIndex = 3;
            this.button3.Text = "3";
            this.button3.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button4
            // 
            this.button4.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button4.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button4.Location = new System.Drawing.Point(45, 100);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(46, 32);
            this.button4.TabIndex = 4;
            this.button4.Text = "4";
            this.button4.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button5
            // 
            this.button5.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button5.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button5.Location = new System.Drawing.Point(97, 100);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(46, 32);
            this.button5.TabIndex = 5;
            this.button5.Text = "5";
            this.button5.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button6
            // 
            this.button6.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button6.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button6.Location = new System.Drawing.Point(149, 100);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(46, 32);
            this.button6.TabIndex = 6;
            this.button6.Text = "6";
            this.button6.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button7
            // 
            this.button7.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button7.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button7.Location = new System.Drawing.Point(45, 138);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(46, 32);
            this.button7.TabIndex = 7;
            this.button7.Text = "7";
            this.button7.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button8
            // 
            this.button8.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button8.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button8.Location = new System.Drawing.Point(97, 138);
            this.button8.Name = "button8";
            this.button8.Size = new System.Drawing.Size(46, 32);
            this.button8.TabIndex = 8;
            this.button8.Text = "8";
            this.button8.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button9
            // 
            this.button9.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button9.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button9.Location = new System.Drawing.Point(149, 138);
            this.button9.Name = "button9";
            this.button9.Size = new System.Drawing.Size(46, 32);
            this.button9.TabIndex = 9;
            this.button9.Text = "9";
            this.button9.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button_przecinek
            // 
            this.button_przecinek.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button_przecinek.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button_przecinek.Location = new System.Drawing.Point(45, 176);
            this.button_przecinek.Name = "button_przecinek";
            this.button_przecinek.Size = new System.Drawing.Size(46, 32);
            this.button_przecinek.TabIndex = 10;
            this.button_przecinek.Text = ",";
            this.button_przecinek.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // button0
            // 
            this.button0.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.button0.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.button0.Location = new System.Drawing.Point(97, 176);
            this.button0.Name = "button0";
            this.button0.Size = new System.Drawing.Size(46, 32);
            this.button0.TabIndex = 11;
            this.button0.Text = "0";
            this.button0.Click += new System.EventHandler(this.buttonZnak_Click);
            // 
            // buttonC
            // 
            this.buttonC.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonC.Font = new System.Drawing.Font("Tahoma", ((System.Single)(12F)), System.Drawing.FontStyle.Bold);
            this.buttonC.Location = new System.Drawing.Point(149, 176);
            this.buttonC.Name = "buttonC";
            this.buttonC.Size = new System.Drawing.Size(46, 32);
            this.buttonC.TabIndex = 12;
            this.buttonC.Text = "C";
            this.buttonC.Click += new System.EventHandler(this.buttonC_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonOK.Location = new System.Drawing.Point(45, 218);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(70, 21);
            this.buttonOK.TabIndex = 13;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonAnuluj
            // 
            this.buttonAnuluj.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(230)), ((System.Byte)(165)), ((System.Byte)(16)));
            this.buttonAnuluj.Location = new System.Drawing.Point(125, 218);
            this.buttonAnuluj.Name = "buttonAnuluj";
            this.buttonAnuluj.Size = new System.Drawing.Size(70, 21);
            this.buttonAnuluj.TabIndex = 14;
            this.buttonAnuluj.Text = "Anuluj";
            this.buttonAnuluj.Click += new System.EventHandler(this.buttonAnuluj_Click);
            // 
            // Rabil
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(13)), ((System.Byte)(91)), ((System.Byte)(160)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.buttonAnuluj);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonC);
            this.Controls.Add(this.button0);
            this.Controls.Add(this.button_przecinek);
            this.Controls.Add(this.button9);
            this.Controls.Add(this.button8);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Name = "Rabil";
            this.Text = "SOGA mobile";
            this.ResumeLayout(false);
        }

        public Rabil()
        {
            InitializeComponent();
        }

        public void SetWartosc(decimal fWartosc)
        {
            // decimal.ToString uses the current culture, as do decimal.TryParse and
            // Convert.ToDecimal, so a prefilled value parses back the same way.
            textBox1.Text = fWartosc.ToString();
        }

        public decimal GetWartosc()
        {
            // Convert.ToDecimal throws FormatException on text that does not parse, so read this
            // only after OK, which has already checked the text.
            return Convert.ToDecimal(textBox1.Text);
        }

        /// <summary>
        /// The digit buttons and the comma append their own caption.
        /// </summary>
        private void buttonZnak_Click(object sender, System.EventArgs e)
        {
            // A second comma is not blocked here; whether the text parses is checked only when OK
            // is pressed.
            textBox1.Text += ((Button)sender).Text;
        }

        private void buttonC_Click(object sender, System.EventArgs e)
        {
            // The length check keeps Substring from getting a negative length on an empty field.
            if (textBox1.Text.Length > 0)
                textBox1.Text = textBox1.Text.Substring(0, textBox1.Text.Length - 1);
        }

        /// <summary>
        /// Only a number closes the pad, since the callers convert the text at once.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            decimal wartosc;
            // An empty field also fails to parse, so pressing OK on a blank pad only shows the
            // warning.
            if (!decimal.TryParse(textBox1.Text, out wartosc))
            {
                Mess.DoWarning("Podaj prawidłową wartość !");
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void buttonAnuluj_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
