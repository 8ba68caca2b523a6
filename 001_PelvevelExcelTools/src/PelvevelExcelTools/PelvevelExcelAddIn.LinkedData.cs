/*
 * Joins two server templates by attribute value and writes the result to the active worksheet.
 * DownloadLinkedTemplateData reads the saved link settings and runs one id search and four
 * attribute searches through LoadLinkedValues. It pairs the rows in memory, then clears the sheet
 * and writes ids and two groups of value columns through WriteLinkedColumns. Only master searches
 * carry the saved filter. Failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Office.Interop.Excel;
using PribeRia.Pelvevel;

namespace PelvevelExcelTools
{
    public sealed partial class PelvevelExcelAddIn
    {
        /// <summary>
        /// Downloads the ribbon's template (the master) with, on each row, the presentation values of the
        /// link template's rows whose match attribute holds the master row's match value. The links are
        /// written under the code of the master attribute to update, so that Upload Data can send them
        /// back. The choices are those that LinkedDataForm saved for this server and master template.
        /// </summary>
        public void DownloadLinkedTemplateData()
        {
            try
            {
                PelvevelTemplate masterTemplate = (PelvevelTemplate)Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag;
                string url = System.Xml.XmlConvert.EncodeLocalName(new Regex("[^a-zA-Z0-9]").Replace(Properties.Settings.Default.PELVEVEL_URL, "-").ToLower());
                XElement linkSettings = null;
                if (!string.IsNullOrEmpty(Properties.Settings.Default.PELVEVEL_LINKED_TEMPLATE_SETTINGS))
                {
                    // A missing URL element or template element leaves linkSettings null, so the
                    // method logs and returns.
                    XElement urlElement = XDocument.Parse(Properties.Settings.Default.PELVEVEL_LINKED_TEMPLATE_SETTINGS).Root.Element(url);
                    linkSettings = urlElement == null ? null : urlElement.Element("template" + masterTemplate.Id);
                }
                // Only target-template is tested here; if an attribute element read below is
                // missing, reading its Value throws and the catch logs it.
                if (linkSettings == null || linkSettings.Element("target-template") == null)
                {
                    WriteLog("No linked data settings were saved for template " + masterTemplate.Name + ".");
                    return;
                }

                PelvevelTemplate master = PelvevelLoader.GetTemplateById(masterTemplate.Id, LocalPelvevelConnection);
                PelvevelTemplate link = PelvevelLoader.GetTemplateById(linkSettings.Element("target-template").Value, LocalPelvevelConnection);
                PelvevelAttribute masterMatching = (PelvevelAttribute)master.TemplateAttributes[linkSettings.Element("master-template-matching-attribute").Value];
                PelvevelAttribute linkMatching = (PelvevelAttribute)link.TemplateAttributes[linkSettings.Element("target-template-matching-attribute").Value];
                PelvevelAttribute masterPresentation = (PelvevelAttribute)master.TemplateAttributes[linkSettings.Element("master-template-presentation-attribute").Value];
                PelvevelAttribute linkPresentation = (PelvevelAttribute)link.TemplateAttributes[linkSettings.Element("target-template-presentation-attribute").Value];
                PelvevelAttribute masterUpdating = (PelvevelAttribute)master.TemplateAttributes[linkSettings.Element("master-template-updating-attribute").Value];
                string eql = linkSettings.Element("eql") == null ? string.Empty : linkSettings.Element("eql").Value;
                // The parentheses keep an OR in the filter from escaping the template, hidden and
                // deleted conditions: 'a = 1 OR b = 2' becomes ' AND (a = 1 OR b = 2)'.
                string masterRestriction = string.IsNullOrEmpty(eql) ? string.Empty : " AND (" + eql + ")";

                WriteLog("Downloading " + master.Name + " linked to " + link.Name + " by " + masterMatching.Name + " = " + linkMatching.Name + "...");
                if (!string.IsNullOrEmpty(eql))
                {
                    WriteLog("Filter: " + eql + ".");
                }

                List<string> masterIds = new List<string>();
                // This list, ascending by entity.id, sets the sheet's rows, so a master with no
                // attribute values still gets a row.
                XDocument masterSearch = LocalPelvevelConnection.PelvevelSearch("select entity.id from entity where entity.template.id = " + master.Id + " AND entity.hidden = 0 AND entity.deleted = 0" + masterRestriction + " ORDER BY entity.id");
                if (masterSearch.Root.Name == "error")
                {
                    throw new Exception(masterSearch.Root.Element("description").Value);
                }
                foreach (XElement idElement in masterSearch.Root.Elements("string"))
                {
                    masterIds.Add(idElement.Value);
                }

                Dictionary<string, List<string>> masterMatches = LoadLinkedValues(master, masterMatching, masterRestriction);
                Dictionary<string, List<string>> masterPresentations = LoadLinkedValues(master, masterPresentation, masterRestriction);
                Dictionary<string, List<string>> linkMatches = LoadLinkedValues(link, linkMatching, string.Empty);
                Dictionary<string, List<string>> linkPresentations = LoadLinkedValues(link, linkPresentation, string.Empty);

                // For each master row, the first presentation value of every link row that matches it.
                Dictionary<string, List<string>> linkedValues = new Dictionary<string, List<string>>();
                foreach (string masterId in masterIds)
                {
                    List<string> matchValues;
                    // A master without match values gets no entry and empty linked columns, and
                    // one that matches nothing gets an empty list. Neither counts in the final
                    // log.
                    if (!masterMatches.TryGetValue(masterId, out matchValues))
                    {
                        continue;
                    }
                    // A link row qualifies when any of its match values equals one of the master's
                    // as an exact string, and it gives only its first presentation value. For
                    // example, master {A, B}, link L1 {B} with {x, y} and L2 {C} give [x].
                    linkedValues[masterId] = linkMatches
                        .Where(linkRow => linkRow.Value.Intersect(matchValues).Any() && linkPresentations.ContainsKey(linkRow.Key))
                        .Select(linkRow => linkPresentations[linkRow.Key][0]).ToList();
                }

                // Write the sheet as Download Data does.
                Worksheet sheet = Application.ActiveWorkbook.ActiveSheet;
                // Clearing the whole sheet drops leftovers of a wider earlier download; the
                // comments must go too, since the header cells get new ones.
                sheet.Columns.ClearContents();
                sheet.Columns.ClearComments();
                sheet.Columns.Font.Bold = false;
                sheet.Columns.Interior.ColorIndex = 0;
                sheet.Range["1:1"].Font.Bold = true;
                sheet.Range["A:A"].Interior.Color = ColorTranslator.ToOle(Color.LightGreen);
                sheet.Range["1:1"].Interior.Color = ColorTranslator.ToOle(Color.LightGreen);
                sheet.Range["A1"].Value = "#Row#";
                sheet.Range["A1"].AddComment("Counts how many rows were downloaded. Needs a value if this row is to be uploaded.");
                sheet.Range["B1"].Value = "#Entity#";
                sheet.Range["B1"].AddComment("Pelvevel internal identifier for the Entities.");

                for (int row = 0; row < masterIds.Count; row++)
                {
                    // List index row lands on sheet row row + 2, under the header: three ids fill
                    // A2 to A4 with 1, 2, 3 and B2 to B4 with the ids.
                    sheet.Cells[row + 2, 1].Value = row + 1;
                    sheet.Cells[row + 2, 2].Value = masterIds[row];
                }
                // Presentation columns start at C and linked ones in the next free column: with
                // one presentation column and a master holding three links, the links fill D, E
                // and F.
                int column = WriteLinkedColumns(sheet, 3, masterPresentation, masterIds, masterPresentations);
                WriteLinkedColumns(sheet, column, masterUpdating, masterIds, linkedValues);

                WriteLog("Completed downloading of " + masterIds.Count + " rows, " + linkedValues.Values.Count(v => v.Count > 0) + " of them with linked " + link.Name + " rows.");
            }
            catch (Exception ex)
            {
                // The sheet may already be cleared or partly written when an exception lands here.
                WriteLog("Error: " + ex.Message);
            }
        }

        /// <summary>The values of one attribute of a template's visible, undeleted entities, by entity id.</summary>
        private Dictionary<string, List<string>> LoadLinkedValues(PelvevelTemplate template, PelvevelAttribute attribute, string restriction)
        {
            Dictionary<string, List<string>> values = new Dictionary<string, List<string>>();
            // Each result row is read by position, entity id first and value second. An id in
            // several rows collects all their values. An error reply has no 'row' elements, so it
            // yields an empty map.
            XDocument search = LocalPelvevelConnection.PelvevelSearch("select entity.id, $" + attribute.Code + "$ from entity where entity.template.id = " + template.Id + " AND entity.hidden = 0 AND entity.deleted = 0" + restriction + " ORDER BY entity.id");
            foreach (XElement row in search.Root.Elements("row"))
            {
                string entityId = row.Elements().ElementAt(0).Value;
                string value = row.Elements().ElementAt(1).Value;
                // Empty values are skipped, so an entity with only empty values has no key;
                // callers test for this with TryGetValue or ContainsKey.
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }
                if (!values.ContainsKey(entityId))
                {
                    values[entityId] = new List<string>();
                }
                values[entityId].Add(value);
            }
            return values;
        }

        /// <summary>Writes an attribute's code over as many columns as the most values a row has, and the values below; returns the next free column.</summary>
        private int WriteLinkedColumns(Worksheet sheet, int column, PelvevelAttribute attribute, List<string> entityIds, Dictionary<string, List<string>> values)
        {
            // Width is the longest list, at least 1 so that the header is still written: counts 1
            // and 3 give 3, and an empty map gives 1.
            int width = Math.Max(1, values.Values.Select(v => v.Count).DefaultIfEmpty(0).Max());
            for (int row = 0; row < entityIds.Count; row++)
            {
                List<string> rowValues;
                if (!values.TryGetValue(entityIds[row], out rowValues))
                {
                    continue;
                }
                for (int g = 0; g < rowValues.Count; g++)
                {
                    string value = rowValues[g];
                    // Dates are cut to 19 characters, the length of 'yyyy-MM-dd HH:mm:ss'; a
                    // shorter one such as '2014-01-01' falls to the next branch and is escaped
                    // like text.
                    if ((attribute.Datatype == "datetime" || attribute.Datatype == "date") && value.Length >= 19)
                    {
                        value = value.Substring(0, 19);
                    }
                    else if (attribute.Datatype != "integer" && attribute.Datatype != "float")
                    {
                        // Integers and floats skip escaping so that the cell takes them as
                        // numbers.
                        value = PribeRia.EncodingTools.EscapeForExcel(value);
                    }
                    sheet.Cells[row + 2, column + g].Value = value;
                }
            }
            // Headers are written after the values. Every column of the width repeats the
            // attribute code, gets a comment with the name, type and unique flag, and is
            // autofitted.
            for (int g = 0; g < width; g++)
            {
                Range header = sheet.Cells[1, column + g];
                header.Value = attribute.Code;
                header.AddComment("Name: " + attribute.Name + "\n" + "Type: " + attribute.Datatype + "\n" + "Unique: " + attribute.IsUnique);
                sheet.Columns[column + g, Missing.Value].AutoFit();
            }
            return column + width;
        }
    }
}
