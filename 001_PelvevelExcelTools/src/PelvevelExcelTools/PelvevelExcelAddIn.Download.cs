/*
 * Downloads the entities of the template chosen on the ribbon into the active worksheet, as the
 * DoWork work of a BackgroundWorker. It first reads a filter saved in the settings for the current
 * environment and template, and turns it into a where clause. It then fetches the matching entity
 * ids in id order and writes one row per id, with a counter in column A and the id in column B,
 * starting at row 2. Next it runs one query per chosen attribute and places the values from column
 * C rightwards, using extra columns when an entity has several values. It also writes each
 * attribute code, with a describing comment, into row 1. Cancellation is checked inside every loop
 * and is signalled by an exception with the message "CANCEL", which the catch turns into e.Cancel;
 * any other failure is only logged.
 */
using PribeRia.Pelvevel;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace PelvevelExcelTools
{
    public sealed partial class PelvevelExcelAddIn
    {
    /// <summary>
    /// Fills the active sheet from scratch, and the row of each entity found in the first pass is
    /// reused by every attribute pass. Nothing is returned; progress and errors go through
    /// WriteLog, and a cancel sets e.Cancel.
    /// </summary>
    public void DownloadEntities(BackgroundWorker bw, DoWorkEventArgs e)
        {
            // Every failure ends in the catch below and is not rethrown, including the internal
            // cancel signal and parse or lookup errors. Rows and cells written before the failure
            // stay on the sheet.
            try
            {
                if(bw.CancellationPending)
                {
                    // Cancel the operation if the user has cancelled it.
                    throw new Exception("CANCEL");
                }

                // The template comes from the Tag of the ribbon's selected item. With no selection
                // this throws, and the error is only logged.
                PribeRia.Pelvevel.PelvevelTemplate pelvevelTemplate = (PribeRia.Pelvevel.PelvevelTemplate)Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag;
                // The environment address becomes an XML element name that keys the saved filters.
                // For example, "Test Env 2" becomes "test-env-2": every character outside A–Z, a–z
                // and 0–9 turns into '-', the result is lowercased, and then it is encoded as an
                // XML local name.
                string environmentUrl = Properties.Settings.Default.PELVEVEL_URL;
                System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9]");
                environmentUrl = System.Xml.XmlConvert.EncodeLocalName(rgx.Replace(environmentUrl, "-").ToLower());

                // Holds the guids of the attributes to download. It is filled from the saved
                // checked-attribute elements, or with every template attribute when none were
                // saved.
                List<string> filterAttributes = new List<string>();
                string filterEql = string.Empty;
                // With no saved filter all limits stay 0. That means visible and undeleted
                // entities only, no row limit, and no folder limit.
                int limitRows = 0;
                int limitHidden = 0;
                int limitDeleted = 0;
                int limitFolder = 0;
                // Set when at least one attribute was checked. It later makes every downloaded
                // attribute take at least one column, even if it has no values.
                bool hasFilterAttributes = false;

                string FilterSelection1 = null;
                string FilterSelection2 = null;
                string FilterOperator1 = null;
                string FilterOperator2 = null;
                string FilterCriteria1 = null;
                string FilterCriteria2 = null;
                string FilterType1 = null;
                string FilterType2 = null;
                string BooleanOperatorSelect = null;

                // Parse the previously saved filter that was submitted before.
                if (!string.IsNullOrEmpty(Properties.Settings.Default.PELVEVEL_TEMPLATE_FILTER))
                {
                    // A malformed setting makes Parse throw. That is logged as an error and
                    // nothing is downloaded.
                    XDocument localFiltersXml = XDocument.Parse(Properties.Settings.Default.PELVEVEL_TEMPLATE_FILTER);
                    var filtersXmlRoot = localFiltersXml.Root;
                    var pelvevelConnectionFilter = filtersXmlRoot.Element(environmentUrl);
                    if (pelvevelConnectionFilter != null)
                    {
                        // Saved filters are nested as root, then environment element, then
                        // "template" plus the template id (for example "template42"). A missing
                        // level means no saved filter, and the defaults above are used.
                        string templateId = "template" + pelvevelTemplate.Id;
                        var pelvevelTemplateFilter = pelvevelConnectionFilter.Element(templateId);
                        if (pelvevelTemplateFilter != null)
                        {

                            // Each filter part is optional; a missing element leaves its variable
                            // null, which the builders below treat as not set.
                            if (pelvevelTemplateFilter.Element("FilterSelection1") != null)
                            {
                                FilterSelection1 = pelvevelTemplateFilter.Element("FilterSelection1").Value;
                            }
                            if (pelvevelTemplateFilter.Element("FilterSelection2") != null)
                            {
                                FilterSelection2 = pelvevelTemplateFilter.Element("FilterSelection2").Value;
                            }
                            if (pelvevelTemplateFilter.Element("FilterOperator1") != null)
                            {
                                FilterOperator1 = pelvevelTemplateFilter.Element("FilterOperator1").Value;
                            }
                            if (pelvevelTemplateFilter.Element("FilterOperator2") != null)
                            {
                                FilterOperator2 = pelvevelTemplateFilter.Element("FilterOperator2").Value;
                            }
                            if (pelvevelTemplateFilter.Element("FilterCriteria1") != null)
                            {
                                FilterCriteria1 = pelvevelTemplateFilter.Element("FilterCriteria1").Value;
                            }
                            if (pelvevelTemplateFilter.Element("FilterCriteria2") != null)
                            {
                                FilterCriteria2 = pelvevelTemplateFilter.Element("FilterCriteria2").Value;
                            }
                            if (pelvevelTemplateFilter.Element("FilterType1") != null)
                            {
                                FilterType1 = pelvevelTemplateFilter.Element("FilterType1").Value;
                            }
                            if (pelvevelTemplateFilter.Element("FilterType2") != null)
                            {
                                FilterType2 = pelvevelTemplateFilter.Element("FilterType2").Value;
                            }
                            if (pelvevelTemplateFilter.Element("BooleanOperatorSelect") != null)
                            {
                                BooleanOperatorSelect = pelvevelTemplateFilter.Element("BooleanOperatorSelect").Value;
                            }

                            // Free-form EQL saved with the filter. It is later combined with the
                            // conditions built from the two filter rows.
                            if (pelvevelTemplateFilter.Element("eql") != null)
                            {
                                filterEql = pelvevelTemplateFilter.Element("eql").Value;
                            }
                            foreach (var attribute in pelvevelTemplateFilter.Elements("checked-attribute"))
                            {
                                if(bw.CancellationPending)
                                {
                                    // Cancel the operation if the user has cancelled it.
                                    throw new Exception("CANCEL");
                                }

                                // Checked attributes are kept in saved order, and that order
                                // decides their column order on the sheet.
                                filterAttributes.Add(attribute.Value);
                                hasFilterAttributes = true;
                            }
                            if (pelvevelTemplateFilter.Element("limit-folder") != null)
                            {
                                // The limit values must be integers; any other text makes
                                // int.Parse throw, which is logged as an error.
                                limitFolder = int.Parse(pelvevelTemplateFilter.Element("limit-folder").Value);
                            }
                            if (pelvevelTemplateFilter.Element("limit-hidden") != null)
                            {
                                limitHidden = int.Parse(pelvevelTemplateFilter.Element("limit-hidden").Value);
                            }
                            if (pelvevelTemplateFilter.Element("limit-deleted") != null)
                            {
                                limitDeleted = int.Parse(pelvevelTemplateFilter.Element("limit-deleted").Value);
                            }
                            if (pelvevelTemplateFilter.Element("limit-count") != null)
                            {
                                // limit-count is a code, not a row count. See the mapping near
                                // maxRows below.
                                limitRows = int.Parse(pelvevelTemplateFilter.Element("limit-count").Value);
                            }
                        }
                    }
                }

                WriteLog("Initializing data load for template " + pelvevelTemplate.Name + "...");

                string FilterString1 = string.Empty;

                // The first condition is built only when both a field and an operator were saved.
                if (!string.IsNullOrEmpty(FilterSelection1) && !string.IsNullOrEmpty(FilterOperator1))
                {
                    if (!string.IsNullOrEmpty(FilterCriteria1))
                    {
                        // Any operator containing LIKE, such as "NOT LIKE", turns '*' wildcards
                        // into '%'. For example, criteria ab* becomes ab%.
                        if (FilterOperator1.Contains("LIKE"))
                        {
                            FilterCriteria1 = FilterCriteria1.Replace('*', '%');
                        }
                        // Only the "integer" type is left unquoted. Every other type, including a
                        // missing type, is wrapped in single quotes. Quotes inside the criteria
                        // are doubled.
                        if (FilterType1 != "integer")
                        {
                            FilterCriteria1 = "'" + FilterCriteria1.Replace("'", "''") + "'";
                        }

                        // For example, field NAME, operator LIKE, criteria ab* and a non-integer
                        // type give: $NAME$ LIKE 'ab%'.
                        FilterString1 = "$" + FilterSelection1 + "$ " + FilterOperator1 + " " + FilterCriteria1;

                    }
                    else
                    {
                        // String filter single "IS NOT NULL" or "IS NULL".
                        if (FilterOperator1.Contains("NOT"))
                        {
                            // With no criteria, the operator only picks between the two null
                            // tests. An operator containing NOT gives IS NOT NULL, and any other
                            // operator, "=" included, gives IS NULL.
                            FilterString1 = "$" + FilterSelection1 + "$ IS NOT NULL";
                        }
                        else
                        {
                            FilterString1 = "$" + FilterSelection1 + "$ IS NULL";
                        }
                    }
                }

                string FilterString2 = string.Empty;

                // The second condition is built like the first, but it also needs a saved boolean
                // operator to join the two.
                if (!string.IsNullOrEmpty(FilterSelection2) && !string.IsNullOrEmpty(FilterOperator2) && !string.IsNullOrEmpty(BooleanOperatorSelect))
                {
                    if (!string.IsNullOrEmpty(FilterCriteria2))
                    {
                        if (FilterOperator2.Contains("LIKE"))
                        {
                            FilterCriteria2 = FilterCriteria2.Replace('*', '%');
                        }
                        if (FilterType2 != "integer")
                        {
                            FilterCriteria2 = "'" + FilterCriteria2.Replace("'", "''") + "'";
                        }

                        FilterString2 = "$" + FilterSelection2 + "$ " + FilterOperator2 + " " + FilterCriteria2;
                    }
                    else
                    {
                        // String filter single "IS NOT NULL" or "IS NULL".
                        if (FilterOperator2.Contains("NOT"))
                        {
                            FilterString2 = "$" + FilterSelection2 + "$ IS NOT NULL";
                        }
                        else
                        {
                            FilterString2 = "$" + FilterSelection2 + "$ IS NULL";
                        }
                    }
                }

                string FilterString = string.Empty;

                // The combined form is, for example, ($A$ = 1) OR ($B$ IS NULL). A second
                // condition alone, with the first empty, is not used.
                if (!string.IsNullOrEmpty(FilterString1) && !string.IsNullOrEmpty(FilterString2))
                {
                    // Both filters.
                    FilterString = "(" + FilterString1 + ") " + BooleanOperatorSelect + " (" + FilterString2 + ")";
                }
                else if (!string.IsNullOrEmpty(FilterString1))
                {
                    FilterString = FilterString1;
                }

                if (!string.IsNullOrEmpty(filterEql) && !string.IsNullOrEmpty(FilterString))
                {
                    // The saved free-form EQL is always combined with the built filter using AND,
                    // and both are put in parentheses so that their own ORs bind first.
                    filterEql = "(" + filterEql + ") AND (" + FilterString + ")";
                }
                else if (string.IsNullOrEmpty(filterEql) && !string.IsNullOrEmpty(FilterString))
                {
                    // With no saved EQL, the built conditions alone become the filter. With saved
                    // EQL and no conditions, the EQL is kept as it is.
                    filterEql = FilterString;
                }

                if (!string.IsNullOrEmpty(filterEql))
                {
                    WriteLog("Filter: " + filterEql + ".");
                }

                // Store attribute structure info here
                Dictionary<string, PribeRia.Pelvevel.PelvevelAttribute> attributes = new Dictionary<string, PribeRia.Pelvevel.PelvevelAttribute>();

                // Load metadata about the Pelvevel entities.
                string templateQueryStr = "select template from template where template.id = " + pelvevelTemplate.Id;
                // Asks the server for the template structure. The attribute guid, name, datatype
                // and code used for every later query come from this result.
                XDocument pelvevelTemplateSearchResult = LocalPelvevelConnection.PelvevelSearch(templateQueryStr);

                // Get the available attributes (fields) for the selected template.
                foreach (XElement t in pelvevelTemplateSearchResult.Root.Elements("template"))
                {
                    foreach (var c in t.Elements("class"))
                    {
                        foreach (var a in c.Elements("attribute"))
                        {
                            if (bw.CancellationPending)
                            {
                                // Cancel the operation if the user has cancelled it.
                                throw new Exception("CANCEL");
                            }

                            // The id, datatype, name and unique elements must exist on every
                            // attribute. A missing one throws, and the download stops with a
                            // logged error.
                            string guid = a.Element("class-attribute-id").Value;
                            string dt = a.Element("datatype").Value;
                            string name = a.Element("name").Value;
                            string unique = a.Element("unique").Value;
                            string code = null;
                            if (a.Element("code") != null)
                            {
                                code = a.Element("code").Value;
                            }
                            // Guids are the keys; a guid appearing twice makes Add throw, which
                            // ends the download with a logged error.
                            attributes.Add(guid, new PribeRia.Pelvevel.PelvevelAttribute(guid, name, dt, code, unique));
                        }
                    }
                }

                // Without checked attributes, download all attributes of the template.
                if (filterAttributes.Count == 0)
                {
                    // Guids saved as checked but no longer in the template stay in the list. They
                    // are skipped later because they are not keys of attributes.
                    filterAttributes.AddRange(attributes.Keys);
                }

                // Select the download code sheet.
                Microsoft.Office.Interop.Excel.Worksheet pelvevelTemplateCodePage = Application.ActiveWorkbook.ActiveSheet;

                // Metadata C1 = attribute code
                Microsoft.Office.Interop.Excel.Range pelvevelMetadataCodeCell = pelvevelTemplateCodePage.Range["C1"];
                // Metadata C2 = attribute guid
                Microsoft.Office.Interop.Excel.Range pelvevelMetadataAttrGuidCell = pelvevelTemplateCodePage.Range["C2"];
                // B2 = starting Pelvevel ID cell
                Microsoft.Office.Interop.Excel.Range pelvevelEntityIdStartCell = pelvevelTemplateCodePage.Range["B2"];
                // A2 = starting counter cell
                Microsoft.Office.Interop.Excel.Range pelvevelPreemptiveCounterCell = pelvevelTemplateCodePage.Range["A2"];

                // Data starting column.
                int pelvevelDataRowStartPosition = 3;

                // Clear the cells before writing.
                pelvevelTemplateCodePage.Columns.ClearContents();
                // Comments are cleared as well as contents, so the AddComment calls below work on
                // cells without comments. Bold and fill are reset before the header row is styled
                // again.
                pelvevelTemplateCodePage.Columns.ClearComments();
                pelvevelTemplateCodePage.Columns.Font.Bold = false;
                pelvevelTemplateCodePage.Columns.Interior.ColorIndex = 0;

                // Bold the headers.
                pelvevelTemplateCodePage.Range["1:1"].Font.Bold = true;

                // Colorize the first column and first row
                pelvevelTemplateCodePage.Range["A:A"].Interior.Color = ColorTranslator.ToOle(Color.LightGreen);
                // Column A and row 1 are green, marking the counter column and the code header
                // row.
                pelvevelTemplateCodePage.Range["1:1"].Interior.Color = ColorTranslator.ToOle(Color.LightGreen);

                // Write the standard headers on A1 and B1.
                pelvevelTemplateCodePage.Range["A1"].Value = "#Row#";
                // Column A and column B form the fixed key of each data row. Attribute columns
                // start at column C.
                pelvevelTemplateCodePage.Range["A1"].AddComment("Counts how many rows were downloaded. Needs a value if this row is to be uploaded.");
                pelvevelTemplateCodePage.Range["B1"].Value = "#Entity#";
                pelvevelTemplateCodePage.Range["B1"].AddComment("Pelvevel internal identifier for the Entities.");

                // Pelvevel Entity search string formation.
                string pelvevelEntitySearchString = "select entity.id from entity where entity.template.id = " + pelvevelTemplate.Id;

                // Without a row limit code, every found entity is written.
                int maxRows = int.MaxValue;

                string toAppend = string.Empty;
                // Folder limit 1 adds the folder selected on the ribbon. Other values add no
                // folder condition.
                if (limitFolder == 1)
                {
                    string folderId = Globals.Ribbons.PelvevelExcelRibbon.FolderSelect.SelectedItem.Tag.ToString();
                    toAppend = toAppend + " AND entity.folder.id = " + folderId;
                }

                //0. Unhidden only, aka visible
                //1. No limit, get everything
                //2. Hidden only
                if (limitHidden == 0)
                {
                    toAppend += " AND entity.hidden = 0";
                }
                else if (limitHidden == 1)
                {
                    // get everything, no filter
                }
                else if (limitHidden == 2)
                {
                    toAppend += " AND entity.hidden = 1";
                }

                //0. Undeleted only
                //1. No limit, get everything
                //2. Deleted only
                if (limitDeleted == 0)
                {
                    toAppend += " AND entity.deleted = 0";
                }
                else if (limitDeleted == 1)
                {
                    // get everything, no filter
                }
                else if (limitDeleted == 2)
                {
                    toAppend += " AND entity.deleted = 1";
                }

                // Row limit codes: 0 means no limit, 1 means 20 rows, and any larger n means 10 to
                // the power n rows.
                if (limitRows == 1)
                {
                    // Limit to first 20 values.
                    maxRows = 20;
                }
                else if (limitRows > 1)
                {
                    // For example, code 2 gives 100 rows and code 3 gives 1000.
                    maxRows = (int)Math.Pow(10, limitRows);
                }

                // The result has this shape: select entity.id from entity where entity.template.id
                // = 42 AND entity.hidden = 0 AND entity.deleted = 0, then AND (filter) if there is
                // one, then the ordering.
                pelvevelEntitySearchString = pelvevelEntitySearchString + toAppend;

                if (!string.IsNullOrEmpty(filterEql))
                {
                    pelvevelEntitySearchString = pelvevelEntitySearchString + " AND (" + filterEql + ")";
                }

                // Sorting by id is needed twice over. It makes the row limit keep the lowest ids,
                // so lastId bounds the later attribute queries, and the attribute passes rely on
                // the same order.
                pelvevelEntitySearchString = pelvevelEntitySearchString + " ORDER BY entity.id";

                // Get the individual entities.
                XDocument pelvevelEntitySearchResult = LocalPelvevelConnection.PelvevelSearch(pelvevelEntitySearchString);

                // Expand the entity set with a counter.
                int counter = (pelvevelDataRowStartPosition - 1);
                // counter is the sheet row of the next new entity and starts at 2, the first data
                // row. The dictionary maps each entity id to its sheet row.
                Dictionary<string, int> entityCountingDict = new Dictionary<string, int>();
                string lastId = string.Empty;

                // EVALUATION BOUNDS
                if(!Globals.PelvevelExcelAddIn.IsSoftwareActivated())
                {
                    // This overrides any row limit chosen in the filter.
                    maxRows = 10;
                    WriteLog("Unregistered version: Maximum 10 rows downloaded!");
                }

                // The search result lists entity ids as string elements under the root.
                foreach (XElement entityElement in pelvevelEntitySearchResult.Root.Elements("string"))
                {
                    if (bw.CancellationPending)
                    {
                        // Cancel the operation if the user has cancelled it.
                        throw new Exception("CANCEL");
                    }

                    // EVALUATION WITH MAX ROWS
                    if(maxRows-- > 0)
                    {
                        // Reached only while maxRows was positive before its decrement, so with
                        // maxRows 20 only the first 20 elements are handled. Later elements are
                        // passed over, and the loop still runs to the end, checking for cancel.
                        string entityStr = entityElement.Value;
                        // lastId ends as the id of the last element handled. Because of the id
                        // order it is the largest id written, and it bounds the attribute queries.
                        lastId = entityStr;

                        // An id that is already written keeps its first row and takes no new one.
                        if (!entityCountingDict.ContainsKey(entityStr))
                        {
                            // Add to dictionary to keep track of the Entities we are downloading data for.
                            entityCountingDict.Add(entityStr, counter);
                            // Write ID to Excel
                            pelvevelEntityIdStartCell.Value = entityStr;
                            // Write counter to Excel
                            pelvevelPreemptiveCounterCell.Value = counter - 1;
                            // Move to the next cells.
                            pelvevelPreemptiveCounterCell = pelvevelPreemptiveCounterCell.Offset[1, 0];
                            // Column A gets counter - 1, so row 2 shows 1, row 3 shows 2, and so
                            // on.
                            pelvevelEntityIdStartCell = pelvevelEntityIdStartCell.Offset[1, 0];
                            // Move position to the next row in Pelvevel.
                            counter++;
                        }
                    }
                }

                // counter - 2 is the number of distinct entities written. For example, 3 entities
                // move counter from 2 to 5, which gives 3 rows.
                if(counter - 2 <= 0)
                {
                    WriteLog("The search didn't return any rows!");
                }
                else
                {
                    // For example, 3 rows and 4 attributes are reported as 12 cells. Extra columns
                    // for multi-valued attributes are not counted.
                    WriteLog("Loading " + (counter - 2) + " rows and " + filterAttributes.Count + " columns of data (" + ((counter - 2) * filterAttributes.Count) + " Excel cells), please wait...");

                    // Fetch metadata and data only the checked attributes.
                    foreach (string attribute in filterAttributes)
                    {
                        if (bw.CancellationPending)
                        {
                            // Cancel the operation if the user has cancelled it.
                            throw new Exception("CANCEL");
                        }

                        // Continue only if defined in settings or if using hidden attribute codes.
                        if (attributes.ContainsKey(attribute) && (attributes[attribute].Code != null))
                        {
                            // Reached only for guids that belong to this template and whose
                            // attribute has a code. Any other guid adds no column.
                            WriteLog("Loading attribute data for: " + attributes[attribute].Name);
                            if(attributes[attribute].Datatype == "text")
                            {
                                WriteLog("Note: Loading large sets of TEXT datatype rows is slow, please wait...");
                            }

                            // String concatenation is better than StringBuilder/string.Concat/string.Format for our use.
                            string attributeQueryString = "select entity.id, $" + attributes[attribute].Code + "$ from entity where entity.id <=" + lastId + " and $" + attributes[attribute].Code + "$ is not null and entity.template.id = " + pelvevelTemplate.Id;
                            // The query returns id and value pairs, for ids up to lastId and
                            // non-null values only. It uses the same template, filter, folder and
                            // hidden or deleted conditions as the entity search.
                            if (!string.IsNullOrEmpty(filterEql))
                            {
                                attributeQueryString = attributeQueryString + " AND (" + filterEql + ")";
                            }
                            // toAppend is added after the filter; each of its parts starts with "
                            // AND", so it joins the clause directly.
                            attributeQueryString = attributeQueryString + toAppend;
                            attributeQueryString = attributeQueryString + " ORDER BY entity.id";

                            // One server query per attribute. The rows come back ordered by entity
                            // id.
                            XDocument pelvevelAttributeSearchResult = LocalPelvevelConnection.PelvevelSearch(attributeQueryString);
                            string prevEntityId = null;
                            // Counts how many values the current entity has had so far in this
                            // attribute. The first value goes to the attribute's first column.
                            int entityMultiplierCounter = 1;

                            // How many columns do we need for multiple similar fields?
                            int horizCorrection = 0;
                            // horizCorrection ends as the number of columns this attribute takes.
                            // It starts at 1 when attributes were checked and at 0 otherwise, so
                            // an unchecked-mode attribute with no values gets no column.
                            if (hasFilterAttributes)
                                horizCorrection = 1;

                            // Each row holds two child elements: the entity id first, the value
                            // second.
                            foreach (XElement xe in pelvevelAttributeSearchResult.Root.Elements("row"))
                            {
                                if (bw.CancellationPending)
                                {
                                    // Cancel the operation if the user has cancelled it.
                                    throw new Exception("CANCEL");
                                }

                                string entityId = xe.Elements().ToArray()[0].Value;
                                string value = xe.Elements().ToArray()[1].Value;

                                // Data consistency testing: Cancel if the data has changed while the download was in progress.

                                // Check if we have the entity in question in our download list, otherwise skip it.
                                if (!entityCountingDict.ContainsKey(entityId)) { continue; }
                                // Rows for entities that were not written, such as ones beyond the
                                // row limit or ones added since the first query, are skipped
                                // above.
                                int counterPos = entityCountingDict[entityId];

                                // Values of one entity land in neighbouring columns only because
                                // the query orders rows by entity id, which keeps them adjacent.
                                if (prevEntityId == entityId)
                                {
                                    // Multiple values add multiplier +1
                                    entityMultiplierCounter++;
                                }
                                else
                                {
                                    // If changing row, set to 1
                                    entityMultiplierCounter = 1;
                                }

                                // Compare the entity ID on the row. If not same, it means something has changed the row positions!
                                Microsoft.Office.Interop.Excel.Range entityMultipleCountCell = pelvevelTemplateCodePage.Cells[counterPos, (pelvevelDataRowStartPosition + entityMultiplierCounter) - 1];

                                // Reads column B of the target row and compares it with the id
                                // from the attribute query. A mismatch means the dictionary's row
                                // no longer holds that entity on the sheet.
                                string counterStr = pelvevelTemplateCodePage.Cells[entityMultipleCountCell.Row, 2].Value.ToString();
                                if (counterStr != entityId)
                                {
                                    WriteLog("Error in data consistency: The data has been changed while the download has been active!");
                                    // This exception is caught below and logged again as "Error:
                                    // ...". The rows already filled stay on the sheet.
                                    throw new Exception("Data inconsistency: The data has been changed while the download has been active.");
                                }

                                // An empty value writes nothing but still advances the multiplier,
                                // so the entity's next value keeps its own column.
                                if (!string.IsNullOrEmpty(value))
                                {
                                    if (attributes[attribute].Datatype == "datetime" || attributes[attribute].Datatype == "date")
                                    {
                                        // The date and time are the first 19 characters at most;
                                        // a shorter value, a date or a date and time without an offset, is
                                        // taken whole. The offset part is not written to the cell.
                                        string datetimeOffset = value.Length > 20 ? value.Substring(20) : string.Empty;
                                        // A value of 25 characters keeps its first 19 characters.
                                        // A value of 19 or fewer is written whole.
                                        string datetimeValue = value.Length > 19 ? value.Substring(0, 19) : value;
                                        entityMultipleCountCell.set_Value(Missing.Value, datetimeValue);
                                    }
                                    else if (attributes[attribute].Datatype == "float")
                                    {
                                        // Convert the string float to an appropriate number in the local locale to actually show up in Excel as an appropriate value instance.
                                        double whatDecimalSeparator = 86.86;
                                        // Formatting the probe number with the current culture
                                        // shows whether that culture uses '.' as its decimal
                                        // separator. If it does not, dots in the value are turned
                                        // into commas before parsing with the current culture. For
                                        // example, "1.5" becomes "1,5", which parses as 1.5.
                                        if (whatDecimalSeparator.ToString().Contains('.'))
                                        {
                                            // En-US style parsing.
                                            whatDecimalSeparator = Double.Parse(value, NumberStyles.Float);
                                        }
                                        else
                                        {
                                            // Fi-FI style parsing. We also assume that Pelvevel returns all float values in an en-US style notation.
                                            whatDecimalSeparator = Double.Parse(value.Replace('.', ','), NumberStyles.Float);
                                        }

                                        // The value is written as a number, not as text, so Excel
                                        // treats the cell as numeric in every locale.
                                        entityMultipleCountCell.set_Value(Missing.Value, whatDecimalSeparator);

                                    }
                                    else if (attributes[attribute].Datatype == "integer")
                                    {
                                        // Integer values must be set as integers or Excel won't interpret them as Number cells.
                                        Int64 integerValue = Int64.Parse(value, NumberStyles.Integer);

                                        // A value that is not an integer, or that is outside the
                                        // Int64 range, makes Parse throw, and the download stops
                                        // with a logged error.
                                        entityMultipleCountCell.set_Value(Missing.Value, integerValue);
                                    }
                                    else
                                    {
                                        // Every other datatype, text included, is passed through
                                        // EscapeForExcel before it is written.
                                        entityMultipleCountCell.set_Value(Missing.Value, PribeRia.EncodingTools.EscapeForExcel(value));
                                    }
                                }

                                if (entityMultiplierCounter > horizCorrection)
                                {
                                    // The widest entity in this attribute decides how many columns
                                    // the attribute takes.
                                    horizCorrection = entityMultiplierCounter;
                                }

                                // Rows skipped earlier do not update prevEntityId. A skipped
                                // entity therefore does not reset the multiplier of the one before
                                // it.
                                prevEntityId = entityId;
                            }

                            // How many columns do we need for multiple similar fields?
                            pelvevelDataRowStartPosition = pelvevelDataRowStartPosition + horizCorrection;

                            // For example, if the widest entity had 3 values, the data start moves
                            // 3 columns right. The same code is then written into 3 header cells,
                            // which keeps row 1 in step with the data columns.
                            for (int g = 0; g < horizCorrection; g++)
                            {
                                if (bw.CancellationPending)
                                {
                                    // Cancel the operation if the user has cancelled it.
                                    throw new Exception("CANCEL");
                                }

                                // Write Entity Attribute metadata to Excel
                                pelvevelMetadataCodeCell.set_Value(Missing.Value, attributes[attribute].Code);

                                // Generate meta-comment
                                pelvevelMetadataCodeCell.AddComment(
                                    "Name: " + attributes[attribute].Name + "\n" +
                                    "Type: " + attributes[attribute].Datatype + "\n" +
                                    "Unique: " + attributes[attribute].IsUnique);

                                // The column is fitted after its code is written, so the width
                                // follows the header as well as the data.
                                pelvevelTemplateCodePage.Columns[pelvevelMetadataCodeCell.Column,Missing.Value].AutoFit();

                                // Move to the next metadata cell.
                                pelvevelMetadataCodeCell = pelvevelMetadataCodeCell.Offset[0, 1];
                            }
                        }
                    }

                    // The count is of entity rows, not of cells or columns.
                    WriteLog("Completed downloading of " + (counter - 2) + " rows.");
                }
            }
            catch (Exception ex)
            {
                // The "CANCEL" message is how the cancel checks above reach this point. No other
                // message is treated as a user cancel.
                if(ex.Message.Equals("CANCEL"))
                {
                    WriteLog("Download was cancelled by user.");
                    // Setting e.Cancel lets the BackgroundWorker report the run as cancelled to
                    // its completion handler.
                    e.Cancel = true;
                }
                else
                {
                    // Other errors are only logged. The worker finishes without passing the
                    // exception on, and the sheet keeps whatever was written.
                    WriteLog("Error: " + ex.Message);
                }
            }
        }
    }
}
