/*
 * Drives MainForm through its named controls, menus and connect dialog, while the stub driver
 * takes its readers from a temporary file whose path is put in KEYPILOT_READERS. Each test object
 * writes that file with reader 1 holding a key and reader 2 empty, then builds and shows the form.
 * Tests rewrite the file mid-run to take a key off, swap it or unplug reader 1, and the stub sees
 * the change on its next lookup or poll. The connect dialog is worked from a timer tick, and
 * event-mode results are awaited by pumping messages. Dispose stops event mode before the file is
 * deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using KeyPilotCom;
using Xunit;

namespace keypilot.Tests
{
    /// <summary>
    /// Drives MainForm and its connect dialog as a user would, on readers described in a readers
    /// file of the test's own.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// 96 bytes of hex; with the page size of 32 in ReaderWithKey this gives 96 / 32 = 3 pages.
        /// Reader.Parse strips all spaces, so the missing space where two parts join does no harm.
        /// </summary>
        const String ThreePages =
            "00 01 02 03 04 05 06 07 08 09 0A 0B 0C 0D 0E 0F 10 11 12 13 14 15 16 17 18 19 1A 1B 1C 1D 1E 1F" +
            "20 21 22 23 24 25 26 27 28 29 2A 2B 2C 2D 2E 2F 30 31 32 33 34 35 36 37 38 39 3A 3B 3C 3D 3E 3F" +
            "40 41 42 43 44 45 46 47 48 49 4A 4B 4C 4D 4E 4F 50 51 52 53 54 55 56 57 58 59 5A 5B 5C 5D 5E 5F";
        /// <summary>
        /// Fields in readers-file order: device 1, serial KP-1, name, description, firmware 2.1.0,
        /// key ID, family code 2D, page size 32, page data.
        /// </summary>
        const String ReaderWithKey = "1;KP-1;KeyPilot USB;Empfang;2.1.0;2D00000A1B2C3D;2D;32;" + ThreePages;
        /// <summary>
        /// Same device 1, but with empty key ID, family code, page size and data, so HasKey is
        /// false, page size parses as 0 and there are no pages, while the connection to device 1
        /// stays valid.
        /// </summary>
        const String ReaderWithoutKey = "1;KP-1;KeyPilot USB;Empfang;2.1.0;;;;";
        const String SecondReader = "2;KP-2;KeyPilot USB;Lager;2.0.3;;;;";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty temp file.
        /// </summary>
        readonly String m_readers = Path.GetTempFileName();
        readonly MainForm m_form;

        public MainFormTests()
        {
            WriteReaders(ReaderWithKey, SecondReader);
            // Must be set before the form is built, since KeyPilot.ReadReaders reads this variable
            // on every call and finds no readers without it.
            Environment.SetEnvironmentVariable("KEYPILOT_READERS", m_readers);
            m_form = new MainForm();
            m_form.Show();
        }

        public void Dispose()
        {
            // A poll thread left running would report the deleted file as an unplugged reader and
            // call back into the disposed form. The stub's stopEventMode uses neither the device
            // ID nor the callback.
            if (KPCallBack.getInstance().EventModeStarted)
                KPCallBack.getInstance().stopEventMode(1, null);
            m_form.Dispose();
            File.Delete(m_readers);
        }

        void WriteReaders(params String[] lines)
        {
            File.WriteAllLines(m_readers, lines);
        }

        T Find<T>(String name) where T : Control
        {
            // Searches nested controls too; Single throws when the name is missing or used twice.
            return (T)m_form.Controls.Find(name, true).Single();
        }

        String Status
        {
            get { return Find<StatusStrip>("statusStrip1").Items["statusBarText"].Text; }
        }

        void ClickMenu(params String[] path_)
        {
            // Each name indexes the current level, and the item's drop-down becomes the next
            // level. Because the cast runs on the last item too, every item on the path must be a
            // ToolStripMenuItem.
            ToolStripItemCollection items = m_form.MainMenuStrip.Items;
            ToolStripItem item = null;
            foreach (String name in path_)
            {
                item = items[name];
                items = ((ToolStripMenuItem)item).DropDownItems;
            }
            item.PerformClick();
        }

        /// <summary>
        /// Opens the connect dialog from the menu, lets act_ work on it, then clicks Schließen.
        /// </summary>
        void UseDialog(Action<Form> act_)
        {
            Exception failure = null;
            // The menu click returns only once the dialog is closed, so the work has to run from a
            // timer whose Tick is handled by the message loop that runs while the dialog is open.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                // Stopping first makes the tick act once.
                timer.Stop();
                // Looked up by form Name; if no form of that name is open, act_ gets null.
                Form dialog = Application.OpenForms["kpDialog"];
                try { act_(dialog); }
                catch (Exception ex) { failure = ex; }
                DialogButton(dialog, "btnClose").PerformClick();
            };
            timer.Start();
            ClickMenu("keyPilotToolStripMenuItem");
            timer.Dispose();
            if (failure != null)
                throw failure;
        }

        static Button DialogButton(Form dialog_, String name_)
        {
            return (Button)dialog_.Controls.Find(name_, true).Single();
        }

        static String DialogText(Form dialog_, String name_)
        {
            return dialog_.Controls.Find(name_, true).Single().Text;
        }

        void ConnectFirstReader()
        {
            // Clicks Connect on the dialog's default choice, which the connect test shows to be
            // KP-1.
            UseDialog(dialog => DialogButton(dialog, "btnConnect").PerformClick());
        }

        static bool WaitFor(Func<bool> condition_)
        {
            // At most 100 rounds of 50 ms, about 5 s. This spans many 300 ms polls of the stub,
            // and DoEvents lets the form handle updates from the poll thread meanwhile. The last
            // check is returned so the caller can assert on it.
            for (int i = 0; i < 100 && !condition_(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition_();
        }

        [Fact]
        public void StartShowsDriverLibraryVersionAndPath()
        {
            // The form shows exactly what kpUSBGetLibraryVersion and kpUSBGetLibraryPath report
            // for the stub assembly.
            Assert.Equal(typeof(KeyPilot).Assembly.GetName().Version.ToString(), Find<Label>("dllVersion").Text);
            Assert.Equal(typeof(KeyPilot).Assembly.Location, Find<Label>("dllPath").Text);
            Assert.Equal("Kein KeyPilot verbunden", Status);
            Assert.False(Find<Button>("btnReadKey").Enabled);
        }

        [Fact]
        public void FileExitEndsTheProgram()
        {
            bool forced = false;
            System.Windows.Forms.Timer exit = new System.Windows.Forms.Timer();
            // With the default Interval of 100 ms, the exit is clicked once Application.Run below
            // has started the form's message loop.
            exit.Tick += (s, e) => { exit.Stop(); ClickMenu("mnuMainItemFile", "exitToolStripMenuItem"); };
            exit.Start();
            System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer();
            guard.Interval = 5000;
            // If exit does not close the form within 5 s, the guard closes it so the test cannot
            // hang, and forced marks the failure.
            guard.Tick += (s, e) => { guard.Stop(); forced = true; m_form.Close(); };
            guard.Start();
            // Returns when m_form closes.
            Application.Run(m_form);
            guard.Stop();
            Assert.False(forced);
        }

        [Fact]
        public void ConnectDialogConnectsAndDisconnectsTheChosenReader()
        {
            UseDialog(dialog =>
            {
                Assert.Equal("KeyPilot Connect", dialog.Text);
                // The count shown is the two readers in the file.
                Assert.Equal("2", DialogText(dialog, "numKP"));
                Assert.Equal(2, ((ComboBox)dialog.Controls.Find("cbKpList", true).Single()).Items.Count);
                DialogButton(dialog, "btnConnect").PerformClick();
                // The text is KP_USB_DEV.ToString, name followed by serial in parentheses.
                Assert.Equal("KeyPilot USB (KP-1)", DialogText(dialog, "connectedKP"));
            });
            Assert.Equal("KeyPilot verbunden", Status);
            Assert.Equal("KP-1", Find<Label>("kpSerialNo").Text);
            Assert.Equal("2.1.0", Find<Label>("kpFirmware").Text);
            Assert.Equal("KeyPilot USB", Find<Label>("kpName").Text);
            Assert.Equal("Empfang", Find<Label>("kpDescription").Text);
            Assert.True(Find<Button>("btnReadKey").Enabled && Find<Button>("btnReadPages").Enabled && Find<Button>("btnEventMode").Enabled);

            UseDialog(dialog =>
            {
                DialogButton(dialog, "btnDisconnect").PerformClick();
                Assert.Equal("-", DialogText(dialog, "connectedKP"));
            });
            Assert.Equal("Kein KeyPilot verbunden", Status);
            Assert.Equal("-", Find<Label>("kpSerialNo").Text);
            Assert.False(Find<Button>("btnReadKey").Enabled || Find<Button>("btnReadPages").Enabled || Find<Button>("btnEventMode").Enabled);

            // A reader unplugged after the scan fails to connect and leaves nothing connected.
            UseDialog(dialog =>
            {
                // The dialog has already scanned both readers, but device 1 is now gone from the
                // file, so the connect attempt finds no reader with that ID.
                WriteReaders(SecondReader);
                DialogButton(dialog, "btnConnect").PerformClick();
                Assert.Equal("-", DialogText(dialog, "connectedKP"));
            });
            Assert.Equal("Kein KeyPilot verbunden", Status);
        }

        [Fact]
        public void RescanDropsTheConnectionOfAnUnpluggedReader()
        {
            ConnectFirstReader();
            // Reader 1 vanishes while it is connected; the dialog's scan on opening shows the
            // effect.
            WriteReaders(SecondReader);
            UseDialog(dialog =>
            {
                // The rescan finds only reader 2, and the connection to reader 1 is dropped, as
                // the status and buttons below confirm.
                Assert.Equal("1", DialogText(dialog, "numKP"));
                Assert.Equal("-", DialogText(dialog, "connectedKP"));
            });
            Assert.Equal("Kein KeyPilot verbunden", Status);
            Assert.False(Find<Button>("btnReadKey").Enabled);
        }

        [Fact]
        public void ReadKeyShowsIdAndFamilyCodeOrThatNoKeyIsOn()
        {
            ConnectFirstReader();
            Find<Button>("btnReadKey").PerformClick();
            Assert.Equal("2D00000A1B2C3D", Find<Label>("keyID").Text);
            Assert.Equal("2D", Find<Label>("famCode").Text);

            // Device 1 is still present and connected, so reading succeeds, but the empty key ID
            // makes validData false.
            WriteReaders(ReaderWithoutKey);
            Find<Button>("btnReadKey").PerformClick();
            Assert.Equal("Kein Schlüssel aufgelegt", Find<Label>("keyID").Text);
            Assert.Equal("-", Find<Label>("famCode").Text);
        }

        [Fact]
        public void ReadPagesDumpsTheKeysPagesInHex()
        {
            ConnectFirstReader();
            Find<Button>("btnReadPages").PerformClick();
            String[] lines = Find<TextBox>("pagesContent").Lines;
            // Each 32-byte page is printed as two lines of 16 bytes. The first line starts with
            // the two-digit hex page number and ": ", the second with four spaces, and the bytes
            // come in groups of four split by a double space with a trailing space.
            Assert.Equal("00: 00 01 02 03  04 05 06 07  08 09 0A 0B  0C 0D 0E 0F ", lines[0]);
            Assert.Equal("    10 11 12 13  14 15 16 17  18 19 1A 1B  1C 1D 1E 1F ", lines[1]);
            Assert.Equal("01: 20 21 22 23  24 25 26 27  28 29 2A 2B  2C 2D 2E 2F ", lines[2]);
            // Only page-header lines start without a space, so three pages give the prefixes 00 to
            // 02.
            Assert.Equal(new[] { "00: ", "01: ", "02: " }, lines.Where(l => !l.StartsWith(" ")).Select(l => l.Substring(0, 4)));
            Assert.Equal("Inhaltsdaten eingelesen.", Status);

            WriteReaders(ReaderWithoutKey);
            Find<Button>("btnReadPages").PerformClick();
            // Without a key NrOfPages is 0, so no page is read.
            Assert.Equal("Keine Inhaltsdaten vorhanden", Find<TextBox>("pagesContent").Text);
        }

        [Fact]
        public void EventModeShowsKeysPutOnAndTakenOffUntilSwitchedOff()
        {
            ConnectFirstReader();
            Button eventMode = Find<Button>("btnEventMode");
            Label keyID = Find<Label>("keyID");
            TextWriter stderr = Console.Error;
            StringWriter led = new StringWriter();
            // Standard error is captured because the stub's kpUSBSetLED reports the LED there as
            // the serial and the colour name. It is restored in finally, even if the click throws.
            Console.SetError(led);
            try { eventMode.PerformClick(); }
            finally { Console.SetError(stderr); }
            Assert.Contains("KP-1", led.ToString());
            Assert.Contains("KP_LED_RED", led.ToString());
            Assert.Equal("&Eventmodus aus", eventMode.Text);
            Assert.Equal("2D00000A1B2C3D", keyID.Text);

            // The poll thread sees the key ID change to empty and reports KEY_REMOVED with
            // validData false.
            WriteReaders(ReaderWithoutKey);
            Assert.True(WaitFor(() => keyID.Text == "Kein Schlüssel aufliegend"));
            // A different ID on the same reader counts as a new key and is reported as
            // KEY_PRESENT.
            WriteReaders(ReaderWithKey.Replace("2D00000A1B2C3D", "2D0000FFEEDDCC"));
            Assert.True(WaitFor(() => keyID.Text == "2D0000FFEEDDCC"));

            eventMode.PerformClick();
            Assert.Equal("&Eventmodus ein", eventMode.Text);
            // In the stub only stopEventMode clears the run, so this shows that switching off
            // stopped it.
            Assert.False(KPCallBack.getInstance().EventModeStarted);
        }

        [Fact]
        public void EventModeEndsWhenTheReaderIsUnplugged()
        {
            ConnectFirstReader();
            Button eventMode = Find<Button>("btnEventMode");
            eventMode.PerformClick();
            Assert.Equal("&Eventmodus aus", eventMode.Text);
            // The next poll finds no device 1, reports it as disconnected and ends its thread.
            WriteReaders(SecondReader);
            Assert.True(WaitFor(() => !eventMode.Enabled));
            Assert.Equal("&Eventmodus ein", eventMode.Text);
            Assert.False(Find<Button>("btnReadKey").Enabled || Find<Button>("btnReadPages").Enabled);
            // Since only stopEventMode clears the stub's run, this shows that the form itself
            // stopped event mode on the unplug.
            Assert.False(KPCallBack.getInstance().EventModeStarted);
        }
    }
}
