using ASEK_02_136X_Programming;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Jobs T1 to T13 of the 136X Tool.</summary>
    public class ToolTests : FormTest
    {
        /// <summary>
        /// {0:0000} pads the bit value to four digits, so 4 becomes 0004.
        /// </summary>
        private const string SenseWord = "KR0000000100010001{0:0000}000100000001E";
        private const string FineWord = "KR00000001000000010000000100010001{0:0000}0000E";
        /// <summary>
        /// A fixed word, which the Blow test expects for a coarse value of 1.
        /// </summary>
        private const string CoarseWord = "KR0000000100000001000000010002000100010000E";

        public ToolTests()
        {
            Open(new Form1());
        }

        [Fact]
        public void StartOpensTheWindow()
        {
            Assert.Equal("ASEK-02 136X", Form.Text);
            Assert.True(Form.Visible);
        }

        [Fact]
        public void PowerOnReadsFirmwareOnlyTheFirstTime()
        {
            Click("b_PowerOn");
            // Only WV1E follows the firmware read, and nothing is read back, so Vcc stays empty.
            Assert.Equal(new[] { "HE", "WV1E" }, Sent());
            Assert.Equal("SB-1.0", Find("t_Firware").Text);
            Assert.Equal("", Find("t_Vcc").Text);
            Click("b_PowerOn");
            Assert.Equal(new[] { "WV1E" }, Sent());
        }

        [Fact]
        public void PowerOffShowsItsReplyInVcc()
        {
            Find("t_Vcc").Text = "5.0000";
            // The stub answers WV0E with an empty reply, and the form shows that reply in Vcc,
            // clearing 5.0000.
            Click("b_PowerOff");
            Assert.Equal(new[] { "WV0E" }, Sent());
            Assert.Equal("", Find("t_Vcc").Text);
        }

        [Theory]
        [InlineData(0, 3, 0, "KR0000000100000001000000010001000100030000E")]
        [InlineData(2, 3, 0, "KR0000000100010001000200010001000100030000E")]
        [InlineData(0, 0, 1, "KR0000000100000001000000010002000100010000E")]
        [InlineData(2, 0, 1, "KR0000000100010001000200010002000100010000E")]
        [InlineData(2, 0, 0, "KR000000010001000100020000E")]
        public void WriteSendsTheWordTheFieldsSelect(int sense, int fine, int coarse, string word)
        {
            SetValue("n_Sense", sense);
            SetValue("n_QvoF", fine);
            SetValue("n_QvoC", coarse);
            Click("b_Write");
            // Write always cycles power, sends WO0E, and reads back only supply and output. HE
            // appears because every case starts with a new form. In the last data row, with fine
            // and coarse both 0, the word is shorter and lacks the tail the other rows carry.
            Assert.Equal(new[] { "WV0E", "WO0E", "HE", "WV1E", word, "RVE", "ROE" }, Sent());
            Assert.Equal("5.0000", Find("t_Vcc").Text);
            Assert.Equal("2.5000", Find("t_Vout").Text);
        }

        [Fact]
        public void BlowBurnsEachSetBitInItsOwnCycle()
        {
            SetValue("n_Sense", 5);
            SetValue("n_QvoC", 1);
            Click("b_Blow");
            // Sense 5 is blown as 1 then 4, each in its own Cycle, and coarse 1 as the fixed
            // coarse word. The empty entry before the reads is what the stub logs for a connection
            // that carries no text before CR LF.
            Assert.Equal(new[] { "WV0E", "WO0E", "HE", "WV1E", "WV0E" }
                .Concat(Cycle(string.Format(SenseWord, 1)))
                .Concat(Cycle(string.Format(SenseWord, 4)))
                .Concat(Cycle(CoarseWord))
                .Concat(new[] { "", "RVE", "ROE" }), Sent());
            // The last cycle ended with WV0E, so the stub reports 0 for Vout.
            Assert.Equal("0.0000", Find("t_Vout").Text);

            SetValue("n_Sense", 0);
            SetValue("n_QvoF", 6);
            Click("b_Blow");
            // Fine 6 is blown as 2 then 4. There is no HE this time, because the firmware was read
            // on the first click.
            Assert.Equal(new[] { "WV0E", "WO0E", "WV1E", "WV0E" }
                .Concat(Cycle(string.Format(FineWord, 2)))
                .Concat(Cycle(string.Format(FineWord, 4)))
                .Concat(new[] { "", "RVE", "ROE" }), Sent());
        }

        private static string[] Cycle(string word)
        {
            // One blown bit: power on, send the word, pulse WO2E then WO0E, power off.
            return new[] { "WV1E", word, "WO2E", "WO0E", "WV0E" };
        }

        [Fact]
        public void LockBurnsTheLockBit()
        {
            Click("b_Lock");
            // Lock is a single cycle with one fixed word.
            Assert.Equal(new[] { "WV0E", "WV1E", "KR0000000100000001000000010002000100040000E", "WO2E", "WO0E", "WV0E" }, Sent());
        }

        [Fact]
        public void ResetClearsTheFieldsAndSendsNothing()
        {
            SetValue("n_Sense", 7);
            SetValue("n_QvoF", 9);
            Click("b_Reset");
            Assert.Equal(0, Value("n_Sense"));
            Assert.Equal(0, Value("n_QvoF"));
            SetValue("n_QvoC", 1);
            Click("b_Reset");
            Assert.Equal(0, Value("n_QvoC"));
            // Reset only clears the fields; no command reaches the board.
            Assert.Empty(Sent());
        }

        [Fact]
        public void ReadFillsVccVoutAndFirmware()
        {
            Board.PowerOn = true;
            Board.Vcc = 4.9;
            Click("b_Read");
            Assert.Equal(new[] { "RVE", "ROE", "HE" }, Sent());
            Assert.Equal("4.9000", Find("t_Vcc").Text);
            Assert.Equal("2.5000", Find("t_Vout").Text);
            Assert.Equal("SB-1.0", Find("t_Firware").Text);
        }

        [Fact]
        public void MidPulseClocksThenReads()
        {
            Board.PowerOn = true;
            Click("b_inc");
            // The stub gives IE an empty reply, and the read-back that follows shows its default
            // 5.0000.
            Assert.Equal(new[] { "IE", "RVE", "ROE" }, Sent());
            Assert.Equal("5.0000", Find("t_Vcc").Text);
        }

        [Fact]
        public void HighPulseSendsWO2()
        {
            Click("b_High");
            // Unlike the Desktop form, High here sends only WO2E, with no WO0E after it.
            Assert.Equal(new[] { "WO2E" }, Sent());
        }

        [Fact]
        public void QvoCoarseAndFineExcludeEachOther()
        {
            SetValue("n_QvoF", 12);
            SetValue("n_QvoC", 1);
            // Setting coarse to 1 clears fine's 12, and setting fine to 3 clears coarse.
            Assert.Equal(new decimal[] { 1, 0 }, new[] { Value("n_QvoC"), Value("n_QvoF") });
            SetValue("n_QvoF", 3);
            Assert.Equal(new decimal[] { 0, 3 }, new[] { Value("n_QvoC"), Value("n_QvoF") });
        }

        /// <summary>The About dialog, and the error path of the IP Address.</summary>
        [Fact]
        public void SocketErrorWarnsOnceUntilAboutOrAddressEdit()
        {
            // This form's High traffic is WO2E alone.
            CheckSocketErrorPath("WO2E");
        }
    }
}
