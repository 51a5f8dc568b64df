/*
 * Drives a sensor programmer over TCP from a small WinForms panel: each handler builds ASCII
 * command strings, sends them one connection at a time through socketComm, and shows the trimmed
 * replies in text boxes. Form1_Load builds three arrays indexed by device row and register slot,
 * fills row 0 with a generic register set, then parses device.cfg into later rows. The s_Dev and
 * s_Reg scroll bars pick a row and slot, and s_Reg_ValueChanged loads that slot's stored value and
 * allowed range into n_Code. Write, Inc and Dec send the chosen code with programIndex 0. Blow and
 * Lock ask for confirmation and send programIndex 1 variants. The flags powerOn, firmwareRead,
 * socketError and dataWritten are shared by the handlers and decide whether power-on runs first,
 * whether the firmware is queried, whether any traffic happens, and whether closing sends a final
 * command.
 */
namespace ASEK_2_Desktop
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	// Import Sockets
	using System.Net;
	using System.Net.Sockets;
    public class Form1 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button b_PowerOn;
        private System.Windows.Forms.Button b_PowerOff;
        private System.Windows.Forms.Button b_Read;
        private System.Windows.Forms.TextBox t_Vcc;
        private System.Windows.Forms.TextBox t_Vout;
        private System.Windows.Forms.TextBox t_DutyCycle;
        private System.Windows.Forms.TextBox t_Freq;
        private System.Windows.Forms.Button b_Write;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox t_Firware;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox IPText;
        private System.Windows.Forms.GroupBox g_Network;
        private System.Windows.Forms.Button b_inc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button b_Blow;
        private System.Windows.Forms.NumericUpDown n_Code;
        private System.Windows.Forms.TextBox t_Dev;
        private System.Windows.Forms.TextBox t_Reg;
        private System.Windows.Forms.VScrollBar s_Reg;
        private System.Windows.Forms.VScrollBar s_Dev;
        private System.Windows.Forms.CheckBox cb_PWM;
        private System.Windows.Forms.Button b_New;
        private System.Windows.Forms.Button b_About;
        private System.Windows.Forms.Button b_High;
        private System.Windows.Forms.CheckBox c_Scale;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox c_Icc;
        private System.Windows.Forms.TextBox t_Icc;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button b_dec;
        private System.Windows.Forms.Button b_Lock;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Column 0 holds the device name shown in t_Dev and column 1 the mode text that
        /// b_Write_Click, b_Blow_Click and b_Lock_Click compare against "0" and "256"; rows are
        /// indexed by s_Dev.Value.
        /// </summary>
        public Array dutList;
        /// <summary>
        /// Register names per device row and slot, shown in t_Reg; a null slot reached by scrolling
        /// is overwritten with "End of List".
        /// </summary>
        public Array regList;	
        /// <summary>
        /// Integer fields indexed as [device, register, field], with the field meanings listed in
        /// Form1_Load; field 3 accumulates blown bits and field 4 is the key sent in commands.
        /// </summary>
        public Array regValList;
        /// <summary>
        /// Set at the end of b_PowerOn_Click and cleared by b_PowerOff_Click; b_Write_Click and
        /// button1_Click run the power-on path first while it is false.
        /// </summary>
        public bool powerOn;
        /// <summary>
        /// Cleared in Form1_Load and set by the first b_PowerOn_Click, whether or not the firmware
        /// reply was empty.
        /// </summary>
        public bool firmwareRead;
        public bool socketError;
        public bool dataWritten;

        public Form1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.b_PowerOn = new System.Windows.Forms.Button();
            this.b_PowerOff = new System.Windows.Forms.Button();
            this.b_Read = new System.Windows.Forms.Button();
            this.t_Vcc = new System.Windows.Forms.TextBox();
            this.t_Vout = new System.Windows.Forms.TextBox();
            this.t_DutyCycle = new System.Windows.Forms.TextBox();
            this.t_Freq = new System.Windows.Forms.TextBox();
            this.b_Write = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.s_Reg = new System.Windows.Forms.VScrollBar();
            this.t_Reg = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.n_Code = new System.Windows.Forms.NumericUpDown();
            this.b_inc = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.c_Icc = new System.Windows.Forms.CheckBox();
            this.t_Icc = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cb_PWM = new System.Windows.Forms.CheckBox();
            this.c_Scale = new System.Windows.Forms.CheckBox();
            this.t_Firware = new System.Windows.Forms.TextBox();
            this.g_Network = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.b_About = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.IPText = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.b_Blow = new System.Windows.Forms.Button();
            this.t_Dev = new System.Windows.Forms.TextBox();
            this.s_Dev = new System.Windows.Forms.VScrollBar();
            this.b_New = new System.Windows.Forms.Button();
            this.b_High = new System.Windows.Forms.Button();
            this.b_dec = new System.Windows.Forms.Button();
            this.b_Lock = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.n_Code)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.g_Network.SuspendLayout();
            this.SuspendLayout();
            // 
            // b_PowerOn
            // 
            this.b_PowerOn.Location = new System.Drawing.Point(8, 40);
            this.b_PowerOn.Name = "b_PowerOn";
            this.b_PowerOn.Size = new System.Drawing.Size(88, 24);
            this.b_PowerOn.TabIndex = 3;
            this.b_PowerOn.TabStop = false;
            this.b_PowerOn.Text = "Power On";
            this.b_PowerOn.Click += new System.EventHandler(this.b_PowerOn_Click);
            // 
            // b_PowerOff
            // 
            this.b_PowerOff.Location = new System.Drawing.Point(104, 40);
            this.b_PowerOff.Name = "b_PowerOff";
            this.b_PowerOff.Size = new System.Drawing.Size(88, 24);
            this.b_PowerOff.TabIndex = 4;
            this.b_PowerOff.TabStop = false;
            this.b_PowerOff.Text = "Power Off";
            this.b_PowerOff.Click += new System.EventHandler(this.b_PowerOff_Click);
            // 
            // b_Read
            // 
            this.b_Read.Location = new System.Drawing.Point(104, 192);
            this.b_Read.Name = "b_Read";
            this.b_Read.Size = new System.Drawing.Size(88, 24);
            this.b_Read.TabIndex = 5;
            this.b_Read.TabStop = false;
            this.b_Read.Text = "Read";
            this.b_Read.Click += new System.EventHandler(this.b_Read_Click);
            // 
            // t_Vcc
            // 
            this.t_Vcc.Location = new System.Drawing.Point(8, 32);
            this.t_Vcc.Name = "t_Vcc";
            this.t_Vcc.Size = new System.Drawing.Size(88, 20);
            this.t_Vcc.TabIndex = 6;
            this.t_Vcc.TabStop = false;
            this.t_Vcc.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // t_Vout
            // 
            this.t_Vout.Location = new System.Drawing.Point(8, 104);
            this.t_Vout.Name = "t_Vout";
            this.t_Vout.Size = new System.Drawing.Size(88, 20);
            this.t_Vout.TabIndex = 7;
            this.t_Vout.TabStop = false;
            this.t_Vout.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // t_DutyCycle
            // 
            this.t_DutyCycle.Enabled = false;
            this.t_DutyCycle.Location = new System.Drawing.Point(8, 280);
            this.t_DutyCycle.Name = "t_DutyCycle";
            this.t_DutyCycle.Size = new System.Drawing.Size(88, 20);
            this.t_DutyCycle.TabIndex = 8;
            this.t_DutyCycle.TabStop = false;
            this.t_DutyCycle.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // t_Freq
            // 
            this.t_Freq.Enabled = false;
            this.t_Freq.Location = new System.Drawing.Point(8, 240);
            this.t_Freq.Name = "t_Freq";
            this.t_Freq.Size = new System.Drawing.Size(88, 20);
            this.t_Freq.TabIndex = 9;
            this.t_Freq.TabStop = false;
            this.t_Freq.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // b_Write
            // 
            this.b_Write.Location = new System.Drawing.Point(8, 160);
            this.b_Write.Name = "b_Write";
            this.b_Write.Size = new System.Drawing.Size(88, 24);
            this.b_Write.TabIndex = 2;
            this.b_Write.Text = "Write Selection";
            this.b_Write.Click += new System.EventHandler(this.b_Write_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.s_Reg);
            this.groupBox1.Controls.Add(this.t_Reg);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.n_Code);
            this.groupBox1.Location = new System.Drawing.Point(8, 72);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(184, 80);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Programmable";
            // 
            // s_Reg
            // 
            this.s_Reg.LargeChange = 1;
            this.s_Reg.Location = new System.Drawing.Point(160, 16);
            this.s_Reg.Maximum = 29;
            this.s_Reg.Name = "s_Reg";
            this.s_Reg.Size = new System.Drawing.Size(16, 24);
            this.s_Reg.TabIndex = 35;
            this.s_Reg.ValueChanged += new System.EventHandler(this.s_Reg_ValueChanged);
            // 
            // t_Reg
            // 
            this.t_Reg.Location = new System.Drawing.Point(64, 18);
            this.t_Reg.Name = "t_Reg";
            this.t_Reg.Size = new System.Drawing.Size(96, 20);
            this.t_Reg.TabIndex = 34;
            this.t_Reg.TabStop = false;
            this.t_Reg.Text = "Key 0";
            this.t_Reg.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 16);
            this.label2.TabIndex = 24;
            this.label2.Text = "Value";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.TabIndex = 23;
            this.label1.Text = "Register";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // n_Code
            // 
            this.n_Code.Location = new System.Drawing.Point(64, 48);
            this.n_Code.Maximum = new decimal(new int[] {
            127,
            0,
            0,
            0});
            this.n_Code.Name = "n_Code";
            this.n_Code.Size = new System.Drawing.Size(112, 20);
            this.n_Code.TabIndex = 1;
            this.n_Code.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // b_inc
            // 
            this.b_inc.Location = new System.Drawing.Point(104, 160);
            this.b_inc.Name = "b_inc";
            this.b_inc.Size = new System.Drawing.Size(40, 24);
            this.b_inc.TabIndex = 21;
            this.b_inc.TabStop = false;
            this.b_inc.Text = "Inc";
            this.b_inc.Click += new System.EventHandler(this.b_inc_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(88, 16);
            this.label4.TabIndex = 21;
            this.label4.Text = "Vcc";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 88);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(88, 16);
            this.label5.TabIndex = 22;
            this.label5.Text = "Vout";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 264);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(88, 16);
            this.label6.TabIndex = 23;
            this.label6.Text = "Duty Cycle";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 224);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(88, 16);
            this.label7.TabIndex = 24;
            this.label7.Text = "Frequency";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.c_Icc);
            this.groupBox2.Controls.Add(this.t_Icc);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.cb_PWM);
            this.groupBox2.Controls.Add(this.t_Freq);
            this.groupBox2.Controls.Add(this.t_DutyCycle);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.t_Vout);
            this.groupBox2.Controls.Add(this.t_Vcc);
            this.groupBox2.Controls.Add(this.c_Scale);
            this.groupBox2.Location = new System.Drawing.Point(200, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(104, 320);
            this.groupBox2.TabIndex = 25;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Measurements";
            // 
            // c_Icc
            // 
            this.c_Icc.Location = new System.Drawing.Point(8, 130);
            this.c_Icc.Name = "c_Icc";
            this.c_Icc.Size = new System.Drawing.Size(88, 24);
            this.c_Icc.TabIndex = 31;
            this.c_Icc.TabStop = false;
            this.c_Icc.Text = "Read Icc";
            this.c_Icc.CheckedChanged += new System.EventHandler(this.c_Icc_CheckedChanged);
            // 
            // t_Icc
            // 
            this.t_Icc.Enabled = false;
            this.t_Icc.Location = new System.Drawing.Point(8, 170);
            this.t_Icc.Name = "t_Icc";
            this.t_Icc.Size = new System.Drawing.Size(88, 20);
            this.t_Icc.TabIndex = 29;
            this.t_Icc.TabStop = false;
            this.t_Icc.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 154);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(88, 16);
            this.label10.TabIndex = 30;
            this.label10.Text = "Icc Estimate";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cb_PWM
            // 
            this.cb_PWM.Location = new System.Drawing.Point(8, 200);
            this.cb_PWM.Name = "cb_PWM";
            this.cb_PWM.Size = new System.Drawing.Size(88, 24);
            this.cb_PWM.TabIndex = 27;
            this.cb_PWM.TabStop = false;
            this.cb_PWM.Text = "Read PWM";
            this.cb_PWM.CheckedChanged += new System.EventHandler(this.cb_PWM_CheckedChanged);
            // 
            // c_Scale
            // 
            this.c_Scale.Location = new System.Drawing.Point(8, 56);
            this.c_Scale.Name = "c_Scale";
            this.c_Scale.Size = new System.Drawing.Size(88, 32);
            this.c_Scale.TabIndex = 28;
            this.c_Scale.TabStop = false;
            this.c_Scale.Text = "Ratiometric Scaling";
            // 
            // t_Firware
            // 
            this.t_Firware.Location = new System.Drawing.Point(120, 40);
            this.t_Firware.Name = "t_Firware";
            this.t_Firware.Size = new System.Drawing.Size(48, 20);
            this.t_Firware.TabIndex = 25;
            this.t_Firware.TabStop = false;
            this.t_Firware.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // g_Network
            // 
            this.g_Network.Controls.Add(this.label8);
            this.g_Network.Controls.Add(this.b_About);
            this.g_Network.Controls.Add(this.label9);
            this.g_Network.Controls.Add(this.IPText);
            this.g_Network.Controls.Add(this.t_Firware);
            this.g_Network.Location = new System.Drawing.Point(8, 288);
            this.g_Network.Name = "g_Network";
            this.g_Network.Size = new System.Drawing.Size(184, 72);
            this.g_Network.TabIndex = 26;
            this.g_Network.TabStop = false;
            this.g_Network.Text = "Setup";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(80, 40);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(40, 24);
            this.label8.TabIndex = 36;
            this.label8.Text = "FW:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // b_About
            // 
            this.b_About.Location = new System.Drawing.Point(16, 40);
            this.b_About.Name = "b_About";
            this.b_About.Size = new System.Drawing.Size(56, 24);
            this.b_About.TabIndex = 35;
            this.b_About.TabStop = false;
            this.b_About.Text = "About";
            this.b_About.Click += new System.EventHandler(this.b_About_Click);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 16);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(64, 24);
            this.label9.TabIndex = 25;
            this.label9.Text = "IP Address";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // IPText
            // 
            this.IPText.Location = new System.Drawing.Point(72, 16);
            this.IPText.Name = "IPText";
            this.IPText.Size = new System.Drawing.Size(96, 20);
            this.IPText.TabIndex = 23;
            this.IPText.TabStop = false;
            this.IPText.Text = "203.0.113.3";
            this.IPText.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.IPText.TextChanged += new System.EventHandler(this.IPText_TextChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 16);
            this.label3.TabIndex = 28;
            this.label3.Text = "Device Select";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // b_Blow
            // 
            this.b_Blow.Location = new System.Drawing.Point(8, 224);
            this.b_Blow.Name = "b_Blow";
            this.b_Blow.Size = new System.Drawing.Size(88, 24);
            this.b_Blow.TabIndex = 29;
            this.b_Blow.TabStop = false;
            this.b_Blow.Text = "Blow Selection";
            this.b_Blow.Click += new System.EventHandler(this.b_Blow_Click);
            // 
            // t_Dev
            // 
            this.t_Dev.Location = new System.Drawing.Point(80, 10);
            this.t_Dev.Name = "t_Dev";
            this.t_Dev.Size = new System.Drawing.Size(96, 20);
            this.t_Dev.TabIndex = 32;
            this.t_Dev.TabStop = false;
            this.t_Dev.Text = "Generic";
            this.t_Dev.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // s_Dev
            // 
            this.s_Dev.LargeChange = 1;
            this.s_Dev.Location = new System.Drawing.Point(176, 8);
            this.s_Dev.Maximum = 49;
            this.s_Dev.Name = "s_Dev";
            this.s_Dev.Size = new System.Drawing.Size(16, 24);
            this.s_Dev.TabIndex = 33;
            this.s_Dev.Scroll += new System.Windows.Forms.ScrollEventHandler(this.s_Dev_Scroll);
            // 
            // b_New
            // 
            this.b_New.Location = new System.Drawing.Point(8, 192);
            this.b_New.Name = "b_New";
            this.b_New.Size = new System.Drawing.Size(88, 24);
            this.b_New.TabIndex = 34;
            this.b_New.TabStop = false;
            this.b_New.Text = "Clear Device";
            this.b_New.Click += new System.EventHandler(this.b_New_Click);
            // 
            // b_High
            // 
            this.b_High.Location = new System.Drawing.Point(104, 224);
            this.b_High.Name = "b_High";
            this.b_High.Size = new System.Drawing.Size(88, 24);
            this.b_High.TabIndex = 35;
            this.b_High.TabStop = false;
            this.b_High.Text = "30V Pulse";
            this.b_High.Click += new System.EventHandler(this.b_High_Click);
            // 
            // b_dec
            // 
            this.b_dec.Location = new System.Drawing.Point(152, 160);
            this.b_dec.Name = "b_dec";
            this.b_dec.Size = new System.Drawing.Size(40, 24);
            this.b_dec.TabIndex = 36;
            this.b_dec.TabStop = false;
            this.b_dec.Text = "Dec";
            this.b_dec.Click += new System.EventHandler(this.b_dec_Click);
            // 
            // b_Lock
            // 
            this.b_Lock.Location = new System.Drawing.Point(8, 256);
            this.b_Lock.Name = "b_Lock";
            this.b_Lock.Size = new System.Drawing.Size(88, 24);
            this.b_Lock.TabIndex = 37;
            this.b_Lock.TabStop = false;
            this.b_Lock.Text = "Lock";
            this.b_Lock.Click += new System.EventHandler(this.b_Lock_Click);
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(312, 366);
            this.Controls.Add(this.b_Lock);
            this.Controls.Add(this.b_dec);
            this.Controls.Add(this.b_High);
            this.Controls.Add(this.b_New);
            this.Controls.Add(this.s_Dev);
            this.Controls.Add(this.t_Dev);
            this.Controls.Add(this.b_Blow);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.g_Network);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.b_Read);
            this.Controls.Add(this.b_PowerOff);
            this.Controls.Add(this.b_PowerOn);
            this.Controls.Add(this.b_Write);
            this.Controls.Add(this.b_inc);
            this.Controls.Add(this.groupBox1);
            this.Name = "Form1";
            this.Text = "ASEK-02 Desktop Utility";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.n_Code)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.g_Network.ResumeLayout(false);
            this.g_Network.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() 
        {
            Application.Run(new Form1());
            // End of Application 
        }

        /// <summary>
        /// Each command opens its own TCP connection to port 42, and the reply is read until the
        /// board closes that connection, so a reply is complete only once Receive returns 0. After
        /// one failure, socketError makes every later call return an empty string without touching
        /// the network. It stays that way until b_About_Click or an edit of the address clears it.
        /// </summary>
        private string socketComm(string sendDataString)
        {
            int bytes = 0; // Number of Bytes Received
            int port = 42;
            // Every command is terminated with CR LF before encoding, so callers pass the bare
            // command text.
            string sndString = sendDataString + "\r\n";
            Byte[] bytesReceived = new Byte[256]; // TCP/IP Recieve Return Array
            string AckString = "";
            sndString.PadRight(256, ' ');
            // ASCII encoding turns any non-ASCII character in the command into '?'.
            Byte[] sendData = System.Text.Encoding.ASCII.GetBytes(sndString);

            // This is set even when the command is skipped. Form1_Closing uses it to decide
            // whether to send its last command.
            dataWritten = true;
            if (!socketError)
            {
                Socket socket1 = null;
                try
                {
                    // Parsing happens inside the try, so an address that is not a valid IP sets
                    // socketError like a failed connection.
                    IPAddress ipAddr = IPAddress.Parse(IPText.Text);
                    IPEndPoint endPt = new IPEndPoint(ipAddr, port);
                    // Start of Socket comm
                    socket1 = new Socket(endPt.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    socket1.Connect(endPt);
                    socket1.Send(sendData, sendData.Length, SocketFlags.None);

                    do
                    {
                        // Each call reads at most 256 bytes, so a longer reply arrives over
                        // several passes and is joined in order.
                        bytes = socket1.Receive(bytesReceived, bytesReceived.Length, SocketFlags.Partial);
                        AckString += System.Text.Encoding.ASCII.GetString(bytesReceived, 0, bytes);
                    }
                    while (bytes > 0); //-------------------> end of loop when bytes = 0

                    socket1.Close();

                } // End of Socket
                catch (Exception)
                {
                    if (socket1 != null) socket1.Close();
                    // The dialog appears once per failure; later calls stay silent because the
                    // flag set next skips the network.
                    MessageBox.Show("Socket Error \n Make sure device is connected and on", "Network Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    socketError = true;

                }
            } // End of if socket error

            // If the failure happens partway through receiving, the text gathered before the
            // exception is still returned.
            return AckString;

        }

        /// <summary>
        /// Sends the selected code for the selected register, choosing one of four command formats
        /// from the device's mode column and key, then refreshes every reading. For a ProgEnable of
        /// 5, key 2 and code 9 the KR branch sends "KR00000001000200010005000100090000E".
        /// </summary>
        private void b_Write_Click(object sender, System.EventArgs e)
        {
            string sndString = "";
            // Blow uses 1 in the same position, so 0 here marks the command as a write.
            int programIndex = 0;
            if (!powerOn)
            {
                // This takes the full power-on path, which reads the measurements (and the
                // firmware on first use) before the write is sent.
                b_PowerOn_Click(this, e);
            }
            // Column 1 of dutList is "0" for plain devices, "256" after EdgeLogic, or the
            // ProgEnable value. Convert.ToString turns an unset entry into "", which falls through
            // to the key test.
            if (String.Compare(Convert.ToString(dutList.GetValue(s_Dev.Value, 1)), "0") == 0)
            {
                // Key 3 and code 12 give "KN0003001200E".
                sndString = System.String.Format("KN{0:0000}{1:0000}{2:0}0E", Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 4)), Convert.ToInt16(n_Code.Value), programIndex);
            }
            else if (String.Compare(Convert.ToString(dutList.GetValue(s_Dev.Value, 1)), "256") == 0)
            {
                // EdgeLogic format with the leading field fixed at 1 and a trailing 1: key 3 and
                // code 12 give "KL00010003001201E".
                sndString = System.String.Format("KL{0:0000}{1:0000}{2:0000}{3:0}1E", 1, Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 4)), Convert.ToInt16(n_Code.Value), programIndex);
            }
            else if (Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 4)) > 0)
            {
                // These are the same two commands that Power Off and Power On send, so the device
                // is power-cycled before the KR command.
                socketComm("WV0E");
                socketComm("WV1E");
                // The ProgEnable value is parsed as a number here, so this branch needs a numeric
                // ProgEnable entry.
                sndString = System.String.Format("KR00000001{0:0000}0001{1:0000}0001{2:0000}0000E", Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 4)), Convert.ToInt16(dutList.GetValue(s_Dev.Value, 1)), Convert.ToInt16(n_Code.Value));

            }
            else
            {
                // Rows with neither mode and a key of 0 use the constant register field 0008.
                sndString = System.String.Format("KN0008{0:0000}{1:0}0E", Convert.ToInt16(n_Code.Value), programIndex);

            }

            // The reply is discarded; the outcome is judged from the readings that follow.
            socketComm(sndString);


            // The same EventArgs is passed on, so the read behaves as if the Read button had been
            // pressed.
            b_Read_Click(this, e);

        }

        private void b_PowerOff_Click(object sender, System.EventArgs e)
        {
            socketComm("WV0E");
            // The readings are taken after the supply command, so the boxes show the unpowered
            // state. powerOn is cleared even if socketError skipped the command.
            b_Read_Click(this, e);
            powerOn = false;
        }

        /// <summary>
        /// Reads Vcc and Vout, optionally replaces them with a derived Icc estimate or a
        /// ratiometric Vout, always re-reads the firmware, and reads frequency and duty cycle only
        /// when Read PWM is checked. Many handlers end here to refresh the display.
        /// </summary>
        private void b_Read_Click(object sender, System.EventArgs e)
        {
            String returnString;

            returnString = socketComm("RVE");
            t_Vcc.Text = returnString.Trim();

            returnString = socketComm("ROE");
            t_Vout.Text = returnString.Trim();

            // The socketError test skips the arithmetic after a failed link, when both boxes would
            // hold empty strings.
            if (c_Icc.Checked && !socketError)
            {
                // Icc takes precedence over ratiometric scaling when both are checked. The
                // estimate is the difference between the two readings times 100: 5.00 and 4.98
                // give 2. Both replies must parse as numbers in the current culture.
                t_Icc.Text = Convert.ToString((Convert.ToDouble(t_Vcc.Text) - Convert.ToDouble(t_Vout.Text)) * 100);
                // After the estimate, the Vout box shows "None" instead of the reading.
                t_Vout.Text = "None";
            }

            else if (c_Scale.Checked && !socketError)
            {
                // Vout is normalised to a 5 V supply: Vout 2.45 at Vcc 4.90 shows 2.5, and Vcc is
                // then shown as the nominal 5.0000.
                t_Vout.Text = Convert.ToString(Convert.ToDouble(t_Vout.Text) * 5 / Convert.ToDouble(t_Vcc.Text));
                // The division is in double, so a Vcc reading of 0 gives an infinite or NaN result
                // rather than an exception.
                t_Vcc.Text = "5.0000";
            }

            // Unlike b_PowerOn_Click, this queries the firmware on every read.
            returnString = socketComm("HE");
            t_Firware.Text = returnString.Trim();

            if (cb_PWM.Checked)
            {
                // These boxes are enabled only while the box is checked, through
                // cb_PWM_CheckedChanged.
                returnString = socketComm("RFE");
                t_Freq.Text = returnString.Trim();

                returnString = socketComm("RDE");
                t_DutyCycle.Text = returnString.Trim();
            }
        }

        private void b_PowerOn_Click(object sender, System.EventArgs e)
        {
            string returnString;

            // The firmware version is requested only on the first power-on of the session.
            if (!firmwareRead)
            {
                // On the first power-on the firmware is queried here and again by the b_Read_Click
                // call that follows.
                returnString = socketComm("HE");
                t_Firware.Text = returnString.Trim();
                firmwareRead = true;

            }

            // The reply is discarded; the boxes are filled by the read that follows.
            returnString = socketComm("WV1E");

            b_Read_Click(this, e);

            // Set after the read, whether or not the commands reached the device.
            powerOn = true;

        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
            // 50 devices by 30 registers matches s_Dev.Maximum 49 and s_Reg.Maximum 29. Register
            // fields are 0 temp max, 1 temp min, 2 mask, 3 accumulated blown value, 4 key and 5
            // type (1 = Lock).
            dutList = Array.CreateInstance(typeof(String), 50, 2);
            regList = Array.CreateInstance(typeof(String), 50, 30);
            regValList = Array.CreateInstance(typeof(Int32), 50, 30, 7); // Temp Max, Temp Min, Mask, Current Val, Key, type

            dutList.Initialize();
            powerOn = false;
            firmwareRead = false;
            socketError = false;
            dataWritten = false;

            regList.Initialize();
            regValList.Initialize();

            // Row 0 is the built-in Generic device. The configuration file starts at row 1, since
            // cur_Dut is incremented before its first use.
            dutList.SetValue("Generic", 0, 0);
            dutList.SetValue("0", 0, 1);
            t_Dev.Text = Convert.ToString(dutList.GetValue(0, 0));
            t_Dev.Refresh();

            // Only the Generic row gets keys equal to the slot index. Configured rows keep key 0
            // unless a RegisterKey line sets one.
            Init_regList(0);
            // This must follow the row 0 setup, since the parser writes configured devices from
            // row 1 on.
            Load_DeviceCfg();

            this.Refresh();
        }

        /// <summary>
        /// This fills registers 0 to 19 of one device row with a key equal to the index and the
        /// full mask 4095. Slots 20 to 29 stay null, so s_Reg_ValueChanged ends the list at 20.
        /// </summary>
        private void Init_regList(int cur_Dut)
        {
            Int32 i;

            for (i = 0; i < 20; i++)
            {
                string my_string = String.Format("Key {0}", i);
                regList.SetValue(my_string, cur_Dut, i);

                regValList.SetValue(0, cur_Dut, i, 0); // Temp Max
                regValList.SetValue(0, cur_Dut, i, 1); // Temp Min
                // 4095 matches the widest n_Code range in s_Reg_ValueChanged and has bit 0 set, so
                // Generic registers get the range 0 to 4095 instead of a pinned code.
                regValList.SetValue(4095, cur_Dut, i, 2);  // Mask
                regValList.SetValue(0, cur_Dut, i, 3); // Cur Value
                // The key equals the slot, so "Key 3" is sent as 0003 in the KN command.
                regValList.SetValue(Convert.ToInt16(i), cur_Dut, i, 4); // Key
                regValList.SetValue(0, cur_Dut, i, 5); // Type

            }
        }

        private void b_inc_Click(object sender, System.EventArgs e)
        {
            // Steps stay within the range set by s_Reg_ValueChanged, and each step is written at
            // once.
            if (n_Code.Value < n_Code.Maximum)
            {
                // When Value already equals Maximum nothing is sent. Each step runs the full write
                // path, including power-on if needed and a complete read.
                n_Code.Value++;
                b_Write_Click(this, e);
            }
        }

        /// <summary>
        /// Parses device.cfg as keyword and value tokens inside DeviceType to DeviceEnd blocks,
        /// with RegisterName to RegisterEnd sub-blocks inside them. Each line is tested against
        /// every keyword in turn, and the comparisons are case-sensitive. A keyword that needs a
        /// value but has none, or a RegisterKey or RegisterMask value that is not a number from 0
        /// to 65535, throws out of this method.
        /// </summary>
        private void Load_DeviceCfg()
        {
            // Starts at the Generic row, so the first DeviceType moves to row 1.
            Int16 cur_Dut = 0;
            Int16 ctr_Reg = 0;
            Boolean devFound = false;
            Boolean regFound = false;

            string sLine;
            // Slash and semicolon are separators too, so a line such as "// note" reduces to its
            // words and is ignored unless its first word is a keyword.
            string chopString = " \t/;=";
            char[] charSeparators = chopString.ToCharArray();
            string[] str_fields = null;
            // The copy next to the executable wins; the install path is only a fallback.
            string filename = Application.StartupPath + "\\device.cfg";

            if (!System.IO.File.Exists(filename))
            {
                // If neither path exists, the else branch below reports the missing file and only
                // the Generic row is available.
                filename = "C:\\Program Files\\Sensor Evaluation Kit\\device.cfg";
            }
            if (System.IO.File.Exists(filename))
            {
                System.IO.StreamReader objReader = System.IO.File.OpenText(filename);
                while ((sLine = objReader.ReadLine()) != null)
                {
                    // Leading separators are stripped so that field 0 is always the keyword, even
                    // on indented lines.
                    sLine = sLine.TrimStart(charSeparators);
                    // Consecutive separators yield no empty fields, so "RegisterKey=5" and
                    // "RegisterKey = 5" both split to {"RegisterKey","5"}.
                    str_fields = sLine.Split(charSeparators, StringSplitOptions.RemoveEmptyEntries);

                    if (str_fields.Length > 0)
                    {
                        // A DeviceType line opens the next device row. A second one before
                        // DeviceEnd is ignored.
                        if (!devFound && String.Compare(str_fields[0], "DeviceType") == 0)
                        {
                            devFound = true;
                            cur_Dut++;
                            ctr_Reg = 0;
                        }
                    }



                    if (str_fields.Length > 0)
                    {
                        if (devFound)
                        {
                            // DeviceName resets the mode column to "0", so EdgeLogic or ProgEnable
                            // must come after it in the block to take effect.
                            if (String.Compare(str_fields[0], "DeviceName") == 0)
                            {
                                // Spaces split tokens, so only the first word of a multi-word
                                // device name is kept. A block with no DeviceName leaves a null
                                // name, which s_Dev_Scroll turns into the end marker.
                                dutList.SetValue(str_fields[1], cur_Dut, 0);
                                dutList.SetValue("0", cur_Dut, 1);
                            }
                            if (String.Compare(str_fields[0], "EdgeLogic") == 0)
                            {
                                // The value after EdgeLogic, if any, is not read.
                                dutList.SetValue("256", cur_Dut, 1);
                            }
                            if (String.Compare(str_fields[0], "ProgEnable") == 0)
                            {
                                // The raw token is stored, so a ProgEnable of 0 or 256 matches the
                                // plain or EdgeLogic tests in the handlers before the KR branch is
                                // reached.
                                dutList.SetValue(str_fields[1], cur_Dut, 1);
                            }
                        }
                    }


                    if (str_fields.Length > 0)
                    {
                        // Only one register is open at a time, and further RegisterName lines are
                        // ignored until RegisterEnd. A two-token name is kept joined by one space;
                        // any further tokens are dropped.
                        if (devFound && !regFound && String.Compare(str_fields[0], "RegisterName") == 0)
                        {
                            regFound = true;
                            if (str_fields.Length > 2)
                            {
                                // "RegisterName = Coarse Gain Trim" is stored as "Coarse Gain".
                                regList.SetValue(str_fields[1] + " " + str_fields[2], cur_Dut, ctr_Reg);
                            }
                            else
                            {
                                regList.SetValue(str_fields[1], cur_Dut, ctr_Reg);
                            }

                            // Key and type are not reset here. They keep what the row already
                            // held, which is 0 for every row past Generic.
                            regValList.SetValue(0, cur_Dut, ctr_Reg, 0); // Temp Max
                            regValList.SetValue(0, cur_Dut, ctr_Reg, 1); // Temp Min
                            // The mask stays 0 until a RegisterMask line sets it, and with bit 0
                            // clear s_Reg_ValueChanged then pins n_Code at 0.
                            regValList.SetValue(0, cur_Dut, ctr_Reg, 2);  // Mask
                            regValList.SetValue(0, cur_Dut, ctr_Reg, 3); // Cur Value
                        }
                    }

                    if (str_fields.Length > 0)
                    {
                        if (regFound && String.Compare(str_fields[0], "RegisterKey") == 0)
                        {
                            regValList.SetValue(Convert.ToUInt16(str_fields[1]), cur_Dut, ctr_Reg, 4);
                        }
                    }
                    if (str_fields.Length > 0)
                    {
                        if (regFound && String.Compare(str_fields[0], "RegisterMask") == 0)
                        {
                            regValList.SetValue(Convert.ToUInt16(str_fields[1]), cur_Dut, ctr_Reg, 2);
                        }
                    }
                    if (str_fields.Length > 0)
                    {
                        // Lock is the only register type recognised.
                        if (regFound && String.Compare(str_fields[0], "RegisterType") == 0 && String.Compare(str_fields[1], "Lock") == 0)
                        {
                            // Any other RegisterType value leaves field 5 unchanged.
                            regValList.SetValue(1, cur_Dut, ctr_Reg, 5);
                        }
                    }

                    if (str_fields.Length > 0)
                    {
                        // Each RegisterEnd advances the register slot. More than 30 registers per
                        // device, or more than 49 devices, fall outside the arrays.
                        if (regFound && String.Compare(str_fields[0], "RegisterEnd") == 0)
                        {
                            regFound = false;
                            // Register names and fields of the next register go to the next slot.
                            ctr_Reg++;
                        }
                    }


                    if (str_fields.Length > 0)
                    {
                        if (devFound && String.Compare(str_fields[0], "DeviceEnd") == 0)
                        {
                            // The next DeviceType line after this opens a new row.
                            devFound = false;
                        }
                    }

                }
                objReader.Close();


            }
            else
            {
                MessageBox.Show("Missing DEVICE.CFG file", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }



        }

        private void s_Dev_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // The first empty device row becomes the end marker and caps the scroll bar, so later
            // scrolls stop there.
            if ((dutList.GetValue(s_Dev.Value, 0) == null) && (s_Dev.Value > s_Dev.Minimum))
            {
                // LargeChange is 1, so the scroll bar's Value can reach this new Maximum itself.
                s_Dev.Maximum = s_Dev.Value;
                dutList.SetValue("End of List", s_Dev.Value, 0);
            }
            t_Dev.Text = Convert.ToString(dutList.GetValue(s_Dev.Value, 0));
            t_Dev.Refresh();

            // A row whose register 0 is null shows an empty register name here.
            t_Reg.Text = Convert.ToString(regList.GetValue(s_Dev.Value, 0));
            t_Reg.Refresh();
            // Setting Value to 0 raises ValueChanged only if the value changed, so the handler is
            // called explicitly to reload the register view.
            s_Reg.Value = 0;
            // Restoring 29 removes a cap left from the previous device, so that device's register
            // end is found again by s_Reg_ValueChanged.
            s_Reg.Maximum = 29;
            s_Reg.Refresh();
            s_Reg_ValueChanged(this, e);
            // This replaces the stored value just loaded by s_Reg_ValueChanged with the lower
            // bound of the range.
            n_Code.Value = n_Code.Minimum;
            n_Code.Refresh();

        }

        private void b_Blow_Click(object sender, System.EventArgs e)
        {
            DialogResult dialogResult;
            string sndString = "";
            // 1 selects the blow form of each command, where b_Write_Click uses 0.
            int programIndex = 1;
            int tmpVal = 0;

            dialogResult = MessageBox.Show("Are you sure you would like to Blow bits? \nThis change will the device permanently.", "Device Trim", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (dialogResult == DialogResult.Yes)
            {
                // Bits are only ever added to the stored value: stored 5 and code 2 give 7. The
                // command itself still carries n_Code alone.
                tmpVal = Convert.ToInt16(n_Code.Value) | Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 3));
                // The accumulated value is stored before sending, so it is updated even when
                // socketError skips the command.
                regValList.SetValue(tmpVal, s_Dev.Value, s_Reg.Value, 3);
                if (String.Compare(Convert.ToString(dutList.GetValue(s_Dev.Value, 1)), "0") == 0)
                {
                    // programIndex is 1 here and 0 in b_Write_Click. In this format that digit is
                    // the only difference between a write and a blow.
                    sndString = System.String.Format("KN{0:0000}{1:0000}{2:0}0E", Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 4)), Convert.ToInt16(n_Code.Value), programIndex);
                }
                else if (String.Compare(Convert.ToString(dutList.GetValue(s_Dev.Value, 1)), "256") == 0)
                {
                    // Registers marked Lock in the configuration are sent with 3 and a constant
                    // code of 1, instead of 2 and n_Code.
                    if (Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 5)) != 1)
                    {
                        // Key 4 and code 6 give "KL00020004000610E".
                        sndString = System.String.Format("KL{0:0000}{1:0000}{2:0000}{3:0}0E", 2, Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 4)), Convert.ToInt16(n_Code.Value), programIndex);
                    }
                    else
                    {
                        // Key 4 gives "KL00030004000110E".
                        sndString = System.String.Format("KL{0:0000}{1:0000}{2:0000}{3:0}0E", 3, Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 4)), 1, programIndex);
                    }
                }

                else
                {
                    // In this branch a positive key first runs a fixed KR sequence with its own
                    // high pulse, and KN0008 is still sent afterwards.
                    if (Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 4)) > 0)
                    {
                        socketComm("WV0E");
                        socketComm("WV1E");
                        // Unlike b_Write_Click, every value in this KR command is constant rather
                        // than taken from the selected register.
                        sndString = System.String.Format("KR000000010002000100080001E");
                        socketComm(sndString);
                        socketComm("WO2E");
                        socketComm("WO0E");
                        socketComm("WV0E");

                    }

                    // Code 6 gives "KN0008000610E".
                    sndString = System.String.Format("KN0008{0:0000}{1:0}0E", Convert.ToInt16(n_Code.Value), programIndex);

                }



                // In the KR path this KN0008 command goes out after the supply was switched off
                // with WV0E.
                socketComm(sndString);

            }

            // This runs whether or not the user confirmed, so a declined blow still cycles the
            // supply and refreshes the readings.
            socketComm("WV0E");
            socketComm("WV1E");
            b_Read_Click(this, e);

        }

        private void cb_PWM_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only the boxes' enabled state changes here; b_Read_Click decides whether to read
            // from the Checked state itself.
            if (cb_PWM.Checked)
            {
                t_Freq.Enabled = true;
                t_DutyCycle.Enabled = true;
            }
            else
            {
                t_Freq.Enabled = false;
                t_DutyCycle.Enabled = false;
            }

        }

        /// <summary>
        /// Finds the device's Lock register and sends a lock command after confirmation. Plain
        /// devices use that register's slot index and mask, and other modes use a constant KL word.
        /// An odd slot index switches to the KN form with programIndex 0 and a high pulse.
        /// </summary>
        private void b_Lock_Click(object sender, System.EventArgs e)
        {
            DialogResult dialogResult;
            string sndString = "";
            int programIndex = 1;
            int ctr_Lock = 0;
            // If no register is marked Lock, regLock stays 0 and programIndex stays 1, so slot 0
            // is used.
            int regLock = 0;

            // The last Lock register found is the one used. A Lock at any odd index selects the
            // second branch through programIndex 0.
            while (ctr_Lock < s_Reg.Maximum)
            {
                // The scan covers slots 0 up to but not including s_Reg.Maximum, which
                // s_Reg_ValueChanged may have lowered to the device's end marker.
                if (Convert.ToInt16(regValList.GetValue(s_Dev.Value, ctr_Lock, 5)) == 1)
                {
                    regLock = ctr_Lock;
                    if ((regLock & 1) == 1)
                    {
                        programIndex = 0;
                    }
                }
                ctr_Lock++;
            }



            dialogResult = MessageBox.Show("Are you sure you would like to Blow bits? \nThis change will the device permanently.", "Device Trim", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (dialogResult == DialogResult.Yes)
            {
                if (programIndex > 0)
                {

                    if (String.Compare(Convert.ToString(dutList.GetValue(s_Dev.Value, 1)), "0") == 0)
                    {

                        // The register's mask is sent as the code, not n_Code.
                        sndString = System.String.Format("KN{0:0000}{1:0000}{2:0}0E", regLock, Convert.ToInt16(regValList.GetValue(s_Dev.Value, regLock, 2)), programIndex);
                        socketComm(sndString);


                    }
                    else
                    {
                        // Always "KL00000003000110E", whatever register was found.
                        sndString = System.String.Format("KL{0:0000}{1:0000}{2:0000}{3:0}0E", 0, 3, 1, programIndex);
                        socketComm(sndString);
                    }
                }
                else
                {

                    // The same KN form is sent with programIndex 0 and is followed by the pulse
                    // pair.
                    sndString = System.String.Format("KN{0:0000}{1:0000}{2:0}0E", regLock, Convert.ToInt16(regValList.GetValue(s_Dev.Value, regLock, 2)), programIndex);
                    socketComm(sndString);

                    socketComm("WO2E");
                    socketComm("WO0E");
                }

                // Only reached on Yes. It switches the supply off, refreshes the readings and
                // clears powerOn.
                b_PowerOff_Click(this, e);
            }
        }

        private void b_New_Click(object sender, System.EventArgs e)
        {
            int ctr_Dev;
            int ctr_Reg;

            // Only the accumulated blown values are cleared. Nothing reaches the device apart from
            // the supply cycle.
            for (ctr_Dev = 0; ctr_Dev < 50; ctr_Dev++)
            {
                for (ctr_Reg = 0; ctr_Reg < 30; ctr_Reg++)
                {
                    regValList.SetValue(0, ctr_Dev, ctr_Reg, 3); // Cur Value
                }
            }
            // n_Code goes to the current register's lower bound rather than the cleared stored
            // value.
            n_Code.Value = n_Code.Minimum;
            socketComm("WV0E");
            socketComm("WV1E");

            b_Read_Click(this, e);

        }

        private void b_About_Click(object sender, System.EventArgs e)
        {
            // Apart from editing the address, this is the only place that re-enables communication
            // after a socket error.
            socketError = false;
            MessageBox.Show(" ASEK-02 Desktop Utility \n SWRev: 08.02.01c", "About", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void b_High_Click(object sender, System.EventArgs e)
        {
            // Clock off follows at once, the same pair that follows the KR word in b_Blow_Click.
            socketComm("WO2E");
            socketComm("WO0E");
        }

        /// <summary>
        /// Loads the selected register into the view. s_Dev_Scroll calls it directly as well, so it
        /// runs after a device change even when s_Reg.Value was already 0.
        /// </summary>
        private void s_Reg_ValueChanged(object sender, System.EventArgs e)
        {
            // The same end marker is used for registers. Index 0 and the current last slot are
            // never marked.
            if ((regList.GetValue(s_Dev.Value, s_Reg.Value) == null) && (s_Reg.Value > s_Reg.Minimum) && (s_Reg.Value < s_Reg.Maximum))
            {
                regList.SetValue("End of List", s_Dev.Value, s_Reg.Value);
                // Later scrolls stop at this slot until s_Dev_Scroll restores the maximum to 29.
                s_Reg.Maximum = s_Reg.Value;
            }


            // The range is widened first so that loading the stored value cannot fall outside
            // limits left over from the previous register.
            n_Code.Minimum = 0;
            // 4095 is the largest twelve-bit value and matches the Generic mask.
            n_Code.Maximum = 4095;
            t_Reg.Text = Convert.ToString(regList.GetValue(s_Dev.Value, s_Reg.Value));
            n_Code.Value = Convert.ToDecimal(regValList.GetValue(s_Dev.Value, s_Reg.Value, 3));
            // If the stored value exceeds the mask, NumericUpDown lowers Value to the new Maximum.
            n_Code.Maximum = Convert.ToDecimal(regValList.GetValue(s_Dev.Value, s_Reg.Value, 2));
            // With bit 0 of the mask clear, the minimum, maximum and value all equal the mask, so
            // only that one code can be chosen: a mask of 8 pins the code at 8. Otherwise the
            // range runs from temp min to the mask.
            if ((Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 2)) & 1) != 1)
            {
                n_Code.Minimum = Convert.ToDecimal(regValList.GetValue(s_Dev.Value, s_Reg.Value, 2));
                n_Code.Value = Convert.ToDecimal(regValList.GetValue(s_Dev.Value, s_Reg.Value, 2));

            }
            else
            {
                // Temp min is set to 0 by both Init_regList and Load_DeviceCfg, so rows filled by
                // them get a lower bound of 0.
                n_Code.Minimum = Convert.ToDecimal(regValList.GetValue(s_Dev.Value, s_Reg.Value, 1));

            }

            t_Reg.Refresh();
            n_Code.Refresh();

        }

        private void c_Icc_CheckedChanged(object sender, System.EventArgs e)
        {
            if (c_Icc.Checked)
            {
                MessageBox.Show("This setting requires switched board. (85-0329-102) \nReadings are not calibrated.", "Notice!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // The notice is shown each time the box is checked, not just once.
                t_Icc.Enabled = true;
            }

            else
            {
                t_Icc.Enabled = false;
            }
        }

        private void IPText_TextChanged(object sender, System.EventArgs e)
        {
            // Any edit, even one that leaves an invalid address, clears the flag, so the next
            // command retries and reports again.
            socketError = false;
        }

        /// <summary>
        /// Sends a KN command with the trailing digit 1 and then reads like b_Read_Click, but
        /// without the firmware query. Key 3 and code 12 give "KN0003001201E".
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            String returnString;

            string sndString = "";
            string typeString = "N";
            int programIndex = 0;
            if (!powerOn)
            {
                this.b_PowerOn_Click(this, e);
            }
            // For any mode other than "0", sndString stays empty and socketComm sends only CR LF.
            if (String.Compare(Convert.ToString(dutList.GetValue(s_Dev.Value, 1)), "0") == 0)
            {
                sndString = System.String.Format("K{0}{1:0000}{2:0000}{3:0}1E", typeString, Convert.ToInt16(regValList.GetValue(s_Dev.Value, s_Reg.Value, 4)), Convert.ToInt16(n_Code.Value), programIndex);
            }

            returnString = socketComm(sndString);

            returnString = socketComm("RVE");
            t_Vcc.Text = returnString.Trim();

            returnString = socketComm("ROE");
            t_Vout.Text = returnString.Trim();

            if (c_Icc.Checked && !socketError)
            {
                t_Icc.Text = Convert.ToString((Convert.ToDouble(t_Vcc.Text) - Convert.ToDouble(t_Vout.Text)) * 100);
                t_Vout.Text = "None";
            }

            else if (c_Scale.Checked && !socketError)
            {
                t_Vout.Text = Convert.ToString(Convert.ToDouble(t_Vout.Text) * 5 / Convert.ToDouble(t_Vcc.Text));
                t_Vcc.Text = "5.0000";
            }



            if (cb_PWM.Checked)
            {
                returnString = socketComm("RFE");
                t_Freq.Text = returnString.Trim();

                returnString = socketComm("RDE");
                t_DutyCycle.Text = returnString.Trim();
            }
        }

        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The command is sent only if a command was attempted and the link has not failed.
            if (dataWritten & !socketError)
            {
                // The reply is ignored and e.Cancel is left alone, so closing always goes ahead.
                socketComm("WO0E");
            }
        }

        private void b_dec_Click(object sender, System.EventArgs e)
        {
            // When bit 0 of the mask is clear, Minimum, Maximum and Value are all equal, so
            // neither Dec nor Inc sends anything.
            if (n_Code.Value > n_Code.Minimum)
            {
                n_Code.Value--;
                b_Write_Click(this, e);

            }
        }
    }
}
