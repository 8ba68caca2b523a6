/*
 * Tests drive the Excel add-in the way a user would. They set controls on its forms, call click
 * handlers by name through the AddIn helper, and then check Settings.Default, the worksheet cells
 * and the log text. The [Collection("AddIn")] attribute puts the tests in one xUnit collection, so
 * they never run in parallel; this matters because they share Settings.Default, the ribbon and the
 * sheet. Most tests first call Connected: it resets the add-in to a TestServer, connects, and
 * picks a template. That choice decides which per-server, per-template download and upload options
 * are read and saved. Download tests check the sheet layout, filters, limits and the unregistered
 * cap. Upload tests write rows with UploadSheet and then check the per-row results and the
 * server's data.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ExcelHost;
using PelvevelExcelTools;
using PelvevelExcelTools.Forms;
using PribeRia.Pelvevel;
using Xunit;
using Settings = PelvevelExcelTools.Properties.Settings;

namespace PelvevelTests
{
    [Collection("AddIn")]
    public class RibbonJobTests
    {
        /// <summary>
        /// Resets, connects and selects a template. Download, upload and option forms all depend on
        /// a chosen template.
        /// </summary>
        private static PelvevelExcelAddIn Connected(TestServer server, string template = "Server")
        {
            PelvevelExcelAddIn addIn = AddIn.Reset(server);
            addIn.ConnectToPelvevel();
            AddIn.Choose(AddIn.Ribbon.TemplateSelect, template);
            return addIn;
        }

        /// <summary>
        /// Appends count person entities with ids from 3000 and names P0, P1 and so on, all in
        /// template 1 and folder 13, just before the closing tag. For example, 12 gives ids 3000
        /// through 3011.
        /// </summary>
        private static string ManyPeople(int count)
        {
            string people = string.Concat(Enumerable.Range(0, count).Select(i => "<entity id='" + (3000 + i) + "' name='P" + i + "' template='1' folder='13'><value attribute='101'>P" + i + "</value></entity>"));
            return TestServer.Data.Replace("</pelvevel-data>", people + "</pelvevel-data>");
        }

        [Fact]
        public void ConnectionSettingsKeepThePasswordOnlyWhenAsked()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = AddIn.Reset(server);
                SettingsForm form = new SettingsForm();
                form.Show();
                // Port 1 is not the test server, so this first save only exercises how the
                // settings are stored.
                AddIn.Get<TextBox>(form, "UrlBox").Text = "http://127.0.0.1:1/api/other";
                AddIn.Get<TextBox>(form, "UidBox").Text = "someone";
                AddIn.Get<TextBox>(form, "PwdBox").Text = "secret";
                // With saving unchecked, the stored password setting becomes empty and the
                // password lives only in TempPWD for the session.
                AddIn.Get<CheckBox>(form, "SavePasswordBox").Checked = false;
                AddIn.Click(form, "SaveButton_Click");
                Assert.Equal("http://127.0.0.1:1/api/other", Settings.Default.PELVEVEL_URL);
                Assert.Equal("", Settings.Default.PELVEVEL_PWD);
                Assert.Equal("secret", addIn.TempPWD);

                SettingsForm again = new SettingsForm();
                again.Show();
                Assert.Equal("someone", AddIn.Get<TextBox>(again, "UidBox").Text);
                Assert.False(AddIn.Get<CheckBox>(again, "SavePasswordBox").Checked);
                // the session's password is shown again, so Ok keeps it
                Assert.Equal("secret", AddIn.Get<TextBox>(again, "PwdBox").Text);
                // Switches to the real server and turns on saving of the password.
                AddIn.Get<TextBox>(again, "UrlBox").Text = server.Url();
                AddIn.Get<TextBox>(again, "UidBox").Text = "tester";
                AddIn.Get<TextBox>(again, "PwdBox").Text = "pw";
                AddIn.Get<CheckBox>(again, "SavePasswordBox").Checked = true;
                AddIn.Click(again, "SaveButton_Click");
                // saved encrypted, and the connection reads it back
                Assert.NotEqual("pw", Settings.Default.PELVEVEL_PWD);
                // Clearing TempPWD makes ConnectToPelvevel use the stored encrypted setting, and
                // the filled template list shows that it was read back correctly.
                addIn.TempPWD = null;
                addIn.ConnectToPelvevel();
                Assert.NotEmpty(AddIn.Ribbon.TemplateSelect.Items);
                SettingsForm third = new SettingsForm();
                third.Show();
                // The third form shows the decrypted password with saving checked.
                Assert.Equal("pw", AddIn.Get<TextBox>(third, "PwdBox").Text);
                Assert.True(AddIn.Get<CheckBox>(third, "SavePasswordBox").Checked);
            }
        }

        [Fact]
        public void FolderListFollowsTheChosenTemplateAndBothAreRemembered()
        {
            using (TestServer server = new TestServer())
            {
                Connected(server, "Person");
                // The folder list is filled for the chosen template, and the choice is stored as
                // the template id "1".
                Assert.Equal(new[] { "IT", "People" }, AddIn.Ribbon.FolderSelect.Items.Select(i => i.Label));
                Assert.Equal("1", Settings.Default.PELVEVEL_LATEST_TEMPLATE);
                AddIn.Choose(AddIn.Ribbon.TemplateSelect, "Settings");
                // A template without folders shows one placeholder entry, and Upload becomes
                // disabled.
                Assert.Equal(new[] { "No folders available" }, AddIn.Ribbon.FolderSelect.Items.Select(i => i.Label));
                Assert.False(AddIn.Ribbon.Upload.Enabled);
                AddIn.Choose(AddIn.Ribbon.TemplateSelect, "Server");
                AddIn.Choose(AddIn.Ribbon.FolderSelect, "Old");
                // The folder choice is stored by id, and Upload is enabled again once a real
                // folder is chosen.
                Assert.Equal("12", Settings.Default.PELVEVEL_LATEST_FOLDER);
                Assert.True(AddIn.Ribbon.Upload.Enabled);
            }
        }

        /// <summary>
        /// Shows the form so its load step fills the controls from the saved options.
        /// </summary>
        private static DownloadOptionsForm OpenDownloadOptions()
        {
            DownloadOptionsForm form = new DownloadOptionsForm();
            form.Show();
            return form;
        }

        /// <summary>
        /// Turns off SelectAllWithValues, then checks exactly the attributes whose Code is among
        /// codes and unchecks all others.
        /// </summary>
        private static void CheckOnly(DownloadOptionsForm form, params string[] codes)
        {
            AddIn.Get<CheckBox>(form, "SelectAllWithValues").Checked = false;
            CheckedListBox attributes = AddIn.Get<CheckedListBox>(form, "AttributeBox");
            for (int i = 0; i < attributes.Items.Count; i++) attributes.SetItemChecked(i, codes.Contains(((PelvevelAttribute)attributes.Items[i]).Code));
        }

        [Fact]
        public void DownloadOptionsAreSavedPerServerAndTemplate()
        {
            using (TestServer server = new TestServer())
            {
                Connected(server);
                DownloadOptionsForm form = OpenDownloadOptions();
                ComboBox attribute = AddIn.Get<ComboBox>(form, "FilterSelection1");
                attribute.SelectedItem = attribute.Items.OfType<PelvevelAttribute>().First(a => a.Code == "os");
                AddIn.Get<ComboBox>(form, "FilterOperator1").SelectedItem = "LIKE";
                // "*" is the wildcard as typed; it becomes "%" in the query.
                AddIn.Get<TextBox>(form, "FilterCriteria1").Text = "Lin*";
                CheckOnly(form, "hostname", "tags");
                AddIn.Get<ComboBox>(form, "IncludeHiddenSelection").SelectedIndex = 1;
                AddIn.Get<ComboBox>(form, "LimitNumberSelection").SelectedIndex = 2;
                AddIn.Click(form, "SaveButton_Click");

                // The reopened form must show every saved value, including the checked attributes
                // and both combo indexes.
                DownloadOptionsForm again = OpenDownloadOptions();
                Assert.Equal("os", ((PelvevelAttribute)AddIn.Get<ComboBox>(again, "FilterSelection1").SelectedItem).Code);
                Assert.Equal("LIKE", AddIn.Get<ComboBox>(again, "FilterOperator1").SelectedItem);
                Assert.Equal("Lin*", AddIn.Get<TextBox>(again, "FilterCriteria1").Text);
                Assert.Equal(new[] { "hostname", "tags" }, AddIn.Get<CheckedListBox>(again, "AttributeBox").CheckedItems.OfType<PelvevelAttribute>().Select(a => a.Code).OrderBy(c => c));
                Assert.Equal(1, AddIn.Get<ComboBox>(again, "IncludeHiddenSelection").SelectedIndex);
                Assert.Equal(2, AddIn.Get<ComboBox>(again, "LimitNumberSelection").SelectedIndex);

                // another template has its own options
                AddIn.Choose(AddIn.Ribbon.TemplateSelect, "Person");
                DownloadOptionsForm person = OpenDownloadOptions();
                // The Person template shows defaults: empty criteria and SelectAllWithValues
                // checked.
                Assert.Equal("", AddIn.Get<TextBox>(person, "FilterCriteria1").Text);
                Assert.True(AddIn.Get<CheckBox>(person, "SelectAllWithValues").Checked);
            }
        }

        [Fact]
        public void DownloadWritesEntitiesWithHeadersAndMultipleValues()
        {
            // a date value without an offset is shorter than 20 characters
            using (TestServer server = new TestServer(TestServer.Data.Replace("10:00:00 EET", "10:00:00")))
            {
                PelvevelExcelAddIn addIn = Connected(server);
                DoWorkEventArgs e = new DoWorkEventArgs(null);
                // A worker that does not ask to cancel lets the whole download run. Numbers come
                // back from cells as doubles.
                addIn.DownloadEntities(AddIn.Worker(false), e);
                Assert.Equal("#Row#", AddIn.Value("A1"));
                Assert.Equal("#Entity#", AddIn.Value("B1"));
                // hidden and deleted entities are left out by default
                Assert.Equal(2000.0, AddIn.Value("B2"));
                Assert.Null(AddIn.Value("B3"));
                Assert.Equal(1.0, AddIn.Value("A2"));
                // Attribute headers start at column 3. The multi-valued "tags" attribute gets one
                // column per value, so its header appears twice.
                Assert.Equal(new object[] { "hostname", "tags", "tags", "os", "owner", "cpu", "installed", "mails", "attachment" },
                    Enumerable.Range(3, 9).Select(c => AddIn.Sheet.GetValue(1, c)));
                // Values keep their types: cpu is the number 4.0 and installed is a DateTime.
                Assert.Equal(new object[] { "web01", "web", "prod", "Linux", "Alice", 4.0, new DateTime(2014, 1, 1, 10, 0, 0) },
                    Enumerable.Range(3, 7).Select(c => AddIn.Sheet.GetValue(2, c)));
                // Each header cell gets a comment with the name, type and unique flag, here "Name:
                // Tags", "Type: string" and "Unique: false".
                Assert.Equal("Name: Tags\nType: string\nUnique: true".Replace("true", "false"), AddIn.Comment("D1"));
                Assert.Contains("Completed downloading of 1 rows.", AddIn.Log);
                Assert.False(e.Cancel);
            }
        }

        [Fact]
        public void DownloadHonoursSavedFilterLimitsAndTheUnregisteredCap()
        {
            // With 12 extra people there are more than 10 persons, so the unregistered cap
            // applies. The ten rows are the two existing persons, then 3000 through 3007, which
            // puts 1001 in B3 and 3007 in B11.
            using (TestServer server = new TestServer(ManyPeople(12)))
            {
                PelvevelExcelAddIn addIn = Connected(server, "Person");
                addIn.DownloadEntities(AddIn.Worker(false), new DoWorkEventArgs(null));
                Assert.Contains("Unregistered version: Maximum 10 rows downloaded!", AddIn.Log);
                Assert.Equal(1001.0, AddIn.Value("B3"));
                Assert.Equal(3007.0, AddIn.Value("B11"));
                Assert.Null(AddIn.Value("B12"));

                AddIn.Choose(AddIn.Ribbon.TemplateSelect, "Server");
                DownloadOptionsForm form = OpenDownloadOptions();
                // The free EQL, the hidden and deleted choices, and the folder limit are saved
                // together. With folder "Old" chosen, entities 2001 and 2002 come back.
                AddIn.Get<TextBox>(form, "EQLBox").Text = "$os$ = 'Windows' OR $os$ IS NULL";
                AddIn.Get<ComboBox>(form, "IncludeHiddenSelection").SelectedIndex = 1;
                AddIn.Get<ComboBox>(form, "IncludeDeletedSelection").SelectedIndex = 1;
                AddIn.Get<ComboBox>(form, "LimitFolderSelection").SelectedIndex = 1;
                AddIn.Click(form, "SaveButton_Click");
                AddIn.Choose(AddIn.Ribbon.FolderSelect, "Old");
                addIn.DownloadEntities(AddIn.Worker(false), new DoWorkEventArgs(null));
                Assert.Equal(new object[] { 2001.0, 2002.0, null }, new[] { "B2", "B3", "B4" }.Select(AddIn.Value));
                // The owner column is found by its header text, since column positions follow the
                // chosen attributes.
                Assert.Equal("Bob", AddIn.Sheet.GetValue(2, Enumerable.Range(3, 9).First(c => (string)AddIn.Sheet.GetValue(1, c) == "owner")));

                // '*01' becomes '%01', which must reach the server as written
                form = OpenDownloadOptions();
                // The EQL is cleared and hidden entities are excluded again, which drops the
                // hidden db01. Of the hostnames ending in "01", entities 2000 and 2002 remain.
                AddIn.Get<TextBox>(form, "EQLBox").Text = "";
                ComboBox attribute = AddIn.Get<ComboBox>(form, "FilterSelection1");
                attribute.SelectedItem = attribute.Items.OfType<PelvevelAttribute>().First(a => a.Code == "hostname");
                AddIn.Get<ComboBox>(form, "FilterOperator1").SelectedItem = "LIKE";
                AddIn.Get<TextBox>(form, "FilterCriteria1").Text = "*01";
                AddIn.Get<ComboBox>(form, "IncludeHiddenSelection").SelectedIndex = 0;
                AddIn.Get<ComboBox>(form, "LimitFolderSelection").SelectedIndex = 0;
                AddIn.Click(form, "SaveButton_Click");
                addIn.DownloadEntities(AddIn.Worker(false), new DoWorkEventArgs(null));
                Assert.Equal(new object[] { 2000.0, 2002.0, null }, new[] { "B2", "B3", "B4" }.Select(AddIn.Value));

                // the built filter applies to the whole saved EQL, its OR included
                form = OpenDownloadOptions();
                AddIn.Get<TextBox>(form, "EQLBox").Text = "$os$ IS NULL OR $os$ = 'Linux'";
                // The saved filter row still holds hostname LIKE, now "web*". Only 2000, web01
                // with os Linux, matches both it and the EQL.
                AddIn.Get<TextBox>(form, "FilterCriteria1").Text = "web*";
                AddIn.Click(form, "SaveButton_Click");
                addIn.DownloadEntities(AddIn.Worker(false), new DoWorkEventArgs(null));
                Assert.Equal(new object[] { 2000.0, null }, new[] { "B2", "B3" }.Select(AddIn.Value));
            }
        }

        [Fact]
        public void DownloadCancelledThroughTheWorker()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = Connected(server);
                DoWorkEventArgs e = new DoWorkEventArgs(null);
                // A worker that asks to cancel makes DownloadEntities set e.Cancel, log the
                // cancellation, and leave the sheet untouched.
                addIn.DownloadEntities(AddIn.Worker(true), e);
                Assert.True(e.Cancel);
                Assert.Contains("Download was cancelled by user.", AddIn.Log);
                Assert.Null(AddIn.Value("A1"));
            }
        }

        [Fact]
        public void HeadersFollowTheSavedAttributesAndRowsAreNumbered()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = Connected(server);
                // Pre-fills the sheet with a number in A1 and a few other cells, so the test can
                // see where existing data ends up.
                AddIn.Sheet.SetValue(1, 1, 42.0);
                AddIn.Sheet.SetValue(1, 2, "a");
                AddIn.Sheet.SetValue(2, 2, 4.0);
                AddIn.Sheet.SetValue(3, 3, "b");
                DownloadOptionsForm form = OpenDownloadOptions();
                CheckOnly(form, "os", "cpu");
                AddIn.Click(form, "SaveButton_Click");

                // a sheet not prepared yet (a number in A1 is not "#Row#") is moved aside by one row and one column
                addIn.DownloadHeaders();
                // Each pre-filled value moved down one row and right one column.
                Assert.Equal(new object[] { 42.0, "a", 4.0, "b" }, new[] { "B2", "C2", "C3", "D4" }.Select(AddIn.Value));
                Assert.Equal(new object[] { "#Row#", "os", "cpu", null }, new[] { "A1", "B1", "C1", "D1" }.Select(AddIn.Value));
                Assert.Equal("Name: CPU\nType: integer\nUnique: false", AddIn.Comment("C1"));
                // Rows holding data after the move, sheet rows 2 to 4, are numbered 1 to 3, and
                // the first empty row gets no number.
                Assert.Equal(new object[] { 1.0, 2.0, 3.0, null }, new[] { "A2", "A3", "A4", "A5" }.Select(AddIn.Value));

                // a prepared sheet keeps its place: the headers are written over the old ones
                AddIn.Sheet.SetValue(1, 2, null);
                // With "#Row#" already in A1 the sheet counts as prepared, so nothing moves and
                // only the header cells are rewritten.
                addIn.DownloadHeaders();
                Assert.Equal(new object[] { "#Row#", "os", "cpu", 42.0 }, new[] { "A1", "B1", "C1", "B2" }.Select(AddIn.Value));
                Assert.DoesNotContain("Error", AddIn.Log);
            }
        }

        /// <summary>
        /// Shows the upload options form so it loads the saved options for the current template.
        /// </summary>
        private static UploadOptionsForm OpenUploadOptions()
        {
            UploadOptionsForm form = new UploadOptionsForm();
            form.Show();
            return form;
        }

        [Fact]
        public void UploadOptionsAreSavedPerServerAndTemplateWithTheCharacterSet()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = AddIn.Reset(server);
                // an address without a scheme, which the connection completes, starts with a digit
                Settings.Default.PELVEVEL_URL = server.Url().Substring("http://".Length);
                addIn.ConnectToPelvevel();
                AddIn.Choose(AddIn.Ribbon.TemplateSelect, "Server");
                UploadOptionsForm form = OpenUploadOptions();
                AddIn.Get<ComboBox>(form, "CreateUpdateSelection").SelectedIndex = 1;
                AddIn.Get<ComboBox>(form, "EmptyCellSelection").SelectedIndex = 0;
                // The character-set choice is saved as the global PELVEVEL_UTF8_SUPPORT flag,
                // which is true here.
                AddIn.Get<ComboBox>(form, "UTF8SupportSelection").SelectedIndex = 1;
                AddIn.Click(form, "SaveButton_Click");
                Assert.True(Settings.Default.PELVEVEL_UTF8_SUPPORT);

                UploadOptionsForm again = OpenUploadOptions();
                Assert.Equal(1, AddIn.Get<ComboBox>(again, "CreateUpdateSelection").SelectedIndex);
                Assert.Equal(0, AddIn.Get<ComboBox>(again, "EmptyCellSelection").SelectedIndex);
                Assert.Equal(1, AddIn.Get<ComboBox>(again, "UTF8SupportSelection").SelectedIndex);
                AddIn.Choose(AddIn.Ribbon.TemplateSelect, "Person");
                // The Person template has none of Server's upload choices and opens at index 0.
                Assert.Equal(0, AddIn.Get<ComboBox>(OpenUploadOptions(), "CreateUpdateSelection").SelectedIndex);
            }
        }

        /// <summary>
        /// Writes rows from A1 as strings. Rows may differ in length, and only the given cells are
        /// written.
        /// </summary>
        private static void UploadSheet(params string[][] rows)
        {
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    AddIn.Sheet.SetValue(r + 1, c + 1, rows[r][c]);
        }

        [Fact]
        public void UploadWritesResultsPerRowAndChangesTheServer()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = Connected(server);
                // Row 2 carries entity id 2000 and is updated. Rows without an id are created. The
                // row with an empty "#Row#" is skipped. The unknown "nosuch" column is reported.
                // The two "tags" columns give two values for one attribute.
                UploadSheet(new[] { "#Row#", "#Entity#", "hostname", "tags", "tags", "os", "nosuch" },
                            new[] { "1", "2000", "web01", "web", "new", "Windows", "x" },
                            new[] { "2", "", "app01", "app", "", "Linux" },
                            new[] { "", "", "skipped" },
                            new[] { "3", "", "app02", "", "", "Solaris" });
                AddIn.Choose(AddIn.Ribbon.FolderSelect, "Servers");
                // Results are written to column B under "#Upload Results#", one cell per row, with
                // the skipped row left blank.
                addIn.UploadData(true, AddIn.Worker(false), new DoWorkEventArgs(null));
                Assert.Equal("#Upload Results#", AddIn.Value("B1"));
                Assert.Equal("Updated [ID: 2000]\nColumn header(s) not found: nosuch ", AddIn.Value("B2"));
                Assert.StartsWith("Created", (string)AddIn.Value("B3"));
                Assert.Null(AddIn.Value("B4"));
                Assert.StartsWith("Created", (string)AddIn.Value("B5"));
                // The skipped row is not counted, so the log shows 3 of 3.
                Assert.Contains("Finished uploading 3 rows of total 3 rows.", AddIn.Log);

                PelvevelConnection connection = server.Connection();
                Assert.Equal(new[] { "web", "new" }, PelvevelLoader.LoadSingleAttributeValuesForEntity("tags", "2000", connection).Select(v => v.Value));
                // The created entity is in folder 11, the "Servers" folder chosen before the
                // upload.
                Assert.Equal("11", connection.PelvevelSearch("select entity.folder.id from entity where $hostname$ = 'app01'").Root.Value);
                // by default a list value not on the list is added to it
                Assert.Equal("Solaris", connection.PelvevelSearch("select $os$ from entity where $hostname$ = 'app02'").Root.Value);
            }
        }

        [Fact]
        public void UploadOptionCreateOnlyDiscardsExistingRows()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = Connected(server);
                UploadOptionsForm form = OpenUploadOptions();
                // Index 1 allows creation only. The web01 row matches existing entity 2000 and is
                // discarded, so its os stays Linux, while app03 is created.
                AddIn.Get<ComboBox>(form, "CreateUpdateSelection").SelectedIndex = 1;
                AddIn.Click(form, "SaveButton_Click");
                UploadSheet(new[] { "#Row#", "hostname", "os" }, new[] { "1", "web01", "Windows" }, new[] { "2", "app03", "Linux" });
                addIn.UploadData(true, AddIn.Worker(false), new DoWorkEventArgs(null));
                Assert.Equal("Discarded", AddIn.Value("B2"));
                Assert.Equal("Created", AddIn.Value("B3"));
                Assert.Equal("Linux", server.Connection().PelvevelSearch("select $os$ from entity where entity.id = 2000").Root.Value);
            }
        }

        [Fact]
        public void UnregisteredUploadStopsAtTenRowsAndBatchModeLogsTotals()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = Connected(server, "Person");
                UploadSheet(new[] { "#Row#", "name" });
                // Twelve numbered rows, Q0 to Q11, fill sheet rows 2 to 13. The cap stops after
                // ten, so B11 holds the last result, B12 stays empty, and the log reports 10 of
                // 12.
                for (int i = 0; i < 12; i++) { AddIn.Sheet.SetValue(i + 2, 1, (i + 1).ToString()); AddIn.Sheet.SetValue(i + 2, 2, "Q" + i); }
                addIn.UploadData(true, AddIn.Worker(false), new DoWorkEventArgs(null));
                Assert.Contains("Unregistered version: Maximum 10 rows uploaded!", AddIn.Log);
                Assert.Equal("Created", AddIn.Value("B11"));
                Assert.Null(AddIn.Value("B12"));
                Assert.Contains("Finished uploading 10 rows of total 12 rows.", AddIn.Log);

                AddIn.Reset(server);
                addIn.ConnectToPelvevel();
                AddIn.Choose(AddIn.Ribbon.TemplateSelect, "Person");
                UploadSheet(new[] { "#Row#", "name", "email" }, new[] { "1", "Bob", "bob@example.invalid" }, new[] { "2", "Dora", "" });
                // With false as the first argument, the log gets totals instead of per-row cells.
                // The Bob row updates existing entity 1001 and the Dora row is created.
                addIn.UploadData(false, AddIn.Worker(false), new DoWorkEventArgs(null));
                Assert.Contains("Handled: 2", AddIn.Log);
                Assert.Contains("Updated: 1", AddIn.Log);
                Assert.Contains("Created: 1", AddIn.Log);
                Assert.Equal("bob@example.invalid", server.Connection().PelvevelSearch("select $email$ from entity where entity.id = 1001").Root.Value);
            }
        }

        [Fact]
        public void UploadCancelledThroughTheWorker()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = Connected(server);
                UploadSheet(new[] { "#Row#", "hostname" }, new[] { "1", "app09" });
                DoWorkEventArgs e = new DoWorkEventArgs(null);
                // The cancelling worker stops the upload, and e.Cancel is set.
                addIn.UploadData(true, AddIn.Worker(true), e);
                Assert.True(e.Cancel);
                Assert.Contains("Upload was canceled by user.", AddIn.Log);
            }
        }

        [Fact]
        public void DisconnectClearsListsOrCancelsTheRunningWorker()
        {
            using (TestServer server = new TestServer())
            {
                Connected(server);
                // With the button labelled "Cancel", the handler only requests cancellation on
                // backgroundWorker2 and leaves the lists alone.
                AddIn.Ribbon.Disconnect.Label = "Cancel";
                AddIn.Click(AddIn.Ribbon, "Disconnect_Click");
                Assert.Contains("Cancelling...", AddIn.Log);
                Assert.True(AddIn.Get<BackgroundWorker>(AddIn.Ribbon, "backgroundWorker2").CancellationPending);
                Assert.NotEmpty(AddIn.Ribbon.TemplateSelect.Items);

                AddIn.Ribbon.Disconnect.Label = "Disconnect";
                // With the label "Disconnect", the lists are cleared, Connect and Settings are
                // enabled, and Download and Disconnect are disabled.
                AddIn.Click(AddIn.Ribbon, "Disconnect_Click");
                Assert.Empty(AddIn.Ribbon.TemplateSelect.Items);
                Assert.Empty(AddIn.Ribbon.FolderSelect.Items);
                Assert.True(AddIn.Ribbon.Connect.Enabled && AddIn.Ribbon.Settings.Enabled);
                Assert.False(AddIn.Ribbon.Download.Enabled || AddIn.Ribbon.Disconnect.Enabled);
            }
        }

        [Fact]
        public void LogWindowIsShownAgainAfterClosing()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = AddIn.Reset(server);
                AddIn.Click(AddIn.Ribbon, "ShowLogButton_Click");
                ActionForm log = addIn.actionForm;
                Assert.True(log.Visible);
                // Closing the log window hides it without disposing it, so the next click shows
                // the same instance. The final Hide leaves it hidden for the tests that follow.
                log.Close();
                Assert.False(log.Visible);
                Assert.False(log.IsDisposed);
                AddIn.Click(AddIn.Ribbon, "ShowLogButton_Click");
                Assert.Same(log, addIn.actionForm);
                Assert.True(log.Visible);
                log.Hide();
            }
        }

        /// <summary>
        /// Writes a shell script into a new temporary folder that touches a marker file, and makes
        /// it executable with chmod. It then stores the script's path through setUrl and clicks the
        /// handler. The marker is polled up to 50 times at 100 ms, about five seconds, and the
        /// result is whether it appeared.
        /// </summary>
        private static bool Opened(string handler, Action<string> setUrl)
        {
            // the URL setting points at a script that leaves a marker, so the test sees what Process.Start opened
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            string script = System.IO.Path.Combine(folder, "open.sh"), marker = System.IO.Path.Combine(folder, "opened");
            System.IO.File.WriteAllText(script, "#!/bin/sh\ntouch '" + marker + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            setUrl(script);
            AddIn.Click(AddIn.Ribbon, handler);
            for (int i = 0; i < 50 && !System.IO.File.Exists(marker); i++) System.Threading.Thread.Sleep(100);
            return System.IO.File.Exists(marker);
        }

        [Fact]
        public void BuyAndUserGuideOpenTheirUrlSettings()
        {
            using (TestServer server = new TestServer())
            {
                AddIn.Reset(server);
                // no save touches the two URLs, not even the empty values Mono saves for unread settings
                Settings.Default["SYRATEC_BUY_URL"] = "";
                Settings.Default["SYRATEC_ABOUT_URL"] = "";
                Settings.Default.Save();
                Settings.Default.Reload();
                Assert.StartsWith("http://127.0.0.1/", Settings.Default.SYRATEC_BUY_URL);
                Assert.StartsWith("http://127.0.0.1/", Settings.Default.SYRATEC_ABOUT_URL);
                // Each handler opens the URL held in its own setting, shown by the marker
                // appearing.
                Assert.True(Opened("BuyButton_Click", url => Settings.Default["SYRATEC_BUY_URL"] = url));
                Assert.True(Opened("AboutButton_Click", url => Settings.Default["SYRATEC_ABOUT_URL"] = url));
            }
        }

        [Fact]
        public void RegistrationWithAWrongKeyLeavesTheCopyUnregistered()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = AddIn.Reset(server);
                RegistrationForm form = new RegistrationForm();
                form.Show();
                AddIn.Get<TextBox>(form, "OrganizationBox").Text = "Example Oy";
                AddIn.Get<TextBox>(form, "EmailBox").Text = "a@example.invalid";
                AddIn.Get<TextBox>(form, "FirstNameBox").Text = "Ann";
                AddIn.Get<TextBox>(form, "LastNameBox").Text = "Example";
                // A key that does not validate: the fixed prefix followed by 32 'A' characters.
                AddIn.Get<TextBox>(form, "LicenseKeyBox").Text = "C000000001" + new string('A', 32);
                AddIn.Click(form, "SaveButton_Click");
                Assert.Equal("Example Oy", Settings.Default.SYRATEC_ORGANIZATION);
                // The form details and the key are stored even though activation fails, and the
                // next form shows them again.
                Assert.Equal("C000000001" + new string('A', 32), Settings.Default.SYRATEC_CHECKSUM);
                Assert.Contains("not registered", AddIn.Get<Label>(form, "StatusLabel").Text);
                Assert.False(addIn.IsSoftwareActivated());
                RegistrationForm again = new RegistrationForm();
                again.Show();
                Assert.Equal("Ann", AddIn.Get<TextBox>(again, "FirstNameBox").Text);
            }
        }
    }
}
