/*
 * Prepares the active worksheet for a template upload and logs progress to a form. DownloadHeaders
 * marks row 1 and column A as header areas, reads an optional XML column filter from settings
 * keyed by the environment URL and template id, queries the selected template's attributes, and
 * writes one attribute code per column from B1 onward, each with a descriptive comment. It then
 * numbers the existing data rows in column A. Any exception inside it is caught and passed to
 * WriteLog, which creates the log form on first use and runs the append on the form's thread when
 * called from another thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using PribeRia.Pelvevel;
using PelvevelExcelTools.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using PelvevelExcelTools.Properties;

namespace PelvevelExcelTools
{
    public sealed partial class PelvevelExcelAddIn
    {
        public void DownloadHeaders()
        {
            try
            {
                Worksheet currentSheet = Application.ActiveWorkbook.ActiveSheet;

                //
                //Create header row; a sheet not prepared yet first gets a free row and column
                //
                if (Convert.ToString(currentSheet.Range["A1", System.Type.Missing].Value) != "#Row#")
                {
                    currentSheet.Rows[1, System.Type.Missing].Insert();
                    currentSheet.Columns[1, System.Type.Missing].Insert();
                }
                Range range = currentSheet.Range["B1", Type.Missing];

                currentSheet.Range["A:A", System.Type.Missing].Font.Bold = true;
                currentSheet.Range["1:1", System.Type.Missing].Font.Bold = true;
                // Old comments in row 1 are removed first, since A1 and each header cell get a new
                // comment below.
                currentSheet.Range["1:1", System.Type.Missing].ClearComments();
                currentSheet.Range["1:1", System.Type.Missing].Interior.Color = ColorTranslator.ToOle(Color.LightBlue);
                currentSheet.Range["A:A", System.Type.Missing].Interior.Color = ColorTranslator.ToOle(Color.LightBlue);
                currentSheet.Range["A1", System.Type.Missing].Value = "#Row#";
                currentSheet.Range["A1", System.Type.Missing].AddComment("Needs a value if this row is to be uploaded.");

                PelvevelTemplate template = (PelvevelTemplate)Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag;
                var environmentUrl = Settings.Default.PELVEVEL_URL;
                Regex rgx = new Regex("[^a-zA-Z0-9]");
                // Each character that is not a letter or digit becomes "-" and the result is
                // lowercased, so "Test.Server" gives "test-server"; EncodeLocalName then makes it
                // usable as an XML element name.
                environmentUrl = System.Xml.XmlConvert.EncodeLocalName(rgx.Replace(environmentUrl, "-").ToLower());
                var includeColumns = new List<string>();
                // With no filter setting, includeColumns stays empty, and the check below then
                // writes every attribute.
                if (!string.IsNullOrEmpty(Settings.Default.PELVEVEL_TEMPLATE_FILTER))
                {
                    var doc = XDocument.Parse(Settings.Default.PELVEVEL_TEMPLATE_FILTER);
                    var root = doc.Root;
                    // First, check sandbox.
                    var sandbox = root.Element(environmentUrl);
                    if (sandbox != null)
                    {
                        // The filter's child elements are named from the template id, so id 42 is
                        // looked up as "template42".
                        var templateElemName = "template" + template.Id;
                        var templateElem = sandbox.Element(templateElemName);
                        if (templateElem != null)
                        {
                            foreach (XElement attrElem in templateElem.Elements("checked-attribute"))
                            {
                                includeColumns.Add(attrElem.Value);
                            }
                        }
                    }
                }

                WriteLog("Downloading headers for " + template.Name + ".");

                string queryText = "select template from template where template.id = " + template.Id;

                XDocument queryResults = LocalPelvevelConnection.PelvevelSearch(queryText);

                foreach (XElement templateElem in queryResults.Root.Elements("template"))
                {
                    foreach (XElement classElem in templateElem.Elements("class"))
                    {
                        foreach (XElement attrElem in classElem.Elements("attribute"))
                        {
                            var classAttrId = attrElem.Element("class-attribute-id").Value;
                            // An attribute is written when no filter applies or when its
                            // class-attribute-id is one of the checked ids for this environment
                            // and template.
                            if (includeColumns.Count == 0 || includeColumns.Contains(classAttrId))
                            {
                                var dataType = attrElem.Element("datatype").Value;
                                var name = attrElem.Element("name").Value;
                                var unique = attrElem.Element("unique").Value;
                                // Attributes without a code element still get a column, headed by
                                // this placeholder.
                                var code = "#no_code#";
                                if (attrElem.Element("code") != null)
                                {
                                    code = attrElem.Element("code").Value;
                                }
                                range.Value = code;
                                range.AddComment("Name: " + name + "\n" + "Type: " + dataType + "\n" + "Unique: " + unique);
                                currentSheet.Columns[range.Column, System.Type.Missing].AutoFit();
                                // The next header goes one column to the right, so columns follow
                                // the order of classes and attributes in the query result.
                                range = range.Offset[0, 1];
                            }
                        }
                    }
                }

                Range values = currentSheet.Range["B2", System.Type.Missing];
                Range statuses = currentSheet.Range["C2", System.Type.Missing];
                Range messages = currentSheet.Range["D2", System.Type.Missing];
                Range rows = currentSheet.Range["A2", System.Type.Missing];

                // Numbering continues while column B, C or D of the current row has content and
                // stops at the first row where all three are empty. Column A gets the row number
                // minus one, so row 2 gets 1, row 3 gets 2.
                while (!string.IsNullOrEmpty(Convert.ToString(values.Value)) || !string.IsNullOrEmpty(Convert.ToString(statuses.Value)) || !string.IsNullOrEmpty(Convert.ToString(messages.Value)))
                {
                    rows.Value = rows.Row - 1;
                    values = values.Offset[1, 0];
                    statuses = statuses.Offset[1, 0];
                    messages = messages.Offset[1, 0];
                    rows = rows.Offset[1, 0];
                }
            }
            catch (Exception ex)
            {
                WriteLog("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Appends a timestamped line in HH:mm:ss form to the log box; ShowLog only decides whether
        /// the form is shown and raised, and the entry is added either way.
        /// </summary>
        public void WriteLog(string logEntry)
        {
            if (actionForm == null)
            {
                actionForm = new ActionForm();
            }
            // The same steps are kept in a delegate so they can be run on the form's own thread.
            System.Windows.Forms.MethodInvoker mi = delegate () {
                if (ShowLog)
                {
                    actionForm.Show();
                    actionForm.BringToFront();
                }
                actionForm.LogBox.AppendText(DateTime.Now.ToString("HH:mm:ss") + ": " + logEntry + Environment.NewLine);
                actionForm.Refresh();
            };
            // From another thread, Invoke runs the delegate on the form's thread and waits for it;
            // otherwise the steps run directly below.
            if (actionForm.InvokeRequired)
            {
                actionForm.Invoke(mi);
            }
            else
            {
                if (ShowLog)
                {
                    actionForm.Show();
                    actionForm.BringToFront();
                }
                actionForm.LogBox.AppendText(DateTime.Now.ToString("HH:mm:ss") + ": " + logEntry + Environment.NewLine);
                actionForm.Refresh();
            }
        }
        /// <summary>
        /// Performs the same steps as WriteLog but always on the calling thread, without the
        /// InvokeRequired check.
        /// </summary>
        public void WriteLog_OLD(string logEntry)
        {
            if (actionForm == null)
            {
                actionForm = new ActionForm();
            }
            if (ShowLog)
            {
                actionForm.Show();
                actionForm.BringToFront();
            }
            actionForm.LogBox.AppendText(DateTime.Now.ToString("HH:mm:ss") + ": " + logEntry + Environment.NewLine);
            actionForm.Refresh();
        }
    }
}
