/*
 * Checks the add-in's start-up state and ConnectToPelvevel against a TestServer with a good and a
 * wrong password. The "AddIn" collection keeps these tests from running in parallel with the other
 * classes that share the static host.
 */
using System.Linq;
using PelvevelExcelTools;
using Xunit;

namespace PelvevelTests
{
    [Collection("AddIn")]
    public class AddInStartTests
    {
        [Fact]
        public void RibbonLoadsWithTheUnregisteredLabel()
        {
            AddIn.Start();
            Assert.Equal(PelvevelExcelAddIn.SYRATEC_PRODUCT_LABEL + " (UNGISTERED)", AddIn.Ribbon.MainRibbonGroup.Label);
            Assert.Equal("PELVEVEL", AddIn.Ribbon.PelvevelImportToolsTab.Label);
            Assert.False(Globals.PelvevelExcelAddIn.IsSoftwareActivated());
        }

        [Fact]
        public void ConnectListsTemplatesAndFoldersAndChoosesTheLatestAgain()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelExcelAddIn addIn = AddIn.Reset(server);
                // The saved latest choices are ids: template "2" is the one labelled Server, and
                // folder "11" is found by its Tag.
                PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_LATEST_TEMPLATE = "2";
                PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_LATEST_FOLDER = "11";
                addIn.ConnectToPelvevel();
                Assert.Equal(new[] { "Person", "Server", "Settings" }, AddIn.Ribbon.TemplateSelect.Items.Select(i => i.Label));
                Assert.Equal("Server", AddIn.Ribbon.TemplateSelect.SelectedItem.Label);
                // Child folders follow their parent with three leading spaces in the label, while
                // the Tag holds the plain id.
                Assert.Equal(new[] { "IT", "   Servers", "   Old" }, AddIn.Ribbon.FolderSelect.Items.Select(i => i.Label));
                Assert.Equal("11", AddIn.Ribbon.FolderSelect.SelectedItem.Tag);
                Assert.True(AddIn.Ribbon.Download.Enabled && AddIn.Ribbon.Upload.Enabled && AddIn.Ribbon.Disconnect.Enabled);
                Assert.False(AddIn.Ribbon.Connect.Enabled);
                Assert.Contains("Connection successful.", AddIn.Log);
            }
        }

        [Fact]
        public void WrongPasswordIsLoggedAsNotSuccessful()
        {
            using (TestServer server = new TestServer())
            {
                // "wrong" becomes TempPWD, so the server refuses the login and its 401 status
                // reaches the log as details.
                PelvevelExcelAddIn addIn = AddIn.Reset(server, "wrong");
                addIn.ConnectToPelvevel();
                // The lists stay as Reset cleared them, and the ribbon keeps its unconnected
                // button state.
                Assert.Empty(AddIn.Ribbon.TemplateSelect.Items);
                Assert.Contains("Connection NOT succesful. Check connection settings.", AddIn.Log);
                Assert.Contains("Details: ", AddIn.Log);
                Assert.Contains("401", AddIn.Log);
                Assert.True(AddIn.Ribbon.Connect.Enabled);
                Assert.False(AddIn.Ribbon.Download.Enabled);
            }
        }
    }
}
