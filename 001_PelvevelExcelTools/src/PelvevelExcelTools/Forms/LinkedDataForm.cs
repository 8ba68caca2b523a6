/*
 * Lets the user link the ribbon's selected master template to another template and choose the
 * attributes used to match, present and update rows, then saves those choices and starts the
 * linked-data download. On Load it first reads earlier choices for the current server URL and
 * master template into the loading-value fields. It then fills the combo boxes from template
 * searches and preselects items whose ids equal those values. Picking a target template refills
 * the two target attribute boxes, and every selection change decides again whether Download is
 * enabled. Download rewrites this template's entry in the settings XML, saves the settings, calls
 * the add-in's download and closes the form.
 */
using PribeRia.Pelvevel;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace PelvevelExcelTools.Forms
{
    public partial class LinkedDataForm : Form
    {
        

        /// <summary>
        /// Saved ids read in LinkedDataForm_Load and compared with each item's id as the combo
        /// boxes are filled, so an earlier choice is selected again. They stay null when nothing
        /// was saved, and since an element's Value is never null, no item then matches and nothing
        /// is preselected.
        /// </summary>
        private string targetTemplateLoadingValue = null;
        private string masterTemplateMatchingAttributeLoadingValue = null;
        private string targetTemplateMatchingAttributeLoadingValue = null;
        private string masterTemplatePresentationAttributeLoadingValue = null;
        private string targetTemplatePresentationAttributeLoadingValue = null;
        private string masterUpdatingAttributeLoadingValue = null;

        /// <summary>
        /// Only builds the controls; templates and attributes are loaded in LinkedDataForm_Load.
        /// </summary>
        public LinkedDataForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This button is also the form's CancelButton, so pressing Escape closes the dialog the
        /// same way without saving anything.
        /// </summary>
        private void CancelDownloadButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Settings must be read before the boxes are filled: selecting the target template further
        /// down raises TargetBox_SelectedIndexChanged at once, and that handler already needs the
        /// target attribute loading values.
        /// </summary>
        private void LinkedDataForm_Load(object sender, EventArgs e)
        {
            PelvevelTemplate masterTemplate = (PelvevelTemplate)Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag;

            if (!string.IsNullOrEmpty(Properties.Settings.Default.PELVEVEL_LINKED_TEMPLATE_SETTINGS))
            {
                // The stored XML nests one element per server, then one per master template
                // (template plus id), and each of those holds up to seven named children.
                XDocument savedSettings = XDocument.Parse(Properties.Settings.Default.PELVEVEL_LINKED_TEMPLATE_SETTINGS);
                XElement root = savedSettings.Root;

                string instance = Properties.Settings.Default.PELVEVEL_URL;
                // The server key replaces every non-alphanumeric character with a dash, lowercases
                // the result and XML-encodes it into a legal element name. For example,
                // "Host:8080/A" becomes "host-8080-a". DownloadButton_Click builds the key the
                // same way, and the two must match for saved settings to be found.
                System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9]");
                instance = System.Xml.XmlConvert.EncodeLocalName(rgx.Replace(instance, "-").ToLower());

                XElement instanceSettings = root.Element(instance);
                if (instanceSettings != null)
                {
                    // For example, a master template with Id 42 is stored under the element
                    // "template42".
                    string templateBoxKey = "template" + masterTemplate.Id;
                    XElement inputElement = instanceSettings.Element(templateBoxKey);
                    if (inputElement != null)
                    {
                        // Each child is optional; a missing one leaves its loading value null, so
                        // that box starts with no selection.
                        XElement inputTargetTemplate = inputElement.Element("target-template");
                        if (inputTargetTemplate != null)
                            targetTemplateLoadingValue = inputTargetTemplate.Value;

                        XElement inputMasterTemplateMatchingAttribute = inputElement.Element("master-template-matching-attribute");
                        if (inputMasterTemplateMatchingAttribute != null)
                            masterTemplateMatchingAttributeLoadingValue = inputMasterTemplateMatchingAttribute.Value;

                        XElement inputTargetTemplateMatchingAttribute = inputElement.Element("target-template-matching-attribute");
                        if (inputTargetTemplateMatchingAttribute != null)
                            targetTemplateMatchingAttributeLoadingValue = inputTargetTemplateMatchingAttribute.Value;

                        XElement inputMasterTemplatePresentationAttribute = inputElement.Element("master-template-presentation-attribute");
                        if (inputMasterTemplatePresentationAttribute != null)
                            masterTemplatePresentationAttributeLoadingValue = inputMasterTemplatePresentationAttribute.Value;

                        XElement inputTargetTemplatePresentationAttribute = inputElement.Element("target-template-presentation-attribute");
                        if (inputTargetTemplatePresentationAttribute != null)
                            targetTemplatePresentationAttributeLoadingValue = inputTargetTemplatePresentationAttribute.Value;

                        XElement inputMasterUpdatingAttribute = inputElement.Element("master-template-updating-attribute");
                        if (inputMasterUpdatingAttribute != null)
                            masterUpdatingAttributeLoadingValue = inputMasterUpdatingAttribute.Value;

                        // The EQL text does not go through a combo box, so it is written straight
                        // into the text box.
                        XElement inputEQL = inputElement.Element("eql");
                        if (inputEQL != null)
                            EQLBox.Text = inputEQL.Value;
                    }
                }
            }

            MasterTemplateName.Text = (Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag as PelvevelTemplate).Name;

            // Each returned row holds its column values as string elements in the select order, so
            // indexes 0 to 3 are name, id, code and systemCode. Rows come back sorted by
            // systemCode and then by name.
            XDocument allTemplates = Globals.PelvevelExcelAddIn.LocalPelvevelConnection.PelvevelSearch("select template.name, template.id, template.code, template.systemCode from template order by template.systemCode, template.name");

            // i always equals the index of the item just added. Setting SelectedIndex here raises
            // TargetBox_SelectedIndexChanged at once, which loads the target attributes.
            int i = 0;
            foreach (XElement rowElement in allTemplates.Root.Elements("row"))
            {
                string name = rowElement.Elements("string").ElementAt(0).Value;
                string id = rowElement.Elements("string").ElementAt(1).Value;
                string code = rowElement.Elements("string").ElementAt(2).Value;
                string systemCode = rowElement.Elements("string").ElementAt(3).Value;

                TargetTemplateBox.Items.Add(new PelvevelTemplate(name, id, code, systemCode));

                if(id == targetTemplateLoadingValue)
                {
                    TargetTemplateBox.SelectedIndex = i;
                }
                i = i + 1;
            }

            // Fetches the full master template by id; its attributes are nested under class
            // elements.
            string searchEQL = "select template from template where template.id = " + masterTemplate.Id;
            XDocument result = Globals.PelvevelExcelAddIn.LocalPelvevelConnection.PelvevelSearch(searchEQL);
            // One counter runs across the attributes of all classes, so j stays equal to the flat
            // item index. All three master boxes receive the same items in the same order, so this
            // single index serves all of them.
            int j = 0;
            foreach (XElement templateElement in result.Root.Elements("template"))
            {
                foreach (XElement classElement in templateElement.Elements("class"))
                {
                    foreach (XElement attributeElement in classElement.Elements("attribute"))
                    {
                        string id = attributeElement.Element("class-attribute-id").Value;
                        string name = attributeElement.Element("name").Value;
                        string datatype = attributeElement.Element("datatype").Value;
                        string unique = attributeElement.Element("unique").Value;

                        // Only the code element is treated as optional; when it is absent, the
                        // placeholder "#no_code#" is stored. The other four child elements are
                        // read without a null check.
                        string code = "#no_code#";
                        if (attributeElement.Element("code") != null)
                        {
                            code = attributeElement.Element("code").Value;
                        }

                        this.MasterMatchingAttributeBox.Items.Add(new PelvevelAttribute(id, name, datatype, code, unique));
                        if(id == masterTemplateMatchingAttributeLoadingValue)
                        {

                            // Setting SelectedIndex raises this box's SelectedIndexChanged, which
                            // re-runs ActivateDownload as each saved choice is restored.
                            this.MasterMatchingAttributeBox.SelectedIndex = j;
                        }

                        this.MasterPresentationAttributeBox.Items.Add(new PelvevelAttribute(id, name, datatype, code, unique));
                        if (id == masterTemplatePresentationAttributeLoadingValue)
                        {

                            this.MasterPresentationAttributeBox.SelectedIndex = j;
                        }

                        this.MasterUpdatingBox.Items.Add(new PelvevelAttribute(id, name, datatype, code, unique));
                        if (id == masterUpdatingAttributeLoadingValue)
                        {

                            this.MasterUpdatingBox.SelectedIndex = j;
                        }
                        j = j + 1;
                    }
                }
            }
            
        }

        /// <summary>
        /// Download is enabled only when all six combo boxes have a selection; the EQL text is not
        /// required. This is what lets DownloadButton_Click cast every SelectedItem without
        /// checking it.
        /// </summary>
        private void ActivateDownload()
        {
            this.DownloadButton.Enabled = 
                this.TargetTemplateBox.SelectedIndex > -1 && 
                this.MasterMatchingAttributeBox.SelectedIndex > -1 && 
                this.TargetMatchingAttributeBox.SelectedIndex > -1 && 
                this.MasterPresentationAttributeBox.SelectedIndex > -1 && 
                this.TargetPresentationAttributeBox.SelectedIndex > -1 &&
                this.MasterUpdatingBox.SelectedIndex > -1; 
        }

        private void TargetBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both target attribute lists are emptied first, so switching templates does not mix
            // attributes from two templates.
            this.TargetMatchingAttributeBox.Items.Clear();
            this.TargetPresentationAttributeBox.Items.Clear();

            // This handler runs only after a selection is made, so SelectedItem is set here.
            string searchEQL = "select template from template where template.id = " + (this.TargetTemplateBox.SelectedItem as PelvevelTemplate).Id;
            XDocument result = Globals.PelvevelExcelAddIn.LocalPelvevelConnection.PelvevelSearch(searchEQL);
            int j = 0;
            foreach (XElement templateElement in result.Root.Elements("template"))
            {
                foreach (XElement classElement in templateElement.Elements("class"))
                {
                    foreach (XElement attributeElement in classElement.Elements("attribute"))
                    {
                        string id = attributeElement.Element("class-attribute-id").Value;
                        string name = attributeElement.Element("name").Value;
                        string datatype = attributeElement.Element("datatype").Value;
                        string unique = attributeElement.Element("unique").Value;
                        string code = "#no_code#";
                        if (attributeElement.Element("code")!=null)
                        {
                            code = attributeElement.Element("code").Value;
                        }

                        this.TargetMatchingAttributeBox.Items.Add(new PelvevelAttribute(id, name, datatype, code, unique));
                        // The saved ids are still compared when the user later picks another
                        // template, so an attribute with the same id in the new template is
                        // selected automatically.
                        if (id == targetTemplateMatchingAttributeLoadingValue)
                        {
                            this.TargetMatchingAttributeBox.SelectedIndex = j;
                        }

                        this.TargetPresentationAttributeBox.Items.Add(new PelvevelAttribute(id, name, datatype, code, unique));
                        if (id == targetTemplatePresentationAttributeLoadingValue)
                        {
                            this.TargetPresentationAttributeBox.SelectedIndex = j;
                        }

                        j = j + 1;
                    }
                }
            }
            // Called after refilling because the target attribute boxes may now be empty or newly
            // selected.
            ActivateDownload();
        }

        private void DownloadButton_Click(object sender, EventArgs e)
        {
            // Starts from the existing settings so entries for other servers and other master
            // templates are kept. A new document with root excel-linked-template-settings is
            // created only when nothing has been saved yet.
            XDocument newDataToSave = null;
            if (string.IsNullOrEmpty(Properties.Settings.Default.PELVEVEL_LINKED_TEMPLATE_SETTINGS))
            {
                newDataToSave = new XDocument();
                XElement settingsElement = new XElement("excel-linked-template-settings");
                newDataToSave.AddFirst(settingsElement);
            }
            else
            {
                newDataToSave = XDocument.Parse(Properties.Settings.Default.PELVEVEL_LINKED_TEMPLATE_SETTINGS);
            }

            XElement root = newDataToSave.Root;

            string instance = Properties.Settings.Default.PELVEVEL_URL;
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9]");
            // Must match the key derivation in LinkedDataForm_Load.
            instance = System.Xml.XmlConvert.EncodeLocalName(rgx.Replace(instance, "-").ToLower());

            XElement instanceSettings = root.Element(instance);
            if(instanceSettings == null)
            {
                instanceSettings = new XElement(instance);
                root.Add(instanceSettings);
            }
            string templateBoxKey = "template" + (Globals.Ribbons.PelvevelExcelRibbon.TemplateSelect.SelectedItem.Tag as PelvevelTemplate).Id;
            XElement inputElement = instanceSettings.Element(templateBoxKey);
            if (inputElement == null)
            {
                inputElement = new XElement(templateBoxKey);
                instanceSettings.Add(inputElement);
            }
            // The entry is cleared and all seven children are written again, so no stale values
            // remain from earlier saves.
            inputElement.RemoveAll();
            XElement inputTargetTemplate = new XElement("target-template");
            inputElement.Add(inputTargetTemplate);
            // Each value stored is the selected item's Id, which is the form that
            // LinkedDataForm_Load compares against when restoring selections.
            inputTargetTemplate.Value = (this.TargetTemplateBox.SelectedItem as PelvevelTemplate).Id;
            XElement inputMasterTemplateMatchingAttribute = new XElement("master-template-matching-attribute");
            inputElement.Add(inputMasterTemplateMatchingAttribute);
            inputMasterTemplateMatchingAttribute.Value = (this.MasterMatchingAttributeBox.SelectedItem as PelvevelAttribute).Id;
            XElement inputTargetTemplateMatchingAttribute = new XElement("target-template-matching-attribute");
            inputElement.Add(inputTargetTemplateMatchingAttribute);
            inputTargetTemplateMatchingAttribute.Value = (this.TargetMatchingAttributeBox.SelectedItem as PelvevelAttribute).Id;
            XElement inputMasterTemplatePresentationAttribute = new XElement("master-template-presentation-attribute");
            inputElement.Add(inputMasterTemplatePresentationAttribute);
            inputMasterTemplatePresentationAttribute.Value = (this.MasterPresentationAttributeBox.SelectedItem as PelvevelAttribute).Id;
            XElement inputTargetTemplatePresentationAttribute = new XElement("target-template-presentation-attribute");
            inputElement.Add(inputTargetTemplatePresentationAttribute);
            inputTargetTemplatePresentationAttribute.Value = (this.TargetPresentationAttributeBox.SelectedItem as PelvevelAttribute).Id;
            XElement inputMasterUpdatingAttribute = new XElement("master-template-updating-attribute");
            inputElement.Add(inputMasterUpdatingAttribute);
            inputMasterUpdatingAttribute.Value = (this.MasterUpdatingBox.SelectedItem as PelvevelAttribute).Id;
            XElement inputEQL = new XElement("eql");
            inputElement.Add(inputEQL);
            // An empty EQL box is saved as an empty eql element.
            inputEQL.Value = this.EQLBox.Text;


            // The settings are written and saved before the add-in's download is started, and the
            // form closes only after that call returns.
            Properties.Settings.Default.PELVEVEL_LINKED_TEMPLATE_SETTINGS = newDataToSave.ToString();
            Properties.Settings.Default.Save();

            Globals.PelvevelExcelAddIn.DownloadLinkedTemplateData();
            this.Close();
        }

        /// <summary>
        /// Each attribute box handler only re-evaluates whether Download should be enabled.
        /// </summary>
        private void MasterMatchingAttributeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActivateDownload();
        }

        private void TargetMatchingAttributeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActivateDownload();
        }

        private void MasterPresentationAttributeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActivateDownload();
        }

        private void TargetPresentationAttributeBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActivateDownload();
        }

        private void MasterUpdatingBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ActivateDownload();
        }

        private void LinkedDataForm_Deactivate(object sender, EventArgs e)
        {

        }
    }
}
