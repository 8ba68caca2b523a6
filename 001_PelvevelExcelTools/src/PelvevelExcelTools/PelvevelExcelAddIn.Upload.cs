/*
 * Builds an XML entity set from the active worksheet and sends it through
 * LocalPelvevelConnection.PelvevelUpdate, either as one batch or as one request per row with a
 * result written back beside each row. UploadData first loads the selected template's attributes
 * keyed by code. It then walks the sheet cell by cell: column A marks which rows hold data, row 1
 * from column B holds the attribute codes, and each data row becomes one entity element. Import
 * flags start from defaults and can be overridden by stored upload settings for the current
 * environment URL and template. Cancellation is signalled by throwing an exception with message
 * CANCEL, which the catch turns into e.Cancel; any other failure is only logged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using PribeRia;
using PribeRia.Pelvevel;
using PribeRia.Pelvevel.Web;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using Ribbon = Microsoft.Office.Tools.Ribbon;

namespace PelvevelExcelTools
{
    public sealed partial class PelvevelExcelAddIn
    {
        /// <summary>
        /// Runs on the BackgroundWorker bw, and e is that worker's DoWork argument. With
        /// writeDetailReportToExcel true, each entity is uploaded alone and its outcome is written
        /// into a results column. Otherwise the whole set goes in one call and only counters are
        /// logged. Nothing is rethrown to the caller.
        /// </summary>
        public void UploadData(bool writeDetailReportToExcel, BackgroundWorker bw, DoWorkEventArgs e)
        {
            // Every exception below, including the CANCEL signal, a FormatException from
            // bool.Parse and a malformed settings document, lands in the single catch at the end.
            try
            {
                WriteLog("Preparing upload...");

                // Cancellation is polled at four points: here, per template attribute, per cell
                // step of the sheet walk, and per entity upload. It is not polled during the
                // single batch call.
                if (bw.CancellationPending)
                {
                    throw new Exception("CANCEL");
                }

                // Create new Entityset and add entities there in Excel order
                XDocument pelvevelEntitySet = new XDocument();
                // The same declaration is put on each per-entity wrapper document further down, so
                // single and batch uploads send matching headers.
                pelvevelEntitySet.Declaration = new XDeclaration("1.0", "UTF-8", "yes");
                var pelvevelEntities = new XElement("entityset");
                pelvevelEntitySet.Add(pelvevelEntities);

                // These three ranges act as cursors. activerow walks column A and decides whether
                // a row holds data, headerCell walks row 1 for attribute codes, and activecolumn
                // walks the data row in step with headerCell.
                var sheet = (Excel.Worksheet)Application.ActiveWorkbook.ActiveSheet;
                var activerow = sheet.Range["A2"];
                var headerCell = sheet.Range["B1"];
                var activecolumn = sheet.Range["B2"];

                // Both values come from the Tag of the current ribbon selection. With nothing
                // selected, SelectedItem is null and the resulting exception is logged by the
                // catch.
                string destinationFolder = Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.SelectedItem.Tag.ToString();
                PelvevelTemplate template = (PelvevelTemplate)Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag;
                // Only the template id is concatenated into the query, so the result holds the
                // definition of the template chosen in the ribbon.
                var pelvevelSearchString = "select template from template where template.id = " + template.Id;

                // Maps an attribute code to its definition. The sheet walk uses it to decide
                // whether a header column gets a value and how to format that value.
                Dictionary<string, PelvevelAttribute> attributeList = new Dictionary<string, PelvevelAttribute>();
                XDocument queryResult = LocalPelvevelConnection.PelvevelSearch(pelvevelSearchString);

                // Walks template/class/attribute. Attributes from every class of the template end
                // up in one flat dictionary.
                foreach (XElement node in queryResult.Root.Elements("template"))
                {
                    foreach (XElement classNode in node.Elements("class"))
                    {
                        foreach (XElement attributeNode in classNode.Elements("attribute"))
                        {
                            if (bw.CancellationPending)
                            {
                                throw new Exception("CANCEL");
                            }

                            string id = attributeNode.Element("class-attribute-id").Value;
                            string datatype = attributeNode.Element("datatype").Value;
                            string name = attributeNode.Element("name").Value;
                            string isUnique = attributeNode.Element("unique").Value;
                            // Attributes without a code element keep this default and are never
                            // added to the dictionary, so a sheet column cannot be matched to
                            // them.
                            string code = "#no_code#";
                            if (attributeNode.Element("code") != null)
                            {
                                code = attributeNode.Element("code").Value;
                                // On a duplicate code the first definition seen wins; later ones
                                // only produce a warning.
                                if (!attributeList.ContainsKey(code))
                                {
                                    PelvevelAttribute tempAttr = new PelvevelAttribute(id, name, datatype, code, isUnique);
                                    // The handler is optional. It is needed later to spot worklog
                                    // handlers and to ask PelvevelWebHelpers.CanEdit whether the
                                    // column may be imported.
                                    if (attributeNode.Element("handler") != null)
                                    {
                                        tempAttr.AttributeHandler = attributeNode.Element("handler").Value;
                                    }

                                    // A code is registered here only once, and it can be removed
                                    // later if its handler is found to be non-editable.
                                    attributeList.Add(code, tempAttr);
                                }
                                else
                                {
                                    this.WriteLog("Warning: The template has a duplicate attribute code: " + code);
                                }
                            }
                        }
                    }
                }

                // The first entity is built before the walk starts because the walk only creates
                // new entities when it advances to a non-empty row. Each entity carries a template
                // element with the template's code and id.
                var pelvevelEntity = new XElement("entity");
                var pelvevelTemplate = new XElement("template");
                pelvevelTemplate.SetAttributeValue("code", template.Code);
                pelvevelTemplate.SetAttributeValue("id", template.Id);
                pelvevelEntity.Add(pelvevelTemplate);

                // Add first entity if the first row is not empty
                if (activerow.Value != null)
                {
                    // Add empty entity element to entities
                    pelvevelEntities.Add(pelvevelEntity);
                }

                // These variables persist across cells and rows. pelvevelAttribute is the
                // attribute element that currently receives values, and currentAttributeCode is
                // its header text; both are reused while adjacent columns share a header.
                XElement pelvevelAttribute = null;
                XElement valueElement = null;
                string currentAttributeCode = null;
                int uploadedRowCount = 0;
                bool loopData = true;
                int white_space_row_count = 0;

                // Each pass handles exactly one cell. It either moves one column right within a
                // data row, or it ends the row and moves down to column B of the next row.
                while (loopData)
                {
                    if (bw.CancellationPending)
                    {
                        throw new Exception("CANCEL");
                    }

                    // Stop after a long run of empty rows
                    if (activerow.Value == null || string.IsNullOrEmpty(activerow.Value.ToString()))
                    {
                        // Post-increment on a counter that is reset by any non-empty row. Starting
                        // from 0, the check is false for 1001 consecutive empty column-A cells and
                        // true on the 1002nd. The pass that sets loopData false still finishes, so
                        // the cursor advances once more before the loop exits.
                        if (white_space_row_count++ > 1000)
                        {
                            loopData = false;
                        }
                    }
                    else
                    {
                        white_space_row_count = 0;
                    }

                    // A row ends when the header row runs out (first empty cell in row 1) or when
                    // column A is empty. Empty column-A rows therefore take one pass each and
                    // never read their other columns.
                    if (headerCell.Value == null || activerow.Value == null || string.IsNullOrEmpty(activerow.Value.ToString()))
                    {
                        // End of the row: mark the entity with its Excel row
                        if (activerow.Value != null && !string.IsNullOrEmpty(activerow.Value.ToString()))
                        {
                            // Rows are counted only here, when a non-empty row is finished. The
                            // total drives the batch log, the upload gate and the progress ranges.
                            uploadedRowCount++;
                            // Records the sheet row on the entity XML. The detail report uses it
                            // later to find the cell for that entity's result, and it travels to
                            // the server inside the uploaded entity.
                            pelvevelEntity.SetAttributeValue("SYRATEC_EXCEL_IMPORT_ROW", activerow.Row);
                        }

                        // Go forward 1 row
                        activerow = activerow.get_Offset(1, 0);
                        // Both cursors are reset to the start of the new row. headerCell must go
                        // back to B1 so that headers are matched again from the first data column.
                        activecolumn = sheet.Range["B" + activerow.Row];
                        headerCell = sheet.Range["B1"];

                        // New entity if next row is not empty
                        if (activerow.Value != null && !string.IsNullOrEmpty(activerow.Value.ToString()))
                        {
                            // Add empty entity element to entities
                            pelvevelEntity = new XElement("entity");
                            // The entity is attached to the set before it has any content, so the
                            // set keeps Excel row order.
                            pelvevelEntities.Add(pelvevelEntity);

                            // add template marker
                            pelvevelTemplate = new XElement("template");
                            pelvevelTemplate.SetAttributeValue("code", template.Code);
                            pelvevelTemplate.SetAttributeValue("id", template.Id);
                            pelvevelEntity.Add(pelvevelTemplate);

                            // Clearing this forces a new attribute element for the first column of
                            // the new row, even when its header equals the last header of the
                            // previous row.
                            currentAttributeCode = null;
                        }
                    }
                    else
                    {
                        string currentText = headerCell.Value.ToString();
                        // Headers wrapped in '#' are control columns and are skipped, except
                        // #Entity#. One example is the #Upload Results# column this method inserts
                        // itself, which is skipped on later runs.
                        if (currentText.StartsWith("#") && currentText.EndsWith("#") && currentText != "#Entity#")
                        {
                            // Ignore this column
                        }
                        else
                        {
                            // A new attribute element is started only when the header changes.
                            // Adjacent columns with the same header, say two columns headed TAG,
                            // feed values into one attribute element. Headers that are not in the
                            // template still get an element, but it has no values.
                            if (currentAttributeCode != currentText && currentText != "#Entity#")
                            {
                                pelvevelAttribute = new XElement("attribute");
                                pelvevelAttribute.SetAttributeValue("code", currentText);
                                pelvevelEntity.Add(pelvevelAttribute);

                                currentAttributeCode = currentText;
                            }

                            // "#Entity#" column holds the entity id
                            if (currentText == "#Entity#" && activecolumn.Value != null)
                            {
                                // An empty #Entity# cell sets no id. The entity then carries no id
                                // attribute, and no ID suffix is shown in the detail report.
                                pelvevelEntity.SetAttributeValue("id", activecolumn.Value.ToString());
                            }
                            else if (attributeList.ContainsKey(currentText))
                            {
                                // Only headers found in attributeList produce a value. An empty
                                // cell still produces an empty value element, which clears the
                                // existing value on upload.
                                valueElement = new XElement("value");
                                var cellValue = activecolumn.Value;
                                if (cellValue != null)
                                {
                                    bool isNotWorklogHandler = true;
                                    if (attributeList[currentText].AttributeHandler != null)
                                    {
                                        // The handler is compared by the part after its last '.',
                                        // so any handler whose name ends in WorklogHandler counts
                                        // as a worklog handler. This only affects the text branch
                                        // below.
                                        if (attributeList[currentText].AttributeHandler.Substring(attributeList[currentText].AttributeHandler.LastIndexOf('.') + 1).Equals("WorklogHandler"))
                                        {
                                            isNotWorklogHandler = false;
                                        }
                                    }

                                    // Date columns accept only cells that Excel returns as
                                    // DateTime, formatted with the universal sortable pattern. Any
                                    // other cell type leaves the value element empty.
                                    if (attributeList[currentText].Datatype == "datetime" || attributeList[currentText].Datatype == "date")
                                    {
                                        if (cellValue.GetType() == typeof(DateTime))
                                        {
                                            valueElement.Value = cellValue.ToString("u");
                                        }
                                    }
                                    else if (attributeList[currentText].Datatype == "float" || attributeList[currentText].Datatype == "integer")
                                    {
                                        // The decimal comma is normalised to a dot, so a cell read
                                        // as "3,5" is sent as "3.5".
                                        string tempValue = activecolumn.Value.ToString();
                                        valueElement.Value = tempValue.Replace(',', '.');
                                    }
                                    else if (attributeList[currentText].Datatype == "text" & isNotWorklogHandler)
                                    {
                                        // Plain text goes through EnforceUTF8. Text handled by a
                                        // worklog handler, and every other datatype, falls through
                                        // to CheckISOtoUTF8 below.
                                        valueElement.Value = EncodingTools.EnforceUTF8(cellValue.ToString());
                                    }
                                    else
                                    {
                                        // The second argument is the inverse of the
                                        // PELVEVEL_UTF8_SUPPORT setting.
                                        valueElement.Value = EncodingTools.CheckISOtoUTF8(cellValue.ToString(), !PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_UTF8_SUPPORT);
                                    }
                                }
                                else
                                {
                                    // This will empty clients attribute value
                                    valueElement.Value = string.Empty;
                                }

                                // bool.Parse throws on anything but "true" or "false", and the
                                // catch then logs it as an error. A column is dropped only when
                                // the attribute is not unique, has a handler, and CanEdit returns
                                // false for it.
                                if (!bool.Parse(attributeList[currentText].IsUnique) && (attributeList[currentText].AttributeHandler != null && !PelvevelWebHelpers.CanEdit(attributeList[currentText])))
                                {
                                    // not editable => do not import
                                    if (pelvevelAttribute.Parent != null)
                                    {
                                        // Detaches the attribute element, including any values
                                        // already added, from the current entity.
                                        pelvevelAttribute.Remove();
                                    }

                                    // Logs the handler under the part of its name after the last
                                    // '.'.
                                    string handlerName = attributeList[currentText].AttributeHandler.Substring(attributeList[currentText].AttributeHandler.LastIndexOf('.') + 1);
                                    WriteLog("Warning: Column '" + currentText + "' with handler '" + handlerName + "' not supported!");
                                    // Removing the code means later cells with this header skip
                                    // the value branch, so the warning appears only once per
                                    // column.
                                    attributeList.Remove(currentText);
                                }
                                else
                                {
                                    // A value identical to one already in this attribute is not
                                    // added again. For example, "A" in two same-header columns
                                    // yields one value element.
                                    if (pelvevelAttribute.Elements("value").Where(ve => ve.Value == valueElement.Value).Count() == 0)
                                    {
                                        pelvevelAttribute.Add(valueElement);
                                    }
                                }
                            }
                        }

                        // Go offset 0,1
                        activecolumn = activecolumn.get_Offset(0, 1);
                        // Header and data cursors advance together so that each data cell stays
                        // under its header.
                        headerCell = headerCell.get_Offset(0, 1);
                    }
                }

                // The template name appears only in this log line.
                this.WriteLog("Generating upload XML for " + uploadedRowCount + " row(s) on template " + template.Name + ".");

                // Initialize parameters needed to specify import behaviour
                bool createEntities = true;  // Defaults to TRUE
                // These are the fallback flags used when no stored settings match the current
                // environment and template; the batch and per-row calls use the same values.
                bool updateEntities = true;  // Defaults to TRUE
                bool cleanData = false;  // Defaults to FALSE
                bool autoCreateAllTargets = true; // Defaults to TRUE
                bool autoCreateAttributes = true; // Defaults to TRUE
                bool removeValues = false; // Defaults to FALSE
                bool restrictFolders = false;

                // If upload settings are stored, set the parameters from them
                if (!string.IsNullOrEmpty(PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_UPLOAD_SETTINGS))
                {
                    // The settings document is keyed first by environment, then by template. A
                    // malformed document throws, and the catch logs it.
                    XDocument settingsDocument = XDocument.Parse(PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_UPLOAD_SETTINGS);
                    var settingsDocumentRoot = settingsDocument.Root;

                    // Remove special characters from the environment url
                    string environmentUrl = PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_URL;
                    // Matches any character that is not an ASCII letter or digit.
                    Regex urlRgx = new Regex("[^a-zA-Z0-9]");
                    // The environment URL is turned into an XML element name. Every
                    // non-alphanumeric character becomes '-', and the result is lower-cased, so
                    // "Ab.c:1" becomes "ab-c-1"; a leading digit is encoded.
                    environmentUrl = System.Xml.XmlConvert.EncodeLocalName(urlRgx.Replace(environmentUrl, "-").ToLower());

                    // A missing environment or template branch leaves every default unchanged.
                    var environmentBranch = settingsDocumentRoot.Element(environmentUrl);
                    if (environmentBranch != null)
                    {
                        // For example, template id 42 gives the element name template42.
                        string templateKey = "template" + template.Id;
                        var templateBranch = environmentBranch.Element(templateKey);
                        if (templateBranch != null)
                        {
                            var createUpdateBranch = templateBranch.Element("create-update");
                            if (createUpdateBranch != null)
                            {
                                // Codes 0 to 3 select a create/update mode: 0 creates and updates,
                                // 1 only updates, 2 only creates, and 3 updates with cleanData
                                // set. Any other value keeps the defaults.
                                if (createUpdateBranch.Value == "0")
                                {
                                    createEntities = true;
                                    updateEntities = true;
                                    cleanData = false;
                                }
                                else if (createUpdateBranch.Value == "1")
                                {
                                    createEntities = false;
                                    updateEntities = true;
                                    cleanData = false;
                                }
                                else if (createUpdateBranch.Value == "2")
                                {
                                    createEntities = true;
                                    updateEntities = false;
                                    cleanData = false;
                                }
                                else if (createUpdateBranch.Value == "3")
                                {
                                    createEntities = false;
                                    updateEntities = true;
                                    cleanData = true;
                                }
                            }

                            var restrictFolderBranch = templateBranch.Element("restrict-folder");
                            if (restrictFolderBranch != null)
                            {
                                // 0 clears and 1 sets restrictFolders; other values keep false.
                                if (restrictFolderBranch.Value == "0")
                                {
                                    restrictFolders = false;
                                }
                                else if (restrictFolderBranch.Value == "1")
                                {
                                    restrictFolders = true;
                                }
                            }

                            var removeValuesBranch = templateBranch.Element("remove-values");
                            if (removeValuesBranch != null)
                            {
                                // The mapping is inverted here: "0" turns removeValues on and "1"
                                // turns it off.
                                if (removeValuesBranch.Value == "0")
                                {
                                    removeValues = true;
                                }
                                else if (removeValuesBranch.Value == "1")
                                {
                                    removeValues = false;
                                }
                            }

                            var createTargetsBranch = templateBranch.Element("create-targets");
                            if (createTargetsBranch != null)
                            {
                                // Codes 0 to 3 give the four combinations of the two auto-create
                                // flags: both on, attributes off, targets off, and both off.
                                if (createTargetsBranch.Value == "0")
                                {
                                    autoCreateAllTargets = true;
                                    autoCreateAttributes = true;
                                }
                                else if (createTargetsBranch.Value == "1")
                                {
                                    autoCreateAllTargets = true;
                                    autoCreateAttributes = false;
                                }
                                else if (createTargetsBranch.Value == "2")
                                {
                                    autoCreateAllTargets = false;
                                    autoCreateAttributes = true;
                                }
                                else if (createTargetsBranch.Value == "3")
                                {
                                    autoCreateAllTargets = false;
                                    autoCreateAttributes = false;
                                }
                            }
                        }
                    }
                }

                // Detail mode costs one server call per entity but can report each row's outcome
                // in the sheet.
                if (writeDetailReportToExcel)
                {
                    WriteLog("Starting upload...");

                    // Make preparations for the response
                    if (sheet.Range["B1"].Value == null || sheet.Range["B1"].Value.ToString() != "#Upload Results#")
                    {
                        // The column is free for the upload result
                        sheet.Range["B:B"].Insert();
                        // Insert shifts the existing columns right, so data starting at B moves to
                        // C. The entity XML is already built by now, so the shift does not affect
                        // what is uploaded.
                        sheet.Range["B:B"].EntireColumn.ColumnWidth = 30;
                        sheet.Range["B:B"].Interior.ColorIndex = 0;
                        sheet.Range["B1"].Interior.Color = ColorTranslator.ToOle(Color.LightSalmon);
                        sheet.Range["B1"].Value = "#Upload Results#";
                        sheet.Range["B1"].AddComment("Information on upload results.");
                    }
                    else
                    {
                        // The column is already in place - ensure that it is empty
                        sheet.Range["B1"].ClearComments();
                        // The whole column, header included, is cleared before the header and note
                        // are written back, so stale results from an earlier run do not remain.
                        sheet.Range["B:B"].ClearContents();
                        sheet.Range["B1"].Value = "#Upload Results#";
                        sheet.Range["B1"].AddComment("Information on upload results.");
                    }

                    // From here on activecolumn points into the results column. It is repositioned
                    // for each entity by the row stored on that entity.
                    activecolumn = sheet.Range["B2"];

                    int uploadIterations = 0;
                    // int.MaxValue means no limit.
                    int rateLimit = int.MaxValue;

                    // Limit the upload line count if not registered version:
                    if (!Globals.PelvevelExcelAddIn.IsSoftwareActivated())
                    {
                        // With a limit of 10, entities 1 to 10 bring the counter down to 9 through
                        // 0 and are uploaded, and entity 11 takes it to -1 and stops the loop.
                        rateLimit = 10;
                        WriteLog("Unregistered version: Maximum 10 rows uploaded!");
                    }

                    // When no row was counted, no upload call is made, and only the finished line
                    // is logged.
                    if (uploadedRowCount > 0)
                    {
                        // Iterate over every entity and upload individually
                        foreach (XElement el in pelvevelEntitySet.Root.Elements("entity"))
                        {
                            if (bw.CancellationPending)
                            {
                                // Results already written to the sheet stay when the user cancels
                                // mid-run.
                                throw new Exception("CANCEL");
                            }

                            // Set current row for upload result
                            activecolumn = sheet.Range["B" + el.Attribute("SYRATEC_EXCEL_IMPORT_ROW").Value];

                            // Check upload limit if not registered version:
                            if ((rateLimit = (rateLimit - 1)) < 0)
                            {
                                // Only the excess entities are skipped; the finished line still
                                // reports the full row total.
                                break;
                            }

                            // Each entity travels in its own entityset document so that the
                            // response can be tied to one row.
                            XDocument entityWrapperSet = new XDocument();
                            entityWrapperSet.Declaration = new XDeclaration("1.0", "UTF-8", "yes");
                            var entityWrapper = new XElement("entityset");
                            entityWrapperSet.Add(entityWrapper);
                            // el already has a parent, so LINQ to XML adds a copy. The original
                            // stays in pelvevelEntitySet, and the foreach over it is not
                            // disturbed.
                            entityWrapper.Add(el);

                            // this is the actual upload command for entityWrapper
                            XDocument entityUploadReturnDoc = LocalPelvevelConnection.PelvevelUpdate(entityWrapperSet, destinationFolder, createEntities, updateEntities, cleanData, autoCreateAllTargets, autoCreateAttributes, removeValues, restrictFolders, null);

                            // Use the import report if present, otherwise the whole response
                            var standardResponseBranch = entityUploadReturnDoc.Root.Element("entity-import-report");
                            // Without an import report the row is marked Discarded, and the whole
                            // response root is searched for error details instead.
                            if (standardResponseBranch != null)
                            {
                                // Only a count of exactly "1" counts as success. Updated is
                                // checked before Created, and anything else is marked Discarded.
                                if (standardResponseBranch.Element("entities-updated").Value == "1")
                                {
                                    // Uploaded data was Updated
                                    activecolumn.Value = "Updated";
                                }
                                else if (standardResponseBranch.Element("entities-created").Value == "1")
                                {
                                    // Uploaded data was Created
                                    activecolumn.Value = "Created";
                                }
                                else
                                {
                                    // Covers a report in which neither counter is "1".
                                    activecolumn.Value = "Discarded";
                                }
                            }
                            else
                            {
                                // Failed to upload; set initial data for inspection
                                activecolumn.Value = "Discarded";
                                // From here on, the error lookups read the whole response instead
                                // of the import report.
                                standardResponseBranch = entityUploadReturnDoc.Root;
                            }

                            // Add ID info if present
                            if (el.Attribute("id") != null && !string.IsNullOrEmpty(el.Attribute("id").Value))
                            {
                                // The appended ID is the #Entity# value from the sheet, not an id
                                // returned by the server.
                                activecolumn.Value += " [ID: " + el.Attribute("id").Value + "]";
                            }

                            // Error, template and attribute details are appended after the status,
                            // each on a new line in the cell.
                            var errorEntity = standardResponseBranch.Element("error");
                            if (errorEntity != null)
                            {
                                // Only the first error element is read, using its code and
                                // description children.
                                activecolumn.Value += "\nError: " + errorEntity.Element("code").Value + ": " + errorEntity.Element("description").Value + ". ";
                            }

                            // Templates were not found and removed from the upload
                            var erroredTemplates = standardResponseBranch.Element("template-errors");
                            if (erroredTemplates != null)
                            {
                                // Only the first template-error is shown.
                                activecolumn.Value += "\nError: " + erroredTemplates.Element("template-error").Value + ". ";
                            }

                            // Headers of a template were not found
                            var erroredHeaders = standardResponseBranch.Element("attribute-errors");
                            if (erroredHeaders != null)
                            {
                                activecolumn.Value += "\nColumn header(s) not found: ";
                                foreach (XElement notMatchedHeader in erroredHeaders.Elements("attribute-not-matched"))
                                {
                                    // Unmatched header codes are listed in a single line,
                                    // separated by spaces.
                                    activecolumn.Value += notMatchedHeader.Attribute("code").Value + " ";
                                }
                            }

                            // Log progress every 10 rows
                            if (uploadIterations % 10 == 1)
                                WriteLog("Now uploading row(s) " + uploadIterations + "-" + Math.Min(uploadIterations + 9, uploadedRowCount) + " of total " + uploadedRowCount + " ...");

                            // The counter is checked before it is incremented, so progress is
                            // logged while it reads 1, 11, 21 and so on. With 25 rows this gives
                            // "11-20" and then "21-25", since Math.Min caps the upper bound at the
                            // row total.
                            uploadIterations++;
                        }
                    }

                    // The count uploaded can be lower than the total because of the row limit.
                    WriteLog("Finished uploading " + uploadIterations + " rows of total " + uploadedRowCount + " rows.");
                }
                else
                {
                    WriteLog("Starting batch upload... Please wait!");

                    // One call sends every entity, including rows without an #Entity# id, with the
                    // same flags as the detail mode.
                    XDocument resultDoc = LocalPelvevelConnection.PelvevelUpdate(pelvevelEntitySet, destinationFolder, createEntities, updateEntities, cleanData, autoCreateAllTargets, autoCreateAttributes, removeValues, restrictFolders, null);
                    // The batch summary reads the import report, or the whole response when it has
                    // none. Each counter is logged only when its element is present.
                    var resultStatus = resultDoc.Root.Element("entity-import-report") ?? resultDoc.Root;
                    // This is logged before any counter, whatever the response contains.
                    this.WriteLog("Batch import ready.");

                    // Each counter is printed as the raw element text from the response.
                    if (resultStatus.Element("entities-handled") != null)
                    {
                        this.WriteLog("Handled: " + resultStatus.Element("entities-handled").Value);
                    }

                    if (resultStatus.Element("entities-saved") != null)
                    {
                        this.WriteLog("Saved: " + resultStatus.Element("entities-saved").Value);
                    }

                    if (resultStatus.Element("entities-updated") != null)
                    {
                        this.WriteLog("Updated: " + resultStatus.Element("entities-updated").Value);
                    }

                    if (resultStatus.Element("entities-created") != null)
                    {
                        this.WriteLog("Created: " + resultStatus.Element("entities-created").Value);
                    }

                    // Only the first error element is reported.
                    var resultError = resultStatus.Element("error");
                    if (resultError != null)
                    {
                        this.WriteLog("Error: " + resultError.Element("code").Value + ": " + resultError.Element("description").Value);
                    }

                    var templateErrors = resultStatus.Element("template-errors");
                    if (templateErrors != null)
                    {
                        this.WriteLog("Error: " + templateErrors.Element("template-error").Value);
                    }

                    var attrErrors = resultStatus.Element("attribute-errors");
                    if (attrErrors != null)
                    {
                        // Each unmatched header gets its own log line.
                        foreach (XElement attr in attrErrors.Elements("attribute-not-matched"))
                        {
                            this.WriteLog("Error Column header not found: " + attr.Attribute("code").Value);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // The string CANCEL is the only way cancellation is recognised. Any other
                // exception whose message is exactly CANCEL would also be treated as a cancel.
                if (err.Message.Equals("CANCEL"))
                {
                    WriteLog("Upload was canceled by user.");
                    e.Cancel = true;
                }
                else
                {
                    // Work done before the failure stays in place, including results already
                    // written to the sheet and entities already uploaded.
                    WriteLog("Error: " + err.Message);
                }
            }
        }
    }
}
