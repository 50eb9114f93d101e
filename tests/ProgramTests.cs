/*
 * Tests Program.Main from end to end against a real settings file and checks the exact lines
 * saved. Each test gets its own temporary folder and file from the constructor, and Dispose
 * removes the folder. Run starts a WinForms timer before calling Main, so the timer's ticks can
 * answer the session dialog while Main waits on it. Other tests cover argument splitting and the
 * "#---H>" history line kept when a value changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LandeLio
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Holds comments, a blank line, session B lines between session A lines, and a URL whose
        /// value contains "=", so the tests can check that layout and values survive saving.
        /// </summary>
        const string Settings =
            "# host sessions\n" +
            "hostaccess=A\n" +
            "\n" +
            "hostaccess.A.commlink.JSAPI.SABREDriver=drvA\n" +
            "# session B\n" +
            "hostaccess.B.commlink.JSAPI.SABREDriver=drvB\n" +
            "hostaccess.B.commlink.JSAPI.SABSERVURL=http://b/?x=1\n" +
            "hostaccess.A.commlink.JSAPI.lineIATA=AA\n" +
            "# end\n";

        /// <summary>
        /// xUnit makes a new instance per test, so each test works in its own random folder.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string _path;

        public ProgramTests()
        {
            Directory.CreateDirectory(_folder);
            _path = Path.Combine(_folder, "qik.properties");
            File.WriteAllText(_path, Settings);
        }

        public void Dispose()
        {
            // The failed-save test has already deleted the folder, so Dispose must not assume it
            // exists.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        string[] SavedLines()
        {
            return File.ReadAllLines(_path);
        }

        /// <summary>
        /// Runs Main while a timer answers the dialog: first Ok with nothing selected, which must
        /// leave the dialog open, then the session with Ok, or Cancel when it is not listed.
        /// </summary>
        int Run(string session, Action beforeAnswer, params string[] arguments)
        {
            bool emptyOkClicked = false;
            // This is the Forms timer, which ticks only while this thread pumps messages, which
            // the open dialog does.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    Form dialog = Application.OpenForms.OfType<SessionSelection>().FirstOrDefault();
                    if (dialog == null)
                    {
                        return;
                    }
                    if (!emptyOkClicked)
                    {
                        emptyOkClicked = true;
                        ((Button)dialog.Controls["btnOk"]).PerformClick();
                        return;
                    }
                    // Stopping first keeps a later tick from pressing buttons again after the
                    // answer.
                    timer.Stop();
                    beforeAnswer?.Invoke();
                    ListBox list = (ListBox)dialog.Controls["lstBoxSelection"];
                    list.SelectedItem = session;
                    ((Button)dialog.Controls[list.SelectedItem == null ? "btnCancel" : "btnOk"]).PerformClick();
                };
                timer.Start();
                return Program.Main(new[] { _path }.Concat(arguments).ToArray());
            }
        }

        [Fact]
        public void ChangingASettingChangesOnlyTheChosenSession()
        {
            // The old B driver line must stay as a "#---H>" history line right above its new
            // value, while A's driver line stays as it was.
            Assert.Equal(0, Run("B", null, "Driver=new"));
            Assert.Equal(new[] {
                "# host sessions",
                "hostaccess=A",
                "",
                "hostaccess.A.commlink.JSAPI.SABREDriver=drvA",
                "# session B",
                "#---H>hostaccess.B.commlink.JSAPI.SABREDriver=drvB",
                "hostaccess.B.commlink.JSAPI.SABREDriver=new",
                "hostaccess.B.commlink.JSAPI.SABSERVURL=http://b/?x=1",
                "hostaccess.A.commlink.JSAPI.lineIATA=AA",
                "# end" }, SavedLines());

            // Switching from A, which has lineIATA, to B, which has none, must not leave A's entry
            // selected.
            QikProperties file = QikProperties.Load(_path);
            file.HostSession = "A";
            file.HostSession = "B";
            Assert.Null(file.LineIata);
        }

        [Fact]
        public void MissingSettingIsAppendedAndUnknownTypeWritesNothing()
        {
            // B has no lineIATA line, so it is added at the end, and the test expects no line at
            // all for "Unknown".
            Assert.Equal(0, Run("B", null, "LineIata=BB", "Unknown=1"));
            Assert.Equal(Settings.TrimEnd('\n').Split('\n').Concat(new[] {
                "hostaccess.B.commlink.JSAPI.lineIATA=BB" }), SavedLines());
        }

        [Fact]
        public void CancelLeavesTheFileUnchanged()
        {
            Assert.Equal(1, Run(null, null, "Driver=new"));
            Assert.Equal(Settings, File.ReadAllText(_path));
        }

        [Fact]
        public void FailedSaveReturnsTwoWithoutThrowing()
        {
            // Deleting the folder before the answer makes saving fail.
            Assert.Equal(2, Run("A", () => Directory.Delete(_folder, true), "Driver=new"));
        }

        [Fact]
        public void LineSplitsAtFirstEqualsAndSameValueAddsNoSecondHistory()
        {
            QikPropertiesEntry entry = new QikPropertiesEntry();
            // Split at the first "=": key "key", value "a=b"; setting "c" twice keeps only one
            // history line.
            entry.SetKeyAndValue("key=a=b");
            entry.Value = "c";
            entry.Value = "c";
            Assert.Equal("#---H>key=a=b" + Environment.NewLine + "key=c", entry.ToString());
        }
    }
}
