/*
 * Runs the linked-data flow end to end. The test widens TestServer's data with a multivalue
 * reference attribute and extra Person and Server entities, then connects and fills
 * LinkedDataForm's combo boxes by reflection. It downloads and checks the sheet layout and the
 * log, then checks the choices a new form restores and the values an upload writes back to the
 * server.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using PelvevelExcelTools;
using PelvevelExcelTools.Forms;
using PribeRia.Pelvevel;
using Xunit;

namespace PelvevelTests
{
    [Collection("AddIn")]
    public class LinkedDataTests
    {
        private static void Select(LinkedDataForm form, string box, string id)
        {
            ComboBox combo = AddIn.Get<ComboBox>(form, box);
            // An item that is neither template nor attribute throws InvalidCastException, and an
            // id with no item makes First throw InvalidOperationException.
            combo.SelectedItem = combo.Items.Cast<object>().First(i => (i is PelvevelTemplate ? ((PelvevelTemplate)i).Id : ((PelvevelAttribute)i).Id) == id);
        }

        [Fact]
        public void LinkedRowsPresentedUnderTheAttributeToUpdateAndUploadedBack()
        {
            // Each searched text must appear verbatim in TestServer.Data, or Replace leaves the
            // data unchanged and the assertions below fail. Attribute 103 references template 2,
            // and servers 2003 and 2004 point at persons 1000 and 1002 through attribute 204.
            string data = TestServer.Data
                .Replace("<attribute id='102' name='E-mail' code='email' datatype='string' selected='true' />",
                    "<attribute id='102' name='E-mail' code='email' datatype='string' selected='true' /><attribute id='103' name='Servers' code='servers' datatype='reference' multivalue='true'><reference>2</reference></attribute>")
                .Replace("</pelvevel-data>", "<entity id='1002' name='Carol' template='1' folder='13'><value attribute='101'>Carol</value><value attribute='102'>carol@example.invalid</value></entity>"
                    + "<entity id='1003' name='Nobody' template='1' folder='13'><value attribute='101'>Nobody</value></entity>"
                    + "<entity id='2003' name='app01' template='2' folder='11'><value attribute='201'>app01</value><value attribute='204' ref='1000' /></entity>"
                    + "<entity id='2004' name='mail01' template='2' folder='11'><value attribute='201'>mail01</value><value attribute='204' ref='1002' /></entity></pelvevel-data>");
            using (TestServer server = new TestServer(data))
            {
                PelvevelExcelAddIn addIn = AddIn.Reset(server);
                addIn.ConnectToPelvevel();
                AddIn.Choose(AddIn.Ribbon.TemplateSelect, "Person");

                LinkedDataForm form = new LinkedDataForm();
                form.Show();
                // Master attribute 101 is matched against target attribute 204, 102 and 201 are
                // the ones shown, and 103 is the master attribute to update.
                Select(form, "TargetTemplateBox", "2");
                Select(form, "MasterMatchingAttributeBox", "101");
                Select(form, "TargetMatchingAttributeBox", "204");
                Select(form, "MasterPresentationAttributeBox", "102");
                Select(form, "TargetPresentationAttributeBox", "201");
                Select(form, "MasterUpdatingBox", "103");
                // The filter excludes entity 1003, so three persons come down and B5 stays empty.
                AddIn.Get<TextBox>(form, "EQLBox").Text = "entity.name != 'Nobody'";
                Assert.True(AddIn.Get<Button>(form, "DownloadButton").Enabled);
                AddIn.Click(form, "DownloadButton_Click");

                // Each linked server gets its own column headed by the updating attribute's code.
                // Person 1000 has two linked servers (web01, app01), so "servers" appears twice
                // and column 6 stays empty.
                Assert.Equal(new object[] { "#Row#", "#Entity#", "email", "servers", "servers", null }, Enumerable.Range(1, 6).Select(c => AddIn.Sheet.GetValue(1, c)));
                Assert.Equal(new object[] { 1.0, 1000.0, "alice@example.invalid", "web01", "app01" }, Enumerable.Range(1, 5).Select(c => AddIn.Sheet.GetValue(2, c)));
                // Person 1001 has no e-mail and no linked server, yet keeps its row.
                Assert.Equal(new object[] { 2.0, 1001.0, null, null, null }, Enumerable.Range(1, 5).Select(c => AddIn.Sheet.GetValue(3, c)));
                Assert.Equal(new object[] { 3.0, 1002.0, "carol@example.invalid", "mail01", null }, Enumerable.Range(1, 5).Select(c => AddIn.Sheet.GetValue(4, c)));
                Assert.Null(AddIn.Value("B5"));
                Assert.Equal("Name: Servers\nType: reference\nUnique: false", AddIn.Comment("E1"));
                // Excel stores colours as OLE values, so the expected colour of header cell D1 is
                // converted with ColorTranslator.ToOle.
                Assert.Equal(System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightGreen), AddIn.Sheet.GetFormat(1, 4, "Color"));
                Assert.Contains("Completed downloading of 3 rows, 2 of them with linked Server rows.", AddIn.Log);

                // the saved choices come back
                LinkedDataForm again = new LinkedDataForm();
                again.Show();
                Assert.Equal("2", ((PelvevelTemplate)AddIn.Get<ComboBox>(again, "TargetTemplateBox").SelectedItem).Id);
                Assert.Equal("201", ((PelvevelAttribute)AddIn.Get<ComboBox>(again, "TargetPresentationAttributeBox").SelectedItem).Id);
                Assert.Equal("103", ((PelvevelAttribute)AddIn.Get<ComboBox>(again, "MasterUpdatingBox").SelectedItem).Id);
                Assert.Equal("entity.name != 'Nobody'", AddIn.Get<TextBox>(again, "EQLBox").Text);

                // The upload runs synchronously on the test thread with a worker that has no
                // pending cancel.
                addIn.UploadData(true, AddIn.Worker(false), new DoWorkEventArgs(null));
                // After the upload, the entity id cell holds a status text in place of the id.
                Assert.Equal("Updated [ID: 1000]", AddIn.Value("B2"));
                // Reading the attribute back from the server shows both linked server names stored
                // for person 1000.
                Assert.Equal(new[] { "web01", "app01" }, PelvevelLoader.LoadSingleAttributeValuesForEntity("servers", "1000", server.Connection()).Select(v => v.Value));
            }
        }
    }
}
