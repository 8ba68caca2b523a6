// Part of the replacement of the Pelvevel server (stubs/PelvevelServer): the data file (users,
// templates, folders, entities, mails) held in memory, the XML shapes of templates and entities
// that the clients read, and the data card import that changes the data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PelvevelServer
{
    public class PelvevelData
    {
        private readonly XElement root;

        public PelvevelData(XDocument document)
        {
            root = document.Root;
        }

        public IEnumerable<XElement> Templates { get { return root.Elements("template"); } }
        public IEnumerable<XElement> Folders { get { return root.Elements("folder"); } }
        public IEnumerable<XElement> Entities { get { return root.Elements("entity"); } }
        public IEnumerable<XElement> Mails { get { return root.Elements("mail"); } }

        public static bool Flag(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            return value == "true" || value == "1";
        }

        public bool IsUser(string name, string password)
        {
            return root.Elements("user").Any(u => (string)u.Attribute("name") == name && (string)u.Attribute("password") == password);
        }

        public XElement Template(string idOrCode)
        {
            return Templates.FirstOrDefault(t => (string)t.Attribute("id") == idOrCode)
                ?? Templates.FirstOrDefault(t => !string.IsNullOrEmpty(idOrCode) && (string)t.Attribute("code") == idOrCode);
        }

        public XElement Entity(string id)
        {
            return Entities.FirstOrDefault(e => (string)e.Attribute("id") == id);
        }

        private XElement AttributeByCode(XElement template, string code)
        {
            return template?.Elements("attribute").FirstOrDefault(a => (string)a.Attribute("code") == code);
        }

        private string DisplayValue(XElement value)
        {
            if (value.Attribute("ref") != null) return (string)Entity((string)value.Attribute("ref"))?.Attribute("name") ?? "";
            if (value.Attribute("file") != null) return (string)value.Attribute("file");
            return value.Value;
        }

        /// <summary>The values of the attribute with this code on an entity, as a search shows them.</summary>
        public List<string> DisplayValues(XElement entity, string code)
        {
            XElement attribute = AttributeByCode(Template((string)entity.Attribute("template")), code);
            if (attribute == null) return new List<string>();
            return entity.Elements("value").Where(v => (string)v.Attribute("attribute") == (string)attribute.Attribute("id")).Select(DisplayValue).ToList();
        }

        public XElement TemplateXml(XElement template)
        {
            XElement classElement = new XElement("class", new XElement("name", (string)template.Attribute("name")));
            foreach (XElement a in template.Elements("attribute"))
            {
                XElement attribute = new XElement("attribute",
                    new XElement("class-attribute-id", (string)a.Attribute("id")),
                    new XElement("name", (string)a.Attribute("name")));
                if (a.Attribute("code") != null) attribute.Add(new XElement("code", (string)a.Attribute("code")));
                attribute.Add(new XElement("datatype", (string)a.Attribute("datatype") ?? "string"),
                    new XElement("unique", Flag(a, "unique") ? "true" : "false"));
                if (a.Attribute("handler") != null) attribute.Add(new XElement("handler", (string)a.Attribute("handler")));
                foreach (string flag in new[] { "selected", "query-hidden", "output-hidden", "multivalue", "static" })
                {
                    attribute.Add(new XElement(flag, Flag(a, flag) ? "true" : "false"));
                }
                if (a.Elements("static-value").Any())
                {
                    attribute.Add(new XElement("static-values", a.Elements("static-value").Select(v => new XElement("static-value", new XElement("value", v.Value)))));
                }
                if (a.Elements("reference").Any())
                {
                    attribute.Add(new XElement("references", a.Elements("reference").Select(r => new XElement("reference", r.Value))));
                }
                classElement.Add(attribute);
            }
            return new XElement("template",
                new XElement("id", (string)template.Attribute("id")),
                new XElement("name", (string)template.Attribute("name")),
                new XElement("code", (string)template.Attribute("code") ?? ""),
                new XElement("system-code", (string)template.Attribute("systemCode") ?? ""),
                classElement);
        }

        public XElement EntityXml(XElement entity, HashSet<string> codes)
        {
            XElement result = new XElement("entity", new XAttribute("id", (string)entity.Attribute("id")), new XAttribute("name", (string)entity.Attribute("name") ?? ""));
            XElement template = Template((string)entity.Attribute("template"));
            foreach (XElement a in template.Elements("attribute"))
            {
                string code = (string)a.Attribute("code") ?? "";
                List<XElement> values = entity.Elements("value").Where(v => (string)v.Attribute("attribute") == (string)a.Attribute("id")).ToList();
                if (values.Count == 0 || (codes != null && !codes.Contains(code))) continue;
                XElement attribute = new XElement("attribute", new XAttribute("id", (string)a.Attribute("id")), new XAttribute("code", code));
                foreach (XElement v in values)
                {
                    if (v.Attribute("ref") != null)
                        attribute.Add(new XElement("reference", new XAttribute("id", (string)v.Attribute("ref")), new XAttribute("name", DisplayValue(v))));
                    else if (v.Attribute("file") != null)
                        attribute.Add(new XElement("externalreference", new XAttribute("name", DisplayValue(v)),
                            new XAttribute("location", "fileDownload.ws?fileName=" + Uri.EscapeDataString(DisplayValue(v)) + "&entityId=" + (string)entity.Attribute("id") + "&attributeId=" + (string)a.Attribute("id"))));
                    else
                        attribute.Add(new XElement("value", v.Value));
                }
                result.Add(attribute);
            }
            return result;
        }

        private string NewId()
        {
            return (root.Elements().Select(e => { long id; return long.TryParse((string)e.Attribute("id"), out id) ? id : 0; }).DefaultIfEmpty(0).Max() + 1).ToString();
        }

        private XElement CreateEntity(XElement template, string folderId)
        {
            XElement entity = new XElement("entity", new XAttribute("id", NewId()), new XAttribute("name", ""), new XAttribute("template", (string)template.Attribute("id")),
                new XAttribute("folder", folderId ?? ""), new XAttribute("hidden", "false"), new XAttribute("deleted", "false"));
            root.Add(entity);
            return entity;
        }

        /// <summary>An entity is named by its first unique attribute's value, else by its first value.</summary>
        private void Rename(XElement entity, XElement template)
        {
            XElement first = template.Elements("attribute").Where(a => Flag(a, "unique"))
                .Select(a => entity.Elements("value").FirstOrDefault(v => (string)v.Attribute("attribute") == (string)a.Attribute("id")))
                .FirstOrDefault(v => v != null) ?? entity.Elements("value").FirstOrDefault();
            if (first != null) entity.SetAttributeValue("name", DisplayValue(first));
        }

        /// <summary>Imports an entityset as dataCardImport.ws does and answers its import report.</summary>
        public XElement Import(XDocument entitySet, Func<string, string> option)
        {
            string folderId = option("folderId");
            bool update = option("updateDataCards") == "True", create = option("createDataCards") == "True";
            bool ignoreUnique = option("ignoreUniqueChecks") == "True", createStatic = option("createStaticAttributes") == "True";
            bool createReferences = option("createEmptyReferences") == "True", removeEmpty = option("removeEmptyValues") == "True";
            string restrictFolder = option("restrictUpdateToFolderId");
            int handled = 0, updated = 0, created = 0;
            List<string> templateErrors = new List<string>(), notMatched = new List<string>();
            XElement error = null;

            foreach (XElement item in entitySet.Root.Elements("entity"))
            {
                handled++;
                XElement templateRef = item.Element("template");
                XElement template = Template((string)templateRef?.Attribute("id")) ?? Template((string)templateRef?.Attribute("code"));
                if (template == null)
                {
                    templateErrors.Add("Template not found: " + ((string)templateRef?.Attribute("code") ?? (string)templateRef?.Attribute("id")));
                    continue;
                }
                string templateId = (string)template.Attribute("id");
                Dictionary<XElement, List<string>> values = new Dictionary<XElement, List<string>>();
                foreach (XElement attributeElement in item.Elements("attribute"))
                {
                    string code = (string)attributeElement.Attribute("code");
                    XElement attribute = AttributeByCode(template, code);
                    if (attribute == null)
                    {
                        if (!notMatched.Contains(code)) notMatched.Add(code);
                        continue;
                    }
                    values[attribute] = attributeElement.Elements("value").Select(v => v.Value).Where(v => v != "").ToList();
                }

                IEnumerable<XElement> candidates = Entities.Where(e => (string)e.Attribute("template") == templateId && !Flag(e, "deleted"));
                if (!string.IsNullOrEmpty(restrictFolder)) candidates = candidates.Where(e => (string)e.Attribute("folder") == restrictFolder);
                XElement match = null;
                string id = (string)item.Attribute("id");
                if (!string.IsNullOrEmpty(id))
                {
                    match = candidates.FirstOrDefault(e => (string)e.Attribute("id") == id);
                }
                List<KeyValuePair<XElement, List<string>>> uniqueValues = values.Where(v => Flag(v.Key, "unique") && v.Value.Count > 0).ToList();
                if (match == null && !ignoreUnique && uniqueValues.Count > 0)
                {
                    match = candidates.FirstOrDefault(e => uniqueValues.All(u => DisplayValues(e, (string)u.Key.Attribute("code")).FirstOrDefault() == u.Value[0]));
                }

                XElement target;
                if (match != null && update)
                {
                    target = match;
                    updated++;
                }
                else if (match == null && create)
                {
                    if (!Folders.Any(f => (string)f.Attribute("id") == folderId))
                    {
                        error = new XElement("error", new XElement("code", "FOLDER_NOT_FOUND"), new XElement("description", "Folder not found: " + folderId));
                        continue;
                    }
                    target = CreateEntity(template, folderId);
                    created++;
                }
                else
                {
                    continue;
                }

                foreach (KeyValuePair<XElement, List<string>> pair in values)
                {
                    SetValues(target, pair.Key, pair.Value, removeEmpty, createStatic, createReferences, folderId);
                }
                Rename(target, template);
            }

            XElement report = new XElement("entity-import-report",
                new XElement("entities-handled", handled), new XElement("entities-saved", updated + created),
                new XElement("entities-updated", updated), new XElement("entities-created", created));
            if (error != null) report.Add(error);
            if (templateErrors.Count > 0) report.Add(new XElement("template-errors", templateErrors.Select(t => new XElement("template-error", t))));
            if (notMatched.Count > 0) report.Add(new XElement("attribute-errors", notMatched.Select(c => new XElement("attribute-not-matched", new XAttribute("code", c)))));
            return report;
        }

        private void SetValues(XElement entity, XElement attribute, List<string> newValues, bool removeEmpty, bool createStatic, bool createReferences, string folderId)
        {
            string attributeId = (string)attribute.Attribute("id");
            if (newValues.Count == 0 && !removeEmpty) return;
            List<XElement> values = new List<XElement>();
            foreach (string value in newValues)
            {
                if (attribute.Elements("reference").Any())
                {
                    List<string> templates = attribute.Elements("reference").Select(r => r.Value).ToList();
                    XElement referenced = Entities.FirstOrDefault(e => templates.Contains((string)e.Attribute("template")) && (string)e.Attribute("name") == value && !Flag(e, "deleted"));
                    if (referenced == null && createReferences)
                    {
                        XElement referenceTemplate = Template(templates[0]);
                        string referenceFolder = Folders.Where(f => ((string)f.Attribute("templates") ?? "").Split(' ', ',').Contains(templates[0])).Select(f => (string)f.Attribute("id")).FirstOrDefault() ?? folderId;
                        referenced = CreateEntity(referenceTemplate, referenceFolder);
                        referenced.SetAttributeValue("name", value);
                    }
                    if (referenced != null) values.Add(new XElement("value", new XAttribute("attribute", attributeId), new XAttribute("ref", (string)referenced.Attribute("id"))));
                }
                else if (Flag(attribute, "static") && !attribute.Elements("static-value").Any(s => s.Value == value))
                {
                    if (!createStatic) continue;
                    attribute.Add(new XElement("static-value", value));
                    values.Add(new XElement("value", new XAttribute("attribute", attributeId), value));
                }
                else
                {
                    values.Add(new XElement("value", new XAttribute("attribute", attributeId), value));
                }
            }
            if (!Flag(attribute, "multivalue") && values.Count > 1) values = values.Take(1).ToList();
            entity.Elements("value").Where(v => (string)v.Attribute("attribute") == attributeId && v.Attribute("file") == null).Remove();
            entity.Add(values);
        }

        public XElement StoredFile(string entityId, string attributeId, string fileName)
        {
            return Entity(entityId)?.Elements("value").FirstOrDefault(v => (string)v.Attribute("attribute") == attributeId && (string)v.Attribute("file") == fileName);
        }

        public bool StoreFile(string entityId, string attributeId, string fileName, string contentType, byte[] bytes)
        {
            XElement entity = Entity(entityId);
            if (entity == null || !Template((string)entity.Attribute("template")).Elements("attribute").Any(a => (string)a.Attribute("id") == attributeId)) return false;
            entity.Add(new XElement("value", new XAttribute("attribute", attributeId), new XAttribute("file", fileName), new XAttribute("type", contentType ?? "application/octet-stream"), Convert.ToBase64String(bytes)));
            return true;
        }
    }
}
