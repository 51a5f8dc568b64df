/*
 * Drives a sensor programming unit over TCP from a small Windows form. Each button sends one or
 * more short ASCII commands and shows the replies in the Vcc, Vout and firmware boxes. Every
 * command goes through socketComm, which opens a new connection to the address in the IP box,
 * sends the command and reads until the peer closes. The three spinners hold the values to
 * program: Write sends them as one word, Blow burns them bit by bit through fuseBlow, and Lock
 * writes a fixed word. A failed connection sets socketError, which stops all later commands until
 * the IP text changes or About is pressed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;

namespace ASEK_02_136X_Programming
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
		/// <summary>
		/// Set after the first Power On has read the firmware reply with "HE", so later power-ons
		/// skip that read; cleared on form load.
		/// </summary>
		public bool firmwareRead;
		/// <summary>
		/// Once true, socketComm sends nothing and returns an empty string, so a dead link gives
		/// one error box instead of one per command. It is cleared by form load, by editing the IP
		/// box and by the About button.
		/// </summary>
		public bool socketError;
		private System.Windows.Forms.Button b_PowerOn;
        private System.Windows.Forms.Button b_PowerOff;
		private System.Windows.Forms.TextBox t_Vcc;
		private System.Windows.Forms.TextBox t_Vout;
		private System.Windows.Forms.Button b_Write;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox t_Firware;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox IPText;
        private System.Windows.Forms.GroupBox g_Network;
		private System.Windows.Forms.Button b_inc;
		private System.Windows.Forms.Button b_About;
		private System.Windows.Forms.Button b_High;
		private System.Windows.Forms.Button b_Blow;
		private System.Windows.Forms.Button b_Lock;
		private System.Windows.Forms.Button b_Reset;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown n_Sense;
        private System.Windows.Forms.NumericUpDown n_QvoC;
		private System.Windows.Forms.NumericUpDown n_QvoF;
		private System.Windows.Forms.Button b_Read;
		
		/// <summary>
		/// Designer container for non-control components; it stays null here, so Dispose has
		/// nothing extra to release.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		public Form1()
        {
            InitializeComponent();
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Disposes the container only when called with disposing true, then lets the base form
		/// release its controls.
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

		/// <summary>
		/// Sets the spinner ranges as well as the layout: sensitivity and Qvo fine go from 0 to
		/// 255, and Qvo coarse only from 0 to 1.
		/// </summary>
		private void InitializeComponent()
		{
            this.b_PowerOn = new System.Windows.Forms.Button();
            this.b_PowerOff = new System.Windows.Forms.Button();
            this.t_Vcc = new System.Windows.Forms.TextBox();
            this.t_Vout = new System.Windows.Forms.TextBox();
            this.b_Write = new System.Windows.Forms.Button();
            this.b_inc = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.t_Firware = new System.Windows.Forms.TextBox();
            this.g_Network = new System.Windows.Forms.GroupBox();
            this.b_About = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.IPText = new System.Windows.Forms.TextBox();
            this.b_High = new System.Windows.Forms.Button();
            this.b_Blow = new System.Windows.Forms.Button();
            this.b_Lock = new System.Windows.Forms.Button();
            this.b_Reset = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.n_Sense = new System.Windows.Forms.NumericUpDown();
            this.n_QvoC = new System.Windows.Forms.NumericUpDown();
            this.n_QvoF = new System.Windows.Forms.NumericUpDown();
            this.b_Read = new System.Windows.Forms.Button();
            this.g_Network.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.n_Sense)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.n_QvoC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.n_QvoF)).BeginInit();
            this.SuspendLayout();
            // 
            // b_PowerOn
            // 
            this.b_PowerOn.Location = new System.Drawing.Point(8, 168);
            this.b_PowerOn.Name = "b_PowerOn";
            this.b_PowerOn.Size = new System.Drawing.Size(104, 24);
            this.b_PowerOn.TabIndex = 3;
            this.b_PowerOn.Text = "Power On";
            this.b_PowerOn.Click += new System.EventHandler(this.b_PowerOn_Click);
            // 
            // b_PowerOff
            // 
            this.b_PowerOff.Location = new System.Drawing.Point(120, 168);
            this.b_PowerOff.Name = "b_PowerOff";
            this.b_PowerOff.Size = new System.Drawing.Size(104, 24);
            this.b_PowerOff.TabIndex = 4;
            this.b_PowerOff.Text = "Power Off";
            this.b_PowerOff.Click += new System.EventHandler(this.b_PowerOff_Click);
            // 
            // t_Vcc
            // 
            this.t_Vcc.Location = new System.Drawing.Point(80, 104);
            this.t_Vcc.Name = "t_Vcc";
            this.t_Vcc.Size = new System.Drawing.Size(64, 20);
            this.t_Vcc.TabIndex = 6;
            this.t_Vcc.Text = "";
            this.t_Vcc.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // t_Vout
            // 
            this.t_Vout.Location = new System.Drawing.Point(80, 136);
            this.t_Vout.Name = "t_Vout";
            this.t_Vout.Size = new System.Drawing.Size(64, 20);
            this.t_Vout.TabIndex = 7;
            this.t_Vout.Text = "";
            this.t_Vout.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // b_Write
            // 
            this.b_Write.Location = new System.Drawing.Point(152, 8);
            this.b_Write.Name = "b_Write";
            this.b_Write.Size = new System.Drawing.Size(72, 24);
            this.b_Write.TabIndex = 19;
            this.b_Write.Text = "Write";
            this.b_Write.Click += new System.EventHandler(this.b_Write_Click);
            // 
            // b_inc
            // 
            this.b_inc.Location = new System.Drawing.Point(8, 200);
            this.b_inc.Name = "b_inc";
            this.b_inc.Size = new System.Drawing.Size(104, 24);
            this.b_inc.TabIndex = 21;
            this.b_inc.Text = "Mid Pulse";
            this.b_inc.Click += new System.EventHandler(this.b_inc_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 104);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(64, 16);
            this.label4.TabIndex = 21;
            this.label4.Text = "Vcc";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 136);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(64, 16);
            this.label5.TabIndex = 22;
            this.label5.Text = "Vout";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // t_Firware
            // 
            this.t_Firware.Location = new System.Drawing.Point(128, 48);
            this.t_Firware.Name = "t_Firware";
            this.t_Firware.Size = new System.Drawing.Size(80, 20);
            this.t_Firware.TabIndex = 25;
            this.t_Firware.Text = "";
            this.t_Firware.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // g_Network
            // 
            this.g_Network.Controls.Add(this.b_About);
            this.g_Network.Controls.Add(this.label9);
            this.g_Network.Controls.Add(this.IPText);
            this.g_Network.Controls.Add(this.t_Firware);
            this.g_Network.Location = new System.Drawing.Point(8, 232);
            this.g_Network.Name = "g_Network";
            this.g_Network.Size = new System.Drawing.Size(216, 80);
            this.g_Network.TabIndex = 26;
            this.g_Network.TabStop = false;
            this.g_Network.Text = "Setup";
            // 
            // b_About
            // 
            this.b_About.Location = new System.Drawing.Point(128, 16);
            this.b_About.Name = "b_About";
            this.b_About.Size = new System.Drawing.Size(80, 24);
            this.b_About.TabIndex = 35;
            this.b_About.Text = "About";
            this.b_About.Click += new System.EventHandler(this.b_About_Click);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 16);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(112, 24);
            this.label9.TabIndex = 25;
            this.label9.Text = "IP Address";
            this.label9.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // IPText
            // 
            this.IPText.Location = new System.Drawing.Point(8, 48);
            this.IPText.Name = "IPText";
            this.IPText.Size = new System.Drawing.Size(112, 20);
            this.IPText.TabIndex = 23;
            this.IPText.Text = "192.1.2.3";
            this.IPText.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.IPText.TextChanged += new System.EventHandler(this.IPText_TextChanged);
            // 
            // b_High
            // 
            this.b_High.Location = new System.Drawing.Point(120, 200);
            this.b_High.Name = "b_High";
            this.b_High.Size = new System.Drawing.Size(104, 24);
            this.b_High.TabIndex = 35;
            this.b_High.Text = "High Pulse";
            this.b_High.Click += new System.EventHandler(this.b_High_Click);
            // 
            // b_Blow
            // 
            this.b_Blow.Location = new System.Drawing.Point(152, 40);
            this.b_Blow.Name = "b_Blow";
            this.b_Blow.Size = new System.Drawing.Size(72, 24);
            this.b_Blow.TabIndex = 44;
            this.b_Blow.Text = "Blow";
            this.b_Blow.Click += new System.EventHandler(this.b_Blow_Click);
            // 
            // b_Lock
            // 
            this.b_Lock.Location = new System.Drawing.Point(152, 72);
            this.b_Lock.Name = "b_Lock";
            this.b_Lock.Size = new System.Drawing.Size(72, 24);
            this.b_Lock.TabIndex = 45;
            this.b_Lock.Text = "Lock";
            this.b_Lock.Click += new System.EventHandler(this.b_Lock_Click);
            // 
            // b_Reset
            // 
            this.b_Reset.Location = new System.Drawing.Point(152, 104);
            this.b_Reset.Name = "b_Reset";
            this.b_Reset.Size = new System.Drawing.Size(72, 24);
            this.b_Reset.TabIndex = 46;
            this.b_Reset.Text = "Reset";
            this.b_Reset.Click += new System.EventHandler(this.b_Reset_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 24);
            this.label2.TabIndex = 42;
            this.label2.Text = "Qvo Coarse";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 24);
            this.label1.TabIndex = 47;
            this.label1.Text = "Sensitivity";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 24);
            this.label3.TabIndex = 48;
            this.label3.Text = "Qvo Fine";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // n_Sense
            // 
            this.n_Sense.Location = new System.Drawing.Point(80, 40);
            this.n_Sense.Maximum = new System.Decimal(new int[] {
                                                                    255,
                                                                    0,
                                                                    0,
                                                                    0});
            this.n_Sense.Name = "n_Sense";
            this.n_Sense.Size = new System.Drawing.Size(64, 20);
            this.n_Sense.TabIndex = 49;
            // 
            // n_QvoC
            // 
            this.n_QvoC.Location = new System.Drawing.Point(80, 8);
            this.n_QvoC.Maximum = new System.Decimal(new int[] {
                                                                   1,
                                                                   0,
                                                                   0,
                                                                   0});
            this.n_QvoC.Name = "n_QvoC";
            this.n_QvoC.Size = new System.Drawing.Size(64, 20);
            this.n_QvoC.TabIndex = 50;
            this.n_QvoC.ValueChanged += new System.EventHandler(this.n_QvoC_ValueChanged);
            // 
            // n_QvoF
            // 
            this.n_QvoF.Location = new System.Drawing.Point(80, 72);
            this.n_QvoF.Maximum = new System.Decimal(new int[] {
                                                                   255,
                                                                   0,
                                                                   0,
                                                                   0});
            this.n_QvoF.Name = "n_QvoF";
            this.n_QvoF.Size = new System.Drawing.Size(64, 20);
            this.n_QvoF.TabIndex = 51;
            this.n_QvoF.ValueChanged += new System.EventHandler(this.n_QvoF_ValueChanged);
            // 
            // b_Read
            // 
            this.b_Read.Location = new System.Drawing.Point(152, 136);
            this.b_Read.Name = "b_Read";
            this.b_Read.Size = new System.Drawing.Size(72, 24);
            this.b_Read.TabIndex = 52;
            this.b_Read.Text = "Read";
            this.b_Read.Click += new System.EventHandler(this.b_Read_Click);
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(232, 318);
            this.Controls.Add(this.b_Read);
            this.Controls.Add(this.n_QvoF);
            this.Controls.Add(this.n_QvoC);
            this.Controls.Add(this.n_Sense);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Reset);
            this.Controls.Add(this.b_Lock);
            this.Controls.Add(this.b_Blow);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.b_High);
            this.Controls.Add(this.g_Network);
            this.Controls.Add(this.b_PowerOff);
            this.Controls.Add(this.b_PowerOn);
            this.Controls.Add(this.b_Write);
            this.Controls.Add(this.b_inc);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.t_Vcc);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.t_Vout);
            this.Name = "Form1";
            this.Text = "ASEK-02 136X";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.g_Network.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.n_Sense)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.n_QvoC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.n_QvoF)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
        static void Main()
        {
            // Runs the message loop on the STA thread that Windows Forms requires, until the form
            // closes.
            Application.Run(new Form1());
        }

        /// <summary>
        /// Each call is one full connection: connect, send, read until closed, close. The caller
        /// gets the whole reply as ASCII text, or an empty string on error or while socketError is
        /// set.
        /// </summary>
        string socketComm(string sendDataString)
        {
            int bytesReceived = 0;
            int port = 42;
            // The command gets a CR LF ending; an empty command therefore sends only the line
            // ending.
            string sendMessage = sendDataString + "\r\n";
            Byte[] recvData = new Byte[256];
            string sRecv = "";

            // Pad tx output string
            sendMessage.PadRight(256, ' ');

            // Convert string to an array
            byte[] sendData = System.Text.Encoding.ASCII.GetBytes(sendMessage);

            // Skipping here keeps a chain of commands from raising one error box per command after
            // the first failure.
            if (!socketError)
            {
                System.Net.Sockets.Socket sock = null;
                try
                {
                // Connect to the device at port 42. An address that is not a valid IP fails here,
                // inside the try, like a failed connection.
                IPAddress ipAdr = IPAddress.Parse(IPText.Text);
                IPEndPoint remote_end = new IPEndPoint(ipAdr, port);

                sock = new System.Net.Sockets.Socket(remote_end.AddressFamily,
                   SocketType.Stream, ProtocolType.Tcp);
                // Connect blocks the UI thread until it succeeds or fails, since the form makes
                // every call from event handlers.
                sock.Connect(remote_end);
                sock.Send(sendData, sendData.Length, SocketFlags.None);
                
                // Receive incoming data
                do 
                {
                    // The loop ends only when Receive returns 0, that is when the device closes
                    // its side, so a device that keeps the connection open holds the form here.
                    bytesReceived = sock.Receive(recvData, recvData.Length, SocketFlags.Partial);
                    sRecv += System.Text.Encoding.ASCII.GetString(recvData,0,bytesReceived);
                } while (bytesReceived > 0);

                sock.Close();
                }
                catch (Exception)
                {
                    // Closes a socket left open by a failure after connecting, for example during
                    // Send or Receive.
                    if (sock != null) sock.Close();
                    MessageBox.Show("Socket Error \n Make sure device is connected and on", 
                                "Network Error", 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Error);
                    socketError = true;
                }
            }
            // Holds whatever arrived before an error, which may be partial text or empty.
            return sRecv;
        }


        /// <summary>
        /// Resets the device, powers it on, sends the spinner values as one word, then reads back
        /// Vcc and Vout. The word cases are checked in order and a later match replaces an earlier
        /// one. For example, sensitivity 3 with coarse 1 matches only the fourth case and gives
        /// "KR0000000100010001000300010002000100010000E". If all three spinners are zero, op stays
        /// empty.
        /// </summary>
        private void b_Write_Click(object sender, System.EventArgs e)
        // Software Write Routine
        {
            string bytes_received = "000";
            string op = "";

            // If Enabled Turn Off And Disable Before Writing
            b_PowerOff_Click(this, System.EventArgs.Empty);
            // Turns the clock output off after power off, so the device starts from a known state
            // before power returns.
            socketComm("WO0E");

            // Enable Data Line
            b_PowerOn_Click(this, System.EventArgs.Empty);

            // Qvo & No Sensitivity
            if (n_Sense.Value < 1 && n_QvoF.Value > 0)
                op = string.Format("KR00000001000000010000000100010001{0:0000}0000E", Convert.ToInt16(n_QvoF.Value));

            // Qvo & Sensitivity QvoF only
            if (n_Sense.Value > 0 && n_QvoF.Value > 0)
                op = string.Format("KR0000000100010001{0:0000}000100010001{1:0000}0000E", Convert.ToInt16(n_Sense.Value), Convert.ToInt16(n_QvoF.Value));

            // Qvo Coarse & No Sensitivity
            if (n_Sense.Value < 1 && n_QvoC.Value > 0)
                op = string.Format("KR0000000100000001000000010002000100010000E");

            // Qvo Coarse & Sensitivity
            if (n_Sense.Value > 0 && n_QvoC.Value > 0)
                op = string.Format("KR0000000100010001{0:0000}00010002000100010000E", Convert.ToInt16(n_Sense.Value));

            // Sensitivity only
            if (n_Sense.Value > 0 && n_QvoC.Value < 1 && n_QvoF.Value < 1)
                op = string.Format("KR0000000100010001{0:0000}0000E",Convert.ToInt16(n_Sense.Value));

            // Write Looks
            bytes_received = socketComm(op);

            // Read Vcc, Vout
            bytes_received = socketComm("RVE");
            // Each reading takes its own connection; the reply text is trimmed of the device's
            // line ending and padding.
            t_Vcc.Text = bytes_received.Trim();

            bytes_received = socketComm("ROE");
            t_Vout.Text = bytes_received.Trim();
		}


        /// <summary>
        /// Sends the power-off command and shows its reply in the Vcc box, where a later read
        /// overwrites it.
        /// </summary>
        private void b_PowerOff_Click(object sender, System.EventArgs e)
        // Places device into unpowered state.
        {
            // Power Off
            string bytes_received;

            bytes_received = socketComm("WV0E");
            t_Vcc.Text = bytes_received.Trim();
		}

		
		/// <summary>
		/// Reads Vcc, Vout and firmware in three separate connections, without changing power or
		/// data.
		/// </summary>
		private void b_Read_Click(object sender, System.EventArgs e)
        // Software Read Routine
        {
			string bytes_received;

			// Read Vcc, Vout
            bytes_received = socketComm("RVE");
			t_Vcc.Text = bytes_received.Trim();

            bytes_received = socketComm("ROE");
			t_Vout.Text = bytes_received.Trim();

            // Read Firmware
            bytes_received = socketComm("HE");
            t_Firware.Text = bytes_received.Trim();
		}

        private void b_PowerOn_Click(object sender, System.EventArgs e)
        // Operational State - Power is applied to the device.
        {
            // Power On
            string bytes_received;


            // The firmware is read at most once per session, on the first power-on.
            if (!firmwareRead)
            {
                bytes_received = this.socketComm("HE");
                t_Firware.Text = bytes_received.Trim();
                firmwareRead = true;
            }
            
            bytes_received = this.socketComm("WV1E");
            t_Vcc.Text = bytes_received.Trim();
		}

		/// <summary>
		/// Resets both flags so a new session starts by reading firmware and with commands allowed.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{   
			firmwareRead = false;
			socketError  = false;
            this.Refresh();

		}

        /// <summary>
        /// Sends the mid-pulse command "IE", then reads back Vcc and Vout to show its effect.
        /// </summary>
        private void b_inc_Click(object sender, System.EventArgs e)
        {
            // mid pulse 
            string bytes_received;

            // Pulse Clock Line
            bytes_received = socketComm("IE");

            // Read Vcc, Vout
            bytes_received = socketComm("RVE");
            t_Vcc.Text = bytes_received.Trim();

            bytes_received = socketComm("ROE");
            t_Vout.Text = bytes_received.Trim();
        }

        private void b_About_Click(object sender, System.EventArgs e)
        {
            // Also clears socketError, so pressing About after fixing the link makes commands work
            // again.
            socketError = false;
            MessageBox.Show("        ASEK-02 136X Tool       \n        SWRev: 07.12.05b        \n Example Sensor Works, Inc. 2007", "About", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Sends only the high-pulse command; unlike the other buttons it reads nothing back.
        /// </summary>
        private void b_High_Click(object sender, System.EventArgs e)
        {
            // High Pulse 12V
            socketComm("WO2E");
        }

        private void IPText_TextChanged(object sender, System.EventArgs e)
        {
            // Any edit to the address allows a new connection attempt.
            socketError = false;
        }

        private void n_QvoC_ValueChanged(object sender, System.EventArgs e)
        {
            // Keeps coarse and fine exclusive. Zeroing fine raises its own ValueChanged, which
            // finds fine at 0 and stops, so the handlers do not loop.
            if (n_QvoF.Value > 0 && n_QvoC.Value > 0)
                n_QvoF.Value = 0;
            this.Refresh();
        }

        private void n_QvoF_ValueChanged(object sender, System.EventArgs e)
        {
            // Mirror of the coarse handler: a nonzero fine value clears coarse.
            if (n_QvoC.Value > 0 && n_QvoF.Value > 0)
                n_QvoC.Value = 0;
            this.Refresh();
        }

        private void b_Reset_Click(object sender, System.EventArgs e)
        {
            // Each assignment may raise a ValueChanged handler, which finds the other value
            // already 0 and changes nothing.
            n_QvoC.Value = 0;
            n_QvoF.Value = 0;
            n_Sense.Value = 0;
            this.Refresh();
        }

        /// <summary>
        /// Like Write it first powers off, turns the clock off and powers on, then hands the
        /// spinner values to fuseBlow and reads back Vcc and Vout.
        /// </summary>
        private void b_Blow_Click(object sender, System.EventArgs e)
        // Software Fuse Blow Routine
        {
            string bytes_received = "000";
            string op = "";

            // If Enabled Turn Off And Disable Before Writing
            b_PowerOff_Click(this, System.EventArgs.Empty);
            socketComm("WO0E");

            // Enable Data Line
            b_PowerOn_Click(this, System.EventArgs.Empty);

            // fuseBlow begins with its own power-off, so the power-on just before it is undone.
            fuseBlow(Convert.ToInt16(n_Sense.Value), Convert.ToInt16(n_QvoF.Value), Convert.ToInt16(n_QvoC.Value));


            // Write Looks
            bytes_received = socketComm(op);

            // Read Vcc, Vout
            bytes_received = socketComm("RVE");
            t_Vcc.Text = bytes_received.Trim();

            bytes_received = socketComm("ROE");
            t_Vout.Text = bytes_received.Trim();

        }


        /// <summary>
        /// Each set bit is blown in its own cycle: power on, write a word holding only that bit,
        /// high pulse, clock off, power off. For example, sense = 5 gives two cycles, with "0001"
        /// and then "0004" in the word.
        /// </summary>
        public void fuseBlow(int sense, int qvoFine, int qvoCoarse)
        {
            // Loop bounds run i through 1, 2, 4 … 256; since the spinners stop at 255, the 256
            // step never matches.
            int i = 1;
            string op = "";

            // Power is removed first, so each blow cycle begins from power on.
            socketComm("WV0E");

            // For Sense Line
            for (i = 1; i < 0x101; i <<= 1)
            {
                // Tests one bit at a time, so each blow writes a word with a single bit of
                // sensitivity.
                if ((i & sense) > 0)
                {

                    // Enable Data Line
                    socketComm("WV1E");

                    // Write Looks
                    op = string.Format("KR0000000100010001{0:0000}000100000001E", i);
                    // The bit value is written as four decimal digits, so bit 128 gives "0128".
                    socketComm(op);

                    // Pulse Clock
                    socketComm("WO2E");

                    // Osc Clock off
                    socketComm("WO0E");

                    // Disable Data Line
                    socketComm("WV0E");
                }
            }

            // For Qvo Line
            for (i = 1; i < 0x101; i <<= 1)
            {
                // Same per-bit cycle as sensitivity, but with the Qvo fine word layout.
                if ((i & qvoFine) > 0)
                {

                    // Enable Data Line
                    socketComm("WV1E");

                    // Write Looks
                    op = string.Format("KR00000001000000010000000100010001{0:0000}0000E", i);
                    socketComm(op);

                    // Pulse Clock
                    socketComm("WO2E");

                    // Osc Clock off
                    socketComm("WO0E");

                    // Disable Data Line
                    socketComm("WV0E");
                }
            }

            // Finally do this for Qvo Coarse
            if (qvoCoarse > 0)
            {
                // Enable Data Line
                socketComm("WV1E");

                // Write Looks
                op = string.Format("KR0000000100000001000000010002000100010000E");
                // Coarse has a single step (n_QvoC ranges from 0 to 1), so any nonzero qvoCoarse
                // writes this fixed word once.
                socketComm(op);

                // Pulse Clock
                socketComm("WO2E");

                // Osc Clock off
                socketComm("WO0E");

                // Disable Data Line
                socketComm("WV0E");
            }

        }

        /// <summary>
        /// Reads only Vcc and Vout, leaving the firmware box unchanged.
        /// </summary>
        private void b_Read_Click_1(object sender, System.EventArgs e)
        {
            string bytes_received = "000";

            // Read Vcc, Vout
            bytes_received = socketComm("RVE");
            t_Vcc.Text = bytes_received.Trim();

            bytes_received = socketComm("ROE");
            t_Vout.Text = bytes_received.Trim();
        }

        /// <summary>
        /// Runs one blow cycle with a fixed word: power off, power on, write, high pulse, clock
        /// off, power off.
        /// </summary>
        private void b_Lock_Click(object sender, System.EventArgs e)
        {

            string op = "";

            // Disable Data Line
            socketComm("WV0E");

            // Enable Data Line
            socketComm("WV1E");

            // Write Lock Bit
            op = string.Format("KR0000000100000001000000010002000100040000E");
            // Unlike Write and Blow, no readings follow, so the Vcc and Vout boxes keep their
            // earlier values.
            socketComm(op);

            // Pulse Clock Line
            socketComm("WO2E");

            // Clock off
            socketComm("WO0E");

            // Disable Data Line
            socketComm("WV0E");
        }
	}

}
