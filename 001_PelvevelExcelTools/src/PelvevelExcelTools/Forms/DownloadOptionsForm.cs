/*
 * Lets the user edit download options for one template and keeps them as XML in the
 * PELVEVEL_TEMPLATE_FILTER user setting, nested as root, then an element keyed by the server URL,
 * then one element per template id. On load, the fixed option lists get defaults and any values
 * stored for the current URL and ribbon-selected template are applied. The template's attributes
 * are then fetched by search into the checklist and both filter dropdowns, and stored selections
 * are matched as each item arrives. On Ok, the template element is emptied, rewritten from the
 * controls and saved. Load and save derive element names the same way, so both must change
 * together.
 */
using PribeRia.Pelvevel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;

namespace PelvevelExcelTools.Forms
{
    /// <summary>
    /// Form for setting different download options when downloading rows from Pelvevel
    /// </summary>
    public partial class DownloadOptionsForm : Form
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DownloadOptionsForm()
        {
            // Builds the controls and wires their handlers, including FilterForm_Load, which fills
            // the option lists before the form is shown.
            InitializeComponent();
        }

        /// <summary>
        /// Close this form
        /// </summary>        
        private void CancelSaveButton_Click(object sender, EventArgs e)
        {
            // Nothing is written to the settings on this path, so any edits made in the form are
            // discarded.
            this.Close();
        }

        /// <summary>
        /// Save download and filtering options to current template
        /// </summary>        
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Parse filter XML
            XDocument saveDoc;
            // An empty setting means nothing has been saved yet, so a fresh document with only the
            // root element is built instead of parsing.
            if (String.IsNullOrEmpty(PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_TEMPLATE_FILTER))
            {
                saveDoc = new XDocument();
                XElement excelFilter = new XElement("excel-filter-settings");
                saveDoc.AddFirst(excelFilter);
            }
            else
            {
                // The whole stored document is parsed so that entries for other servers and
                // templates survive the rewrite below; a malformed string makes Parse throw before
                // anything is changed.
                saveDoc = XDocument.Parse(PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_TEMPLATE_FILTER);
            }

            XElement objectRoot = saveDoc.Root;

            // Get hostname for filter structure
            var url = PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_URL;
            // Every character other than an ASCII letter or digit becomes "-" and the result is
            // lowercased, so the server URL can be used as an XML element name. For example,
            // "Srv:8080/A" becomes "srv-8080-a"; a leading digit is encoded, as no name starts
            // with one. The load code builds the same key, so both must change together.
            Regex rgx = new Regex("[^a-zA-Z0-9]");
            url = System.Xml.XmlConvert.EncodeLocalName(rgx.Replace(url, "-").ToLower());

            // One child per server key is created on first save and reused afterwards, so each
            // server gets exactly one element under the root.
            XElement urlElem = objectRoot.Element(url);
            if (urlElem == null)
            {
                urlElem = new XElement(url);
                objectRoot.Add(urlElem);
            }

            // Create path to connection target
            var templateString = "template" + (Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag as PelvevelTemplate).Id;
            // The "template" prefix makes the element name start with a letter whatever the id
            // begins with, e.g. id 42 gives "template42".
            XElement templateElem = urlElem.Element(templateString);
            if (templateElem == null)
            {
                templateElem = new XElement(templateString);
                urlElem.Add(templateElem);
            }

            // Clear existing filter node contents
            templateElem.RemoveAll();

            // Advanced filter options
            XElement advancedFilter = new XElement("eql");
            // The eql element is written even when the box is empty, so a later load sets EQLBox
            // to that empty text.
            templateElem.Add(advancedFilter);
            advancedFilter.Value = EQLBox.Text;

            // Basic filter options, attribute and value 1
            if (FilterSelection1.SelectedItem != null && FilterSelection1.SelectedIndex != 0)
            {
                // SelectedIndex 0 is the blank entry the designer adds, so any other index is a
                // PelvevelAttribute and the cast below cannot give null; the attribute is stored
                // by its code, which load matches against each fetched attribute.
                XElement filterSelection1 = new XElement("FilterSelection1");
                filterSelection1.Value = (FilterSelection1.SelectedItem as PelvevelAttribute).Code;
                templateElem.Add(filterSelection1);

                XElement filterType1 = new XElement("FilterType1");
                filterType1.Value = (FilterSelection1.SelectedItem as PelvevelAttribute).Datatype;
                templateElem.Add(filterType1);

                // Operator and criteria are stored only together with an attribute; an operator or
                // value entered while the attribute is blank is dropped.
                if (FilterOperator1.SelectedItem != null && FilterOperator1.SelectedIndex != 0)
                {
                    XElement filterOperator1 = new XElement("FilterOperator1");
                    filterOperator1.Value = FilterOperator1.SelectedItem.ToString();
                    templateElem.Add(filterOperator1);
                }

                if (!String.IsNullOrEmpty(FilterCriteria1.Text))
                {
                    XElement filterValue1 = new XElement("FilterCriteria1");
                    filterValue1.Value = FilterCriteria1.Text;
                    templateElem.Add(filterValue1);
                }
            }

            // Attribute and value 2
            if (FilterSelection2.SelectedItem != null && FilterSelection2.SelectedIndex != 0)
            {
                // Same handling as the first filter row, under element names ending in 2.
                XElement filterSelection2 = new XElement("FilterSelection2");
                filterSelection2.Value = (FilterSelection2.SelectedItem as PelvevelAttribute).Code;
                templateElem.Add(filterSelection2);

                XElement filterType2 = new XElement("FilterType2");
                filterType2.Value = (FilterSelection2.SelectedItem as PelvevelAttribute).Datatype;
                templateElem.Add(filterType2);

                if (FilterOperator2.SelectedItem != null && FilterOperator2.SelectedIndex != 0)
                {
                    XElement filterOperator2 = new XElement("FilterOperator2");
                    filterOperator2.Value = FilterOperator2.SelectedItem.ToString();
                    templateElem.Add(filterOperator2);
                }

                if (!String.IsNullOrEmpty(FilterCriteria2.Text))
                {
                    XElement filterValue2 = new XElement("FilterCriteria2");
                    filterValue2.Value = FilterCriteria2.Text;
                    templateElem.Add(filterValue2);
                }
            }

            // Boolean operator for filter values 1,2
            if (BooleanOperatorSelect.SelectedItem != null && BooleanOperatorSelect.SelectedIndex != 0)
            {
                // Index 0 is the blank entry, so no element is written when neither AND nor OR is
                // chosen.
                XElement booleanOperator = new XElement("BooleanOperatorSelect");
                booleanOperator.Value = BooleanOperatorSelect.SelectedItem.ToString();
                templateElem.Add(booleanOperator);
            }

            // Save selected attributes
            foreach (PelvevelAttribute attribute in AttributeBox.CheckedItems)
            {
                // Only checked items are written, one element per attribute id; when the dynamic
                // column mode is on, the list has been cleared, so no element is written and load
                // turns that mode back on.
                XElement attributeElement = new XElement("checked-attribute");
                templateElem.Add(attributeElement);
                attributeElement.Value = attribute.Id;
            }

            // Save limiting options
            XElement folderLimit = new XElement("limit-folder");
            // Positions are stored rather than texts, so the meaning of a saved value depends on
            // the order of the Items.Add calls in FilterForm_Load.
            folderLimit.Value = LimitFolderSelection.SelectedIndex.ToString();
            templateElem.Add(folderLimit);

            XElement hiddenLimit = new XElement("limit-hidden");
            hiddenLimit.Value = IncludeHiddenSelection.SelectedIndex.ToString();
            templateElem.Add(hiddenLimit);

            XElement deletedLimit = new XElement("limit-deleted");
            deletedLimit.Value = IncludeDeletedSelection.SelectedIndex.ToString();
            templateElem.Add(deletedLimit);

            XElement countLimit = new XElement("limit-count");
            countLimit.Value = LimitNumberSelection.SelectedIndex.ToString();
            templateElem.Add(countLimit);

            // Save filter XML to settings
            PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_TEMPLATE_FILTER = saveDoc.ToString();
            // Without Save the new value would stay in memory only and be lost when the process
            // ends.
            PelvevelExcelTools.Properties.Settings.Default.Save();

            this.Close();
        }
        
        /// <summary>
        /// Generate filter options and saved values
        /// </summary>
        private void FilterForm_Load(object sender, EventArgs e)
        {
            // Fill options
            // 1) Number limit
            this.LimitNumberSelection.Items.Add("1) Download all rows");
            // Index 0 is all rows and indices 1 to 4 are the growing limits; since the index is
            // what is saved, reordering these lines would change what existing saved settings
            // mean.
            this.LimitNumberSelection.Items.Add("2) Download first 20 rows");
            this.LimitNumberSelection.Items.Add("3) Download first 100 rows");
            this.LimitNumberSelection.Items.Add("4) Download first 1000 rows");
            this.LimitNumberSelection.Items.Add("5) Download first 10000 rows");
            // Each list starts at index 0 so that a template with no saved entry keeps the first
            // option.
            this.LimitNumberSelection.SelectedIndex = 0;

            // 2) Folder limit
            this.LimitFolderSelection.Items.Add("1) Include all folders");
            this.LimitFolderSelection.Items.Add("2) Include only selected folder");
            this.LimitFolderSelection.SelectedIndex = 0;

            // 3) Include deleted cards
            this.IncludeDeletedSelection.Items.Add("1) Don't download deleted cards");
            this.IncludeDeletedSelection.Items.Add("2) Download also deleted cards");
            this.IncludeDeletedSelection.Items.Add("3) Download only deleted cards");
            this.IncludeDeletedSelection.SelectedIndex = 0;

            // 4) Include hidden (closed) cards
            this.IncludeHiddenSelection.Items.Add("1) Don't download closed cards");
            this.IncludeHiddenSelection.Items.Add("2) Download also closed cards");
            this.IncludeHiddenSelection.Items.Add("3) Download only closed cards");
            this.IncludeHiddenSelection.SelectedIndex = 0;

            // The selected ribbon item's Tag holds the PelvevelTemplate whose options are being
            // edited.
            var template = (PelvevelTemplate)Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag;

            // Check stored filter options
            List<String> checkedAttributes = new List<String>();
            String filterSelect1 = "";
            String filterSelect2 = "";

            // With no stored settings all controls keep the defaults set above and only the
            // attribute lists are filled.
            if (!String.IsNullOrEmpty(PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_TEMPLATE_FILTER))
            {
                XDocument filterDoc = XDocument.Parse(PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_TEMPLATE_FILTER);
                XElement objectRoot = filterDoc.Root;

                // Get hostname for filter structure
                var url = PelvevelExcelTools.Properties.Settings.Default.PELVEVEL_URL;
                Regex rgx = new Regex("[^a-zA-Z0-9]");
                url = System.Xml.XmlConvert.EncodeLocalName(rgx.Replace(url, "-").ToLower());

                // The key here must match the one built in SaveButton_Click, or stored options for
                // this server are not found.
                XElement urlElem = objectRoot.Element(url);

                // If filter settings found for current hostname
                if (urlElem != null)
                {
                    string templateString = "template" + template.Id;
                    XElement templateElem = urlElem.Element(templateString);

                    // If filters for selected template found
                    if (templateElem != null)
                    {
                        // Advanced filter options
                        if (templateElem.Element("eql") != null)
                        {
                            // Only present elements are applied, so a settings node missing an
                            // entry leaves that control at its default.
                            this.EQLBox.Text = templateElem.Element("eql").Value;
                        }

                        // Stored attribute and value selections
                        foreach (XElement stored_attribute in templateElem.Elements("checked-attribute"))
                        {
                            // Ids are only collected here; they are checked once the attribute
                            // items exist further down.
                            checkedAttributes.Add(stored_attribute.Value);
                        }

                        // Stored limit and download options
                        if (templateElem.Element("limit-folder") != null)
                        {
                            // The stored text must be an integer within the list filled above; a
                            // non-numeric value makes int.Parse throw, and an index past the last
                            // item makes the SelectedIndex setter throw.
                            this.LimitFolderSelection.SelectedIndex = int.Parse(templateElem.Element("limit-folder").Value);
                        }
                        if (templateElem.Element("limit-hidden") != null)
                        {
                            this.IncludeHiddenSelection.SelectedIndex = int.Parse(templateElem.Element("limit-hidden").Value);
                        }
                        if (templateElem.Element("limit-deleted") != null)
                        {
                            this.IncludeDeletedSelection.SelectedIndex = int.Parse(templateElem.Element("limit-deleted").Value);
                        }
                        if (templateElem.Element("limit-count") != null)
                        {
                            this.LimitNumberSelection.SelectedIndex = int.Parse(templateElem.Element("limit-count").Value);
                        }

                        // Basic filter options
                        if (templateElem.Element("FilterSelection1") != null)
                        {
                            // The attribute code is kept as text because the attribute items are
                            // not in the dropdowns until the search below has run.
                            filterSelect1 = templateElem.Element("FilterSelection1").Value;
                        }
                        if (templateElem.Element("FilterSelection2") != null)
                        {
                            filterSelect2 = templateElem.Element("FilterSelection2").Value;
                        }
                        if (templateElem.Element("FilterOperator1") != null)
                        {
                            // The operator is restored by its text, matching the strings the
                            // designer placed in the dropdown.
                            this.FilterOperator1.SelectedItem = templateElem.Element("FilterOperator1").Value;
                        }
                        if (templateElem.Element("FilterOperator2") != null)
                        {
                            this.FilterOperator2.SelectedItem = templateElem.Element("FilterOperator2").Value;
                        }
                        if (templateElem.Element("FilterCriteria1") != null)
                        {
                            this.FilterCriteria1.Text = templateElem.Element("FilterCriteria1").Value;
                        }
                        if (templateElem.Element("FilterCriteria2") != null)
                        {
                            this.FilterCriteria2.Text = templateElem.Element("FilterCriteria2").Value;
                        }
                        if (templateElem.Element("BooleanOperatorSelect") != null)
                        {
                            this.BooleanOperatorSelect.SelectedItem = templateElem.Element("BooleanOperatorSelect").Value;
                        }
                    }
                }
            }

            // Query attributes from the current template
            string query = "select template from template where template.id = " + template.Id;
            // The search runs after the saved values are read so that filterSelect1, filterSelect2
            // and checkedAttributes are ready to match as each attribute is added.
            XDocument response = Globals.PelvevelExcelAddIn.LocalPelvevelConnection.PelvevelSearch(query);

            // Attribute checkbox list
            int rowCounter = 0;
            bool attributeSelected = false;

            // Go through results to form the AttributeLists and the dropdowns
            foreach (var templateA in response.Root.Elements("template"))
            {
                foreach (var classA in templateA.Elements("class"))
                {
                    foreach (var attributeA in classA.Elements("attribute"))
                    {
                        // These child elements must exist on every attribute, or .Value is called
                        // on null; only code is optional and falls back to a placeholder.
                        string attributeId = attributeA.Element("class-attribute-id").Value;
                        string name = attributeA.Element("name").Value;
                        string datatype = attributeA.Element("datatype").Value;
                        string unique = attributeA.Element("unique").Value;
                        string code = "#no_code#";

                        if (attributeA.Element("code") != null)
                        {
                            code = attributeA.Element("code").Value;
                        }

                        // The checklist gets its own instance, while the next item is shared by
                        // both filter dropdowns.
                        this.AttributeBox.Items.Add(new PelvevelAttribute(attributeId, name, datatype, code, unique));

                        if (code != null)
                        {
                            PelvevelAttribute item = new PelvevelAttribute(attributeId, name, datatype, code, unique);
                            FilterSelection1.Items.Add(item);
                            // Attributes are matched by code, so if several share one code, the
                            // last of them added stays selected.
                            if (filterSelect1 == code)
                            {
                                this.FilterSelection1.SelectedItem = item;
                            }

                            FilterSelection2.Items.Add(item);
                            if (filterSelect2 == code)
                            {
                                this.FilterSelection2.SelectedItem = item;
                            }
                        }
                        
                        // rowCounter equals this item's index because exactly one item is added
                        // per attribute and the list is sorted only after the loop; sorting
                        // earlier would make these indices point at other items.
                        if(checkedAttributes.Contains(attributeId))
                        {
                            AttributeBox.SetItemChecked(rowCounter, true);
                            attributeSelected = true;
                        }
                        rowCounter++;
                    }
                }
            }
            
            // Sort the attribute list
            AttributeBox.Sorted = true;

            // When no stored attribute was checked, dynamic column mode is switched on, which
            // raises its handler and disables the checklist; when some were checked, the box stays
            // unchecked and no event is raised.
            SelectAllWithValues.Checked = !attributeSelected;
        }

        /// <summary>
        /// Check / Uncheck all attributes
        /// </summary>
        private void SelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // Each item takes the checkbox's new state, so one click checks or unchecks all
            // attributes.
            for (int i = 0; i < AttributeBox.Items.Count; i++)
                AttributeBox.SetItemChecked(i, (sender as CheckBox).Checked);
        }

        private void DownloadOptionsForm_Deactivate(object sender, EventArgs e)
        {
        }

        private void SelectAllWithValues_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as CheckBox).Checked)
            {
                // Setting true and then false always ends with every attribute unchecked: if
                // SelectAll was false, the first line checks all and the second clears them; if it
                // was already true, only the second raises an event.
                SelectAll.Checked = true;
                SelectAll.Checked = false;
                SelectAll.Enabled = false;
                AttributeBox.Enabled = false;
            }
            else
            {
                // Turning dynamic mode off re-enables the controls but leaves every item
                // unchecked.
                SelectAll.Enabled = true;
                AttributeBox.Enabled = true;
            }
        }

        private void ResetButton_Click(object sender, EventArgs e)
        {
            // Index 0 is the blank entry in each of these dropdowns, so the filter returns to
            // having no attribute, operator or boolean operator; nothing is saved until Ok.
            FilterSelection1.SelectedIndex = 0;
            FilterSelection2.SelectedIndex = 0;
            FilterOperator1.SelectedIndex = 0;
            FilterOperator2.SelectedIndex = 0;
            FilterCriteria1.Text = "";
            FilterCriteria2.Text = "";
            BooleanOperatorSelect.SelectedIndex = 0;
        }
    }
}
