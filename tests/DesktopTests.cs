using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ASEK_2_Desktop;
using Xunit;

namespace Tests
{
    /// <summary>Jobs D1 to D19 of the Desktop Utility, with the shipped device.cfg.</summary>
    public class DesktopTests : FormTest
    {
        /// <summary>
        /// Read-back group: the stub answers RVE with Vcc, ROE with Vout and HE with the firmware
        /// string, in that order.
        /// </summary>
        private static readonly string[] Read = { "RVE", "ROE", "HE" };
        /// <summary>
        /// Every power command is followed by the same read-back, so these two groups are Read with
        /// WV1E or WV0E in front.
        /// </summary>
        private static readonly string[] PowerOn = { "WV1E", "RVE", "ROE", "HE" };
        private static readonly string[] PowerOff = { "WV0E", "RVE", "ROE", "HE" };

        // Form1 reads device.cfg beside the running exe, which under the test runner is its host.
        private static readonly string Beside = Path.Combine(Application.StartupPath, "device.cfg");

        public DesktopTests()
        {
            // Overwrites any copy left behind, so every test starts from the shipped file. The
            // form must be opened only after the copy exists, because
            // StartWithoutDeviceCfgWarnsAndKeepsGeneric shows that Form1 loads the file when it is
            // created.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.cfg"), Beside, true);
            Open(new Form1());
        }

        public override void Dispose()
        {
            base.Dispose();
            // Removes the copy so it does not stay beside the test host after the test.
            File.Delete(Beside);
        }

        private Form1 Desktop
        {
            get { return (Form1)Form; }
        }

        /// <summary>One press on the down arrow of a scroll bar.</summary>
        private void Scroll(string name, int times = 1)
        {
            ScrollBar bar = (ScrollBar)Find(name);
            for (int i = 0; i < times; i++)
            {
                // Clamped to Maximum - LargeChange + 1, the highest value a user can reach on a
                // WinForms scroll bar. Once there, further presses leave Value unchanged but still
                // raise the event, which is how the device walk sees End of List twice while the
                // bar stays at 4.
                bar.Value = Math.Min(bar.Value + 1, bar.Maximum - bar.LargeChange + 1);
                // Setting Value raises only ValueChanged, so the protected OnScroll is invoked by
                // reflection to fire Scroll as a finished user scroll would; handlers wired to
                // Scroll run only through this.
                typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.EndScroll, bar.Value) });
            }
        }

        private static string[] Join(params string[][] parts)
        {
            // Flattens the groups in order into one expected list; for example, Join(new[] { "HE"
            // }, PowerOn) gives HE, WV1E, RVE, ROE, HE.
            return parts.SelectMany(p => p).ToArray();
        }

        [Fact]
        public void StartLoadsTheDevicesBehindGeneric()
        {
            Assert.Equal("ASEK-02 Desktop Utility", Form.Text);
            Assert.Equal("Generic", Find("t_Dev").Text);
            // Generic comes first and the three devices from device.cfg follow. The null fifth row
            // is where the list ends, and the second column of the first four rows is pinned as
            // well.
            Assert.Equal(new object[] { "Generic", "Basic", "EdgeLogic", "ProgEnable", null },
                Enumerable.Range(0, 5).Select(i => Desktop.dutList.GetValue(i, 0)).ToArray());
            Assert.Equal(new object[] { "0", "0", "256", "8" },
                Enumerable.Range(0, 4).Select(i => Desktop.dutList.GetValue(i, 1)).ToArray());
        }

        [Fact]
        public void StartWithoutDeviceCfgWarnsAndKeepsGeneric()
        {
            // Deleting the copy before opening a second Form1 makes its load fail. The test
            // expects exactly one Load Error dialog, no row after Generic, and End of List after a
            // single scroll.
            File.Delete(Beside);
            Open(new Form1());
            Assert.Equal(new[] { "Load Error" }, Dialogs);
            Assert.Null(Desktop.dutList.GetValue(1, 0));
            Scroll("s_Dev");
            Assert.Equal("End of List", Find("t_Dev").Text);
        }

        [Fact]
        public void PowerOnReadsFirmwareOnceThenPowersAndReads()
        {
            Click("b_PowerOn");
            // The first power-on of a form reads the firmware before switching on, so HE appears
            // twice; the second click below drops the leading HE.
            Assert.Equal(Join(new[] { "HE" }, PowerOn), Sent());
            // These are the stub's defaults, which it formats to four decimals.
            Assert.Equal("5.0000", Find("t_Vcc").Text);
            Assert.Equal("2.5000", Find("t_Vout").Text);
            Assert.Equal("SB-1.0", Find("t_Firware").Text);
            Click("b_PowerOn");
            Assert.Equal(PowerOn, Sent());
        }

        [Fact]
        public void PowerOffPowersDownAndReads()
        {
            // Setting the stub's flag directly makes it act as powered on without sending any
            // command. After WV0E it reports 0 for Vcc, and the form's own powerOn flag must
            // follow.
            Board.PowerOn = true;
            Click("b_PowerOff");
            Assert.Equal(PowerOff, Sent());
            Assert.Equal("0.0000", Find("t_Vcc").Text);
            Assert.False(Desktop.powerOn);
        }

        [Fact]
        public void ReadFollowsIccScalingAndPwm()
        {
            Board.PowerOn = true;
            Click("b_Read");
            Assert.Equal(Read, Sent());
            Assert.Equal("2.5000", Find("t_Vout").Text);

            ((CheckBox)Find("cb_PWM")).Checked = true;
            Click("b_Read");
            Assert.Equal(new[] { "RVE", "ROE", "HE", "RFE", "RDE" }, Sent());
            Assert.Equal("1000.0000", Find("t_Freq").Text);
            Assert.Equal("50.0000", Find("t_DutyCycle").Text);

            // With scaling on, the expected figures match 2.45 × 5 / 4.9 = 2.5 for Vout, with Vcc
            // shown as 5.0000 rather than the 4.9 that was read.
            Board.Vcc = 4.9;
            Board.Vout = 2.45;
            ((CheckBox)Find("c_Scale")).Checked = true;
            Click("b_Read");
            Assert.Equal("2.5", Find("t_Vout").Text);
            Assert.Equal("5.0000", Find("t_Vcc").Text);

            ((CheckBox)Find("c_Icc")).Checked = true;
            Click("b_Read");
            Assert.Equal("245", Find("t_Icc").Text);
            Assert.Equal("None", Find("t_Vout").Text);
            Assert.Equal("4.9000", Find("t_Vcc").Text);

            Find("IPText").Text = "127.0.0.2";
            Click("b_Read");
            Assert.Equal(new[] { "Notice!", "Network Error" }, Dialogs);
            Assert.Equal("", Find("t_Vout").Text);
        }

        [Fact]
        public void ReadPwmEnablesFrequencyAndDutyCycle()
        {
            CheckBox pwm = (CheckBox)Find("cb_PWM");
            pwm.Checked = true;
            Assert.True(Find("t_Freq").Enabled && Find("t_DutyCycle").Enabled);
            pwm.Checked = false;
            Assert.False(Find("t_Freq").Enabled || Find("t_DutyCycle").Enabled);
        }

        [Fact]
        public void ReadIccShowsItsNoticeAndEnablesTheEstimate()
        {
            CheckBox icc = (CheckBox)Find("c_Icc");
            icc.Checked = true;
            Assert.Equal(new[] { "Notice!" }, Dialogs);
            Assert.True(Find("t_Icc").Enabled);
            icc.Checked = false;
            Assert.False(Find("t_Icc").Enabled);
            // Only checking the box shows the notice; unchecking it adds no second dialog.
            Assert.Single(Dialogs);
        }

        [Fact]
        public void DeviceSelectWalksTheListToItsEnd()
        {
            // The fourth and fifth presses both give End of List with an empty register name,
            // because the bar stops at the end slot, value 4.
            string[] devices = { "Basic", "EdgeLogic", "ProgEnable", "End of List", "End of List" };
            string[] firsts = { "Fine Offset", "Offset", "Mode", "", "" };
            for (int i = 0; i < devices.Length; i++)
            {
                Scroll("s_Dev");
                Assert.Equal(devices[i], Find("t_Dev").Text);
                Assert.Equal(firsts[i], Find("t_Reg").Text);
            }
            Assert.Equal(4, ((ScrollBar)Find("s_Dev")).Value);
        }

        [Fact]
        public void RegisterSelectSetsTheRangeFromTheMask()
        {
            NumericUpDown code = (NumericUpDown)Find("n_Code");
            Scroll("s_Dev");
            // The maxima 255, 63 and 1 for Basic's three registers are the all-ones values of 8, 6
            // and 1 bits.
            Assert.Equal(255, code.Maximum);
            Scroll("s_Reg");
            Assert.Equal("Gain", Find("t_Reg").Text);
            Assert.Equal(63, code.Maximum);
            Scroll("s_Reg");
            Assert.Equal("Lock", Find("t_Reg").Text);
            Assert.Equal(1, code.Maximum);
            // Two presses past Lock reach End of List, and the second press is held at 3 by the
            // clamp in Scroll.
            Scroll("s_Reg", 2);
            Assert.Equal("End of List", Find("t_Reg").Text);
            Assert.Equal(3, ((ScrollBar)Find("s_Reg")).Value);

            // Changing device goes back to that device's first register, and ProgEnable's Mode
            // allows only the value 8.
            Scroll("s_Dev", 2);
            Assert.Equal("Mode", Find("t_Reg").Text);
            Assert.Equal(new decimal[] { 8, 8, 8 }, new[] { code.Minimum, code.Value, code.Maximum });
        }

        [Fact]
        public void WriteSelectionOnGenericPowersOnFirst()
        {
            Click("b_Write");
            // Writing while the board is off powers it on first, with the one-time firmware read,
            // then writes and reads back.
            Assert.Equal(Join(new[] { "HE" }, PowerOn, new[] { "KN0000000000E" }, Read), Sent());
            Assert.Equal("2.5000", Find("t_Vout").Text);
        }

        [Fact]
        public void WriteSelectionFollowsTheDeviceMode()
        {
            Click("b_PowerOn");
            Scroll("s_Dev");
            Scroll("s_Reg");
            SetValue("n_Code", 9);
            // Throws away the traffic so far, so only the writes below are compared.
            Sent();
            Click("b_Write");
            Assert.Equal(Join(new[] { "KN0002000900E" }, Read), Sent());

            Scroll("s_Dev");
            SetValue("n_Code", 5);
            Click("b_Write");
            // On EdgeLogic the write goes out as a KL word instead of a KN word.
            Assert.Equal(Join(new[] { "KL00010001000501E" }, Read), Sent());

            Scroll("s_Dev");
            Click("b_Write");
            Assert.Equal(Join(new[] { "KN0008000800E" }, Read), Sent());
            Scroll("s_Reg");
            SetValue("n_Code", 3);
            Click("b_Write");
            // On ProgEnable's second register the write is preceded by a power cycle, WV0E then
            // WV1E.
            Assert.Equal(Join(new[] { "WV0E", "WV1E", "KR00000001000200010008000100030000E" }, Read), Sent());
        }

        [Fact]
        public void IncWritesTheNextValueBelowTheMaximum()
        {
            Click("b_inc");
            // From 0 the button writes 1. Because nothing has powered the board yet, the power-on
            // sequence with the firmware read comes first.
            Assert.Equal(1, Value("n_Code"));
            Assert.Equal(Join(new[] { "HE" }, PowerOn, new[] { "KN0000000100E" }, Read), Sent());
            decimal maximum = ((NumericUpDown)Find("n_Code")).Maximum;
            SetValue("n_Code", maximum);
            // At the maximum, nothing is sent and the value stays where it is.
            Click("b_inc");
            Assert.Equal(maximum, Value("n_Code"));
            Assert.Empty(Sent());
        }

        [Fact]
        public void DecWritesThePreviousValueAboveTheMinimum()
        {
            // At the minimum of 0, the button neither writes nor powers on.
            Click("b_dec");
            Assert.Empty(Sent());
            SetValue("n_Code", 5);
            Click("b_dec");
            Assert.Equal(4, Value("n_Code"));
            Assert.Equal(Join(new[] { "HE" }, PowerOn, new[] { "KN0000000400E" }, Read), Sent());
        }

        [Fact]
        public void BlowSelectionAddsBitsWhenConfirmedAndAlwaysCyclesPower()
        {
            Answer("No");
            SetValue("n_Code", 5);
            Click("b_Blow");
            // A declined blow still cycles power: WV0E and the power-on sequence are sent, but no
            // word.
            Assert.Equal(Join(new[] { "WV0E" }, PowerOn), Sent());

            Answer("Yes");
            Click("b_Blow");
            SetValue("n_Code", 6);
            Click("b_Blow");
            // Each confirmed blow sends the code with 10 where a write ends in 00 (compare
            // KN0000000100E from Inc), then cycles power.
            Assert.Equal(Join(new[] { "KN0000000510E", "WV0E" }, PowerOn, new[] { "KN0000000610E", "WV0E" }, PowerOn), Sent());
            // Every click asks for confirmation, declined or not.
            Assert.Equal(new[] { "Device Trim", "Device Trim", "Device Trim" }, Dialogs);
            Scroll("s_Reg");
            Assert.Equal(0, Value("n_Code"));
            ((ScrollBar)Find("s_Reg")).Value = 0;
            Assert.Equal(7, Value("n_Code"));
        }

        [Fact]
        public void BlowSelectionFollowsTheDeviceMode()
        {
            Answer("Yes");
            Scroll("s_Dev", 2);
            SetValue("n_Code", 5);
            // Blow does not power on first: the word goes straight out, and the power cycle
            // follows it.
            Click("b_Blow");
            Assert.Equal(Join(new[] { "KL00020001000510E", "WV0E" }, PowerOn), Sent());
            Scroll("s_Reg");
            Click("b_Blow");
            Assert.Equal(Join(new[] { "KL00030004000110E", "WV0E" }, PowerOn), Sent());

            Scroll("s_Dev");
            Click("b_Blow");
            Assert.Equal(Join(new[] { "KN0008000810E", "WV0E" }, PowerOn), Sent());
            Scroll("s_Reg");
            SetValue("n_Code", 3);
            Click("b_Blow");
            // ProgEnable's second register wraps the blow in extra steps: a power cycle, a KR word
            // and a WO2E/WO0E pulse, then power off, all before the KN word.
            Assert.Equal(Join(new[] { "WV0E", "WV1E", "KR000000010002000100080001E", "WO2E", "WO0E", "WV0E", "KN0008000310E", "WV0E" }, PowerOn), Sent());
        }

        [Fact]
        public void LockBurnsTheDevicesLastLockRegisterThenPowersOff()
        {
            Answer("No");
            Scroll("s_Dev");
            Click("b_Lock");
            // A declined lock sends nothing at all, unlike a declined blow.
            Assert.Empty(Sent());

            Answer("Yes");
            Click("b_Lock");
            // Each confirmed lock ends with the power-off sequence rather than a power cycle.
            // EdgeLogic's lock also adds a WO2E/WO0E pulse after its word.
            Assert.Equal(Join(new[] { "KN0002000110E" }, PowerOff), Sent());
            Scroll("s_Dev");
            Click("b_Lock");
            Assert.Equal(Join(new[] { "KN0001000100E", "WO2E", "WO0E" }, PowerOff), Sent());
            Scroll("s_Dev");
            Click("b_Lock");
            Assert.Equal(Join(new[] { "KL00000003000110E" }, PowerOff), Sent());
            // One confirmation per click, including the declined one.
            Assert.Equal(4, Dialogs.Count);
        }

        [Fact]
        public void ClearDeviceForgetsBlownBitsAndCyclesPower()
        {
            Answer("Yes");
            SetValue("n_Code", 6);
            Click("b_Blow");
            Sent();
            Click("b_New");
            // Clear cycles power and sets the code back to 0, and the regValList entry at (0, 0,
            // 3) is back to 0 after the blow of 6.
            Assert.Equal(Join(new[] { "WV0E" }, PowerOn), Sent());
            Assert.Equal(0, Value("n_Code"));
            Assert.Equal(0, Desktop.regValList.GetValue(0, 0, 3));

            Scroll("s_Dev", 3);
            Click("b_New");
            // On ProgEnable, Clear sets the code to the device's fixed value of 8.
            Assert.Equal(8, Value("n_Code"));
        }

        [Fact]
        public void HighPulseSendsWO2ThenWO0()
        {
            Click("b_High");
            Assert.Equal(new[] { "WO2E", "WO0E" }, Sent());
        }

        /// <summary>The About dialog, and the error path of the IP Address.</summary>
        [Fact]
        public void SocketErrorWarnsOnceUntilAboutOrAddressEdit()
        {
            // This form's High traffic, WO2E then WO0E, is handed to the shared check.
            CheckSocketErrorPath("WO2E", "WO0E");
        }

        [Fact]
        public void CloseSendsWO0OnlyAfterACommandWithoutSocketError()
        {
            // Three cases on close. A form that never sent a command sends nothing. After one
            // command it sends WO0E. After a failed command it sends nothing and shows no second
            // Network Error.
            Form.Close();
            Assert.Empty(Sent());
            Open(new Form1());
            Click("b_High");
            Sent();
            Form.Close();
            Assert.Equal(new[] { "WO0E" }, Sent());
            Open(new Form1());
            Find("IPText").Text = "127.0.0.2";
            Click("b_High");
            Form.Close();
            Assert.Empty(Sent());
            Assert.Equal(new[] { "Network Error" }, Dialogs);
        }
    }
}
