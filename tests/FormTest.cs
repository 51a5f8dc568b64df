using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ProgrammerBoard;
using Xunit;

// Every test talks to the one board stand-in on port 42, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Drives a program's Form1 as a user does: shown, 127.0.0.1 typed into IP Address, its
    /// buttons pressed and its dialogs answered, against the board stand-in.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected static Board Board;
        protected Form Form;
        protected List<string> Dialogs = new List<string>();
        private Timer answer;

        protected FormTest()
        {
            if (Board == null)
            {
                Board board = new Board(new string[0]);
                board.Start();
                Board = board;
            }
            Board.Vcc = 5.0;
            Board.Vout = 2.5;
            Board.PowerOn = false;
            Answer("OK");
        }

        protected void Open(Form form)
        {
            if (Form != null)
            {
                Form.Dispose();
            }
            Form = form;
            Form.Show();
            Find("IPText").Text = "127.0.0.1";
            Sent();
        }

        protected Control Find(string name)
        {
            return Form.Controls.Find(name, true)[0];
        }

        protected void Click(string name)
        {
            ((Button)Find(name)).PerformClick();
        }

        protected void SetValue(string name, decimal value)
        {
            ((NumericUpDown)Find(name)).Value = value;
        }

        protected decimal Value(string name)
        {
            return ((NumericUpDown)Find(name)).Value;
        }

        /// <summary>The commands the board received since the last call.</summary>
        protected string[] Sent()
        {
            lock (Board.Commands)
            {
                string[] sent = Board.Commands.ToArray();
                Board.Commands.Clear();
                return sent;
            }
        }

        /// <summary>
        /// From now on every dialog that opens is answered with the button of this text, or OK
        /// where it has none, and its caption is added to Dialogs.
        /// </summary>
        protected void Answer(string button)
        {
            if (answer != null)
            {
                answer.Dispose();
            }
            answer = new Timer { Interval = 50 };
            answer.Tick += delegate
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Visible).ToArray())
                {
                    Button press = dialog.Controls.OfType<Button>().FirstOrDefault(b => b.Text == button || b.Text == "OK");
                    if (press != null)
                    {
                        Dialogs.Add(dialog.Text);
                        press.PerformClick();
                    }
                }
            };
            answer.Start();
        }

        /// <summary>
        /// With nothing listening at the address, one "Socket Error" dialog, and later commands
        /// send nothing until About is pressed or the address is edited; b_High then goes through.
        /// A half-typed address is a socket error too.
        /// </summary>
        protected void CheckSocketErrorPath(params string[] highPulse)
        {
            Find("IPText").Text = "127.0.0.2";
            Click("b_High");
            Click("b_High");
            Assert.Equal(new[] { "Network Error" }, Dialogs);
            Click("b_About");
            Click("b_High");
            Assert.Equal(new[] { "Network Error", "About", "Network Error" }, Dialogs);
            Find("IPText").Text = "127.0.0.1";
            Click("b_High");
            Assert.Equal(highPulse, Sent());
            Find("IPText").Text = "127.0.0.";
            Click("b_High");
            Assert.Equal(new[] { "Network Error", "About", "Network Error", "Network Error" }, Dialogs);
        }

        public virtual void Dispose()
        {
            if (answer != null)
            {
                answer.Dispose();
            }
            if (Form != null)
            {
                Form.Dispose();
            }
        }
    }
}
