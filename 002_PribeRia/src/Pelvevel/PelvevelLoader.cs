using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Collections.Specialized;
using System.Net;
using System.IO;

namespace PribeRia.Pelvevel {

    public static class PelvevelLoader {

        /// <summary>
        /// Loads ids for and template id for entities of type template
        /// </summary>
        /// <param name="EQLQuery"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static OrderedDictionary GetEntityAndTemplateIds(string EQLQuery, PelvevelConnection connection) {

            OrderedDictionary entityTemplateIds = new OrderedDictionary();

            // Perform search
            string searchEQLQuery = "select entity.id, entity.template.id from entity where " + EQLQuery + " order by entity.id ASC";
            // The first two string children of each row are entity id and template id, in select
            // order. A repeated id keeps its first template id.
            XDocument searchDoc = connection.PelvevelSearch(searchEQLQuery);

            //Create result plan object with result objects
            foreach (XElement entityElement in searchDoc.Root.Elements("row")) {
                string id = entityElement.Elements("string").ElementAt(0).Value;
                string templateId = entityElement.Elements("string").ElementAt(1).Value;

                //Add if not already added
                if (!entityTemplateIds.Contains(id)) {
                    entityTemplateIds.Add(id, templateId);
                }
            }
            return entityTemplateIds;
        }

        /// <summary>
        /// Loads a list of entities.
        /// </summary>
        /// <param name="template">Template to load (includes description about fields to load)</param>
        /// <param name="EQLQuery">Additional restrictions using EQL (can be null)</param>
        /// <param name="minEntityId">Optional minimum value for entity id (can be null)</param>
        /// <param name="maxEntityId">Optional maximum value for entity id (can be null)</param>
        /// <param name="connection">PelvevelConnection to be used in the load</param>
        /// <returns></returns>
        public static OrderedDictionary GetEntities(PelvevelTemplate template, string EQLQuery, string minEntityId, string maxEntityId, PelvevelConnection connection) {

            return GetEntities(template, EQLQuery, minEntityId, maxEntityId, connection, false);
        }

        /// <summary>
        /// Loads a list of entities.
        /// </summary>
        /// <param name="template">Template to load (includes description about fields to load)</param>
        /// <param name="EQLQuery">Additional restrictions using EQL (can be null)</param>
        /// <param name="minEntityId">Optional minimum value for entity id (can be null)</param>
        /// <param name="maxEntityId">Optional maximum value for entity id (can be null)</param>
        /// <param name="connection">PelvevelConnection to be used in the load</param>
        /// <param name="loadAllDateAttributes">Load all date datatype attributes that are not selected</param>
        /// <returns></returns>
        public static OrderedDictionary GetEntities(PelvevelTemplate template, string EQLQuery, string minEntityId, string maxEntityId, PelvevelConnection connection, bool loadAllDateAttributes) {

            // format an e query and load by that e query
            string addEQL = string.Empty;
            if (!string.IsNullOrEmpty(EQLQuery)) {
                // The caller's EQL is appended as is, joined with " and ".
                addEQL = " and " + EQLQuery;
            }

            // optional entity id restriction
            string searchRestriction = string.Empty;
            if (!string.IsNullOrEmpty(minEntityId)) {
                // Each clause ends in " and " so the template clause can follow directly. For
                // example, min "100" and max "200" give " entity.id >= 100 and  entity.id <= 200
                // and ". Ids are inserted unquoted.
                searchRestriction = " entity.id >= " + minEntityId + " and ";
            }
            if (!string.IsNullOrEmpty(maxEntityId)) {
                searchRestriction = searchRestriction + " entity.id <= " + maxEntityId + " and ";
            }

            // Formulate the base E-query
            int templateNumber;
            // Search by template id or code
            bool templateIsNumberId = int.TryParse(template.Id, out templateNumber);
            string eqlQuery = "select entity.id, entity.name from entity where " + searchRestriction + " entity.template.code = '" + template.Id + "'" + addEQL + " order by entity.id ASC";
            if (templateIsNumberId) {
                eqlQuery = "select entity.id, entity.name from entity where " + searchRestriction + " entity.template.id = " + template.Id + addEQL + " order by entity.id ASC";
            }

            // construct the loaded entities objects
            OrderedDictionary entities = new OrderedDictionary();

            // Perform search
            XDocument searchDoc = connection.PelvevelSearch(eqlQuery);

            //Create result plan object with result objects
            foreach (XElement entityElement in searchDoc.Root.Elements("row")) {
                string id = entityElement.Elements().ElementAt(0).Value;
                string name = entityElement.Elements().ElementAt(1).Value;

                PelvevelEntity loaded = new PelvevelEntity(template);
                loaded.Id = id;
                loaded.Name = name;
                // Starts empty so the per-attribute pass below can add to it.
                loaded.LoadedAttributes = new OrderedDictionary();

                //Add if not already added
                if (!entities.Contains(id)) {
                    entities.Add(id, loaded);
                }
            }


            // load ids and names for the searched dictionaries
            foreach (PelvevelAttribute attribute in template.TemplateAttributes.Values) {
                // Boolean.Parse accepts only "true"/"false" in any case and throws FormatException
                // otherwise. The date check matches any datatype starting with "date".
                if (Boolean.Parse(attribute.IsSelected) || (loadAllDateAttributes && attribute.Datatype.StartsWith("date"))) {

                    string code = attribute.Code;
                    string attributeId = attribute.Id;
                    // This query must keep the same restriction and template clause as the base
                    // query. entities[id] is looked up without a check, and an id missing from the
                    // base results would give null and throw.
                    string eqlAttributeQuery = "select entity.id, $" + code + "$ from entity where " + searchRestriction + " entity.template.code = '" + template.Id + "'" + addEQL + " order by entity.id ASC";
                    if (templateIsNumberId) {
                        eqlAttributeQuery = "select entity.id, $" + code + "$ from entity where " + searchRestriction + " entity.template.id = " + template.Id + addEQL + " order by entity.id ASC";
                    }
                    string previous = string.Empty;

                    // Perform search
                    XDocument attrSearchDoc = connection.PelvevelSearch(eqlAttributeQuery);

                    //Create result plan object with result objects
                    foreach (XElement entityElement in attrSearchDoc.Root.Elements("row")) {
                        string id = entityElement.Elements().ElementAt(0).Value;
                        string value = entityElement.Elements().ElementAt(1).Value;
                        
                        // Rows come ordered by entity id, so comparing with the previous id+value
                        // drops back-to-back repeats of the same value for one entity. Repeats
                        // that are not adjacent are kept. Empty values are skipped, so an
                        // attribute with no data never appears in LoadedAttributes.
                        if (!string.IsNullOrEmpty(value) && id + value != previous) {
                            // the attribute existed in the db, no need to add it manually
                            if (!(entities[id] as PelvevelEntity).LoadedAttributes.Contains(attributeId)) {
                                // Each entity gets its own attribute object derived from the
                                // template definition. It is created only when the first non-empty
                                // value for that entity appears.
                                PelvevelAttribute loaded = attribute.GetDuplicateWithNoData();
                                loaded.LoadedValues = new List<PelvevelAttributeValue>();
                                (entities[id] as PelvevelEntity).LoadedAttributes.Add(attributeId, loaded);
                            }

                            PelvevelAttributeValue attributeValue = new PelvevelAttributeValue(value);
                            ((entities[id] as PelvevelEntity).LoadedAttributes[attributeId] as PelvevelAttribute).LoadedValues.Add(attributeValue);


                        } // if there was data in the db with the attribute

                        // Updated even for empty values, so an empty row between two equal values
                        // lets the second one through.
                        previous = id + value;

                    } // foreach attribute value found with the EQL Query


                } // select is true

            }// each attribute in the template

            // done
            return entities;
        }

        /// <summary>
        /// Loads a list of entities with given list of published attributes.
        /// </summary>
        /// <param name="template">Template to load (includes description about fields to load)</param>
        /// <param name="EQLQuery">Additional restrictions using EQL (can be null)</param>
        /// <param name="minEntityId">Optional minimum value for entity id (can be null)</param>
        /// <param name="maxEntityId">Optional maximum value for entity id (can be null)</param>
        /// <param name="connection">PelvevelConnection to be used in the load</param>
        /// <param name="publishedAttributes">List of published attributes to be used in the load</param>
        /// <returns></returns>
        public static OrderedDictionary GetEntitiesWithPublishedAttributes(PelvevelTemplate template, string EQLQuery, string minEntityId, string maxEntityId, PelvevelConnection connection, List<string> publishedAttributes) {

            return GetEntitiesWithPublishedAttributes(template, EQLQuery, minEntityId, maxEntityId, connection, false, publishedAttributes);
        }


        /// <summary>
        /// Loads a list of entities wigh given list of published attributes.
        /// </summary>
        /// <param name="template">Template to load (includes description about fields to load)</param>
        /// <param name="EQLQuery">Additional restrictions using EQL (can be null)</param>
        /// <param name="minEntityId">Optional minimum value for entity id (can be null)</param>
        /// <param name="maxEntityId">Optional maximum value for entity id (can be null)</param>
        /// <param name="connection">PelvevelConnection to be used in the load</param>
        /// <param name="loadAllDateAttributes">Load all date datatype attributes that are not selected</param>
        /// <param name="publishedAttributes">List of published attributes to be used in the load</param>
        /// <returns></returns>
        public static OrderedDictionary GetEntitiesWithPublishedAttributes(PelvevelTemplate template, string EQLQuery, string minEntityId, string maxEntityId, PelvevelConnection connection, bool loadAllDateAttributes, List<string> publishedAttributes) {

            // format an e query and load by that e query
            string addEQL = string.Empty;
            if (!string.IsNullOrEmpty(EQLQuery)) {
                addEQL = " and " + EQLQuery;
            }

            // optional entity id restriction
            string searchRestriction = string.Empty;
            if (!string.IsNullOrEmpty(minEntityId)) {
                searchRestriction = " entity.id >= " + minEntityId + " and ";
            }
            if (!string.IsNullOrEmpty(maxEntityId)) {
                searchRestriction = searchRestriction + " entity.id <= " + maxEntityId + " and ";
            }

            // Formulate the base E-query Search by template id

            // Get attribute cocdes
            string Code = String.Empty;
            foreach (PelvevelAttribute attribute in template.TemplateAttributes.Values) {
                // publishedAttributes must not be null once any attribute passes the first test.
                // Codes are joined with commas, e.g. "name,price".
                if ((Boolean.Parse(attribute.IsSelected) || (loadAllDateAttributes && attribute.Datatype.StartsWith("date"))) && publishedAttributes.Contains(attribute.Code)) {
                    if (!string.IsNullOrEmpty(Code)) {
                        Code = Code + "," + attribute.Code;
                    } else {
                        Code = attribute.Code;
                    }
                }
            }

            // Get entity ids
            string eqlQuery = "select entity.id, entity.name from entity where " + searchRestriction + " entity.template.id = " + template.Id + addEQL + " order by entity.id ASC";
            if (!string.IsNullOrEmpty(Code)) {
                // With codes present, they are appended as an attributeCodes parameter. The
                // response then holds entity elements with nested attribute elements instead of
                // rows, which is why the parsing below branches on the same test.
                eqlQuery = "select distinct entity from entity where " + searchRestriction + " entity.template.id = " + template.Id + addEQL + " order by entity.id ASC&attributeCodes=" + Code;
            }

            // construct the loaded entities objects
            OrderedDictionary entities = new OrderedDictionary();

            // Perform search
            XDocument searchDoc = connection.PelvevelSearch(eqlQuery);
            if (!string.IsNullOrEmpty(Code)) {
                // Create result plan object with result objects
                foreach (XElement entityElement in searchDoc.Root.Elements("entity")) {
                    string id = entityElement.Attribute("id").Value;
                    string name = entityElement.Attribute("name").Value;

                    PelvevelEntity loaded = new PelvevelEntity(template);
                    loaded.Id = id;
                    loaded.Name = name;
                    loaded.LoadedAttributes = new OrderedDictionary();

                    //Add if not already added
                    if (!entities.Contains(id)) {
                        entities.Add(id, loaded);

                        // load attributes
                        string previous = string.Empty;

                        // Get attributes
                        IEnumerable<XElement> attributeElements = entityElement.Elements("attribute");
                        foreach (XElement attributeElement in attributeElements) {
                            string attributeId = attributeElement.Attribute("id").Value;
                            string attributeCode = attributeElement.Attribute("code").Value;

                            // Get value
                            string value = string.Empty;
                            // A reference's display name takes precedence over a plain value. With
                            // neither present the value stays empty and is skipped.
                            if (attributeElement.Element("reference") != null) {
                                value = attributeElement.Element("reference").Attribute("name").Value;
                            } else if (attributeElement.Element("value") != null) {
                                value = attributeElement.Element("value").Value;
                            }

                            if (!string.IsNullOrEmpty(value) && id + value != previous) {
                                // the attribute existed in the db, no need to add it manually
                                if (!(entities[id] as PelvevelEntity).LoadedAttributes.Contains(attributeId)) {
                                    // Here the attribute is built from the id and code in the
                                    // response, not copied from the template definition.
                                    PelvevelAttribute loaded2 = new PelvevelAttribute(attributeId, attributeCode);
                                    loaded2.LoadedValues = new List<PelvevelAttributeValue>();
                                    (entities[id] as PelvevelEntity).LoadedAttributes.Add(attributeId, loaded2);
                                }

                                PelvevelAttributeValue attributeValue = new PelvevelAttributeValue(value);
                                ((entities[id] as PelvevelEntity).LoadedAttributes[attributeId] as PelvevelAttribute).LoadedValues.Add(attributeValue);
                            } // if there was data in the db with the attribute

                            // Compared only within one entity element, since previous is reset for
                            // each entity.
                            previous = id + value;
                        }


                    }
                    
                }
            } else { // No Code attributes exist, just do the base entity search
                foreach (XElement entityElement in searchDoc.Root.Elements("row")) {
                    string id = entityElement.Elements().ElementAt(0).Value;
                    string name = entityElement.Elements().ElementAt(1).Value;

                    PelvevelEntity loaded = new PelvevelEntity(template);
                    loaded.Id = id;
                    loaded.Name = name;
                    loaded.LoadedAttributes = new OrderedDictionary();

                    //Add if not already added
                    if (!entities.Contains(id)) {
                        entities.Add(id, loaded);
                    }
                }
            }
            

            // done
            return entities;
        }

        public static string GetTemplateIdByCode(string templateCode, PelvevelConnection connection) {

            // quick sql query to check if the template trying to be created already exists
            XDocument templateExistsDoc = connection.PelvevelSearch("select template.id from template where template.code='" + templateCode + "'");
            // Returns the first template id found, or null when the code matches nothing.
            if (templateExistsDoc.Root != null && templateExistsDoc.Root.Element("string") != null) {
                return templateExistsDoc.Root.Element("string").Value;
            }
            return null;
        }

        /// <summary>
        /// Loads all values for a single attribute. Useful for fetched name attribute etc. Does not load the entity object so this
        /// should not be used to load different attributes in a loop to for example create an entity list.
        /// </summary>
        /// <param name="attributeCode">code of the attribute</param>
        /// <param name="entityId">id of the entity</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>a list of string values of the attribute</returns>
        public static List<PelvevelAttributeValue> LoadSingleAttributeValuesForEntity(string attributeCode, string entityId, PelvevelConnection connection) {
            XDocument namesDoc = connection.PelvevelSearch("select $" + attributeCode + "$ from entity where entity.id=" + entityId);
            List<PelvevelAttributeValue> attributeValues = new List<PelvevelAttributeValue>();
            // Returns an empty list when the entity or attribute has no values.
            foreach (XElement resultElement in namesDoc.Root.Elements("string")) {
                attributeValues.Add(new PelvevelAttributeValue(resultElement.Value));
            }
            return attributeValues;
        }

        public static StringCollection GetAllTemplateIDs(PelvevelConnection connection) {

            // get the ids
            XDocument templateDoc = connection.PelvevelSearch("select template.id from template where not template.systemCode = 'system'");

            // create a string collection of all ids 
            StringCollection returnCollection = new StringCollection();
            foreach (XElement templateIdElement in templateDoc.Root.Elements("string")) {
                returnCollection.Add(templateIdElement.Value);
            }
            return returnCollection;
        }

        public static OrderedDictionary GetAllTemplateIDNamePairs(PelvevelConnection connection) {

            // get the names and ids
            XDocument doc = connection.PelvevelSearch("select template.name, template.id from template where not template.systemCode = 'system' order by template.name");

            // convert to dictionary
            OrderedDictionary returnCollection = new OrderedDictionary();

            //Create result plan object with result objects
            foreach (XElement resultElement in doc.Root.Elements("row")) {
                string name = resultElement.Elements().ElementAt(0).Value;
                string id = resultElement.Elements().ElementAt(1).Value;

                // Columns come back as name, id but are stored keyed by id. A repeated id makes
                // Add throw.
                returnCollection.Add(id, name);
            }
            return returnCollection;
        }

        public static PelvevelTemplate GetTemplateById(string templateId, PelvevelConnection connection) {
            if (connection == null) {
                return null;
            }

            PelvevelTemplate template = null;

            // Get template id by simple query
            int templateNumber;
            // Search by template id or code
            bool templateIsNumberId = int.TryParse(templateId, out templateNumber);
            string eqlQuery = "select template from template where template.code = '" + templateId + "'";
            if (templateIsNumberId) {
                eqlQuery = "select template from template where template.id = " + templateId;
            }

            XDocument templateQueryDoc = connection.PelvevelSearch(eqlQuery);
            XElement templateElement = templateQueryDoc.Root.Element("template");

            // No matching template leaves the result null, as does a null connection.
            if (templateElement != null) {
                // template name and id
                string tempCode = templateElement.Element("code").Value;
                string tempName = templateElement.Element("name").Value;
                string tempSystemCode = templateElement.Element("system-code").Value;
                // The template is stored with templateId as passed, which may be a code rather
                // than the numeric id from the response.
                template = new PelvevelTemplate(tempName, templateId, tempCode, tempSystemCode);

                // template attributes
                template.TemplateAttributes = new OrderedDictionary();
                foreach (XElement classElement in templateElement.Elements("class")) {

                    foreach (XElement attributeElement in classElement.Elements("attribute")) {
                        string classAttributeId = attributeElement.Element("class-attribute-id").Value;
                        string datatype = attributeElement.Element("datatype").Value;
                        string name = attributeElement.Element("name").Value;
                        string unique = attributeElement.Element("unique").Value;
                        // Code of the attribute
                        string code = null;
                        if (attributeElement.Element("code") != null) {
                            code = attributeElement.Element("code").Value;
                        }

                        // TemplateAttributes is keyed by class-attribute-id. The same id appearing
                        // in two classes makes Add throw.
                        PelvevelAttribute attribute = new PelvevelAttribute(classAttributeId, name, datatype, code, unique);

                        // attribute handler script
                        if (attributeElement.Element("handler") != null) {
                            attribute.AttributeHandler = attributeElement.Element("handler").Value;
                        }

                        // Is reference selected as a column in row management
                        string selected = attributeElement.Element("selected").Value;
                        // Flags are kept as raw strings and parsed with Boolean.Parse where they
                        // are used.
                        attribute.IsSelected = selected;

                        // Is reference hidden from field selection
                        string hidden = attributeElement.Element("query-hidden").Value;
                        attribute.IsInputHidden = hidden;

                        // Is reference hidden from search results
                        string hiddenOutput = attributeElement.Element("output-hidden").Value;
                        attribute.IsOutputHidden = hiddenOutput;

                        // Is reference multivalue
                        string multivalue = attributeElement.Element("multivalue").Value;
                        attribute.IsMultivalue = multivalue;

                        // Is reference static
                        string staticList = attributeElement.Element("static").Value;
                        attribute.IsStatic = staticList;

                        // Is reference a static list
                        if (attributeElement.Element("static-values") != null) {
                            attribute.ListValues = new List<string>();
                            // Reads values from every static-values block. Each static-value needs
                            // a value child.
                            foreach (XElement staticValElement in attributeElement.Elements("static-values").Elements("static-value")) {
                                XElement value = staticValElement.Element("value");
                                attribute.ListValues.Add(value.Value);
                            }
                        }

                        // Does the reference have references to other templates
                        if (attributeElement.Element("references") != null) {
                            attribute.ReferenceTemplateIds = new List<string>();
                            foreach (XElement refElement in attributeElement.Element("references").Elements("reference")) {
                                attribute.ReferenceTemplateIds.Add(refElement.Value);
                            }
                        }

                        // is there any metadata
                        if (attributeElement.Element("metadata") != null) {
                            attribute.AttributeMetadata = new NameValueCollection();
                            // Every metadata element must have name and value.
                            // NameValueCollection.Add keeps repeated names as multiple values.
                            foreach (XElement metadata in attributeElement.Elements("metadata")) {
                                attribute.AttributeMetadata.Add(metadata.Element("name").Value, metadata.Element("value").Value);
                            }
                        }

                        // finaly add to the template
                        template.TemplateAttributes.Add(classAttributeId, attribute);
                    }
                }
            } // no template found

            // DONE
            return template;
        }

        public static string GetFolderIdForCode(string folderCode, PelvevelConnection connection) {

            string eqlQuery = "select folder.id, folder.idCode from folder where folder.idCode = '" + folderCode + "'";
            XDocument folderQueryDoc = connection.PelvevelSearch(eqlQuery);
            try {
                // No matching row makes FirstOrDefault return null. The resulting exception, like
                // any other here, is swallowed and null returned.
                return folderQueryDoc.Root.Elements("row").FirstOrDefault().Elements().ElementAt(0).Value;
            } catch (Exception) { }
            return null;
        }

        public static OrderedDictionary GetFoldersForTemplate(string templateId, PelvevelConnection connection) {
            // Ordering by parentID does not guarantee that a parent row precedes its children.
            // folders[parentId] returns null for a key not yet added, and such a folder is then
            // created without a parent. A repeated folder id makes Add throw.
            string eqlQuery = "select folder.name, folder.id, folder.parentID, folder.code from folder where folder.allowedTemplates.id = " + templateId + " and folder.parentType is null order by folder.parentID, folder.name";
            XDocument folderQueryDoc = connection.PelvevelSearch(eqlQuery);

            OrderedDictionary folders = new OrderedDictionary();


            foreach (XElement node in folderQueryDoc.Root.Elements("row")) {
                string name = node.Elements().ElementAt(0).Value;
                string id = node.Elements().ElementAt(1).Value;
                string parentId = node.Elements().ElementAt(2).Value;
                string code = node.Elements().ElementAt(3).Value;

                // Passing the parent makes the constructor register the new folder in the parent's
                // SubFolders.
                folders.Add(id, new PelvevelFolder(id, name, folders[parentId] as PelvevelFolder));
            }
            return folders;
        }

        public static List<Web.PelvevelNameIdEntity> QueryEntityNames(string query, PelvevelTemplate template, PelvevelConnection connection) {

            // The entity.deleted=0 clause excludes deleted entities. query is joined with " and ",
            // so it must be a non-empty condition.
            XDocument doc = connection.PelvevelSearch("select entity.id, entity.name from entity where entity.template.id=" + template.Id + " and entity.deleted=0 and " + query + " order by entity.name");

            // create a collection of entities
            List<Web.PelvevelNameIdEntity> entities = new List<Web.PelvevelNameIdEntity>();

            //Create result plan object with result objects
            foreach (XElement resultElement in doc.Root.Elements("row")) {
                string id = resultElement.Elements("string").ElementAt(0).Value;
                string name = resultElement.Elements("string").ElementAt(1).Value;

                entities.Add(new Web.PelvevelNameIdEntity(id, name));
            }
            return entities;
        }

        public static string GetTemplateIdForEntityId(string entityId, PelvevelConnection connection) {
            XDocument templateFetchDoc = connection.PelvevelSearch("select entity.template.id from entity where entity.id=" + entityId);
            // The entity must exist. With no match Element returns null and .Value throws.
            return templateFetchDoc.Root.Element("string").Value;
        }

        public static string GetEntityIDByUniqueAttribute(PelvevelAttribute attribute, string value, PelvevelTemplate template, string additionaEQL, PelvevelConnection connection) {

            string additional = "";
            if (!string.IsNullOrEmpty(additionaEQL)) {
                // Parentheses keep an OR inside the extra EQL from escaping the AND with the
                // template clause.
                additional = " AND (" + additionaEQL + ")";
            }

            // search the query
            XDocument idSearchDoc = connection.PelvevelSearch("select entity.id from entity where entity.template.id=" + template.Id + " and $" + attribute.Code + "$='" + value.Replace("'", "''") + "'" + additional);

            // does the query return an id?
            if (idSearchDoc.Root.Element("string") != null) {
                // yep
                return idSearchDoc.Root.Element("string").Value;
            } else {
                // nope
                return null;
            }
        }

        /// <summary>
        /// Finds a unique attribute with the given name and value for the given template 
        /// and returns the entity id of the entity with these values. Attributes with a name of a code must have a 
        /// <code>code</code> field, which is used instead of the name.
        /// </summary>
        /// <param name="attribute">Attribute to check with.</param>
        /// <param name="value">Value to check.</param>
        /// <param name="template">Template to filter with.</param>
        /// <returns>ID of the entity that has this attribute-value pair or null if none exists.</returns>
        public static string GetEntityIDByUniqueAttribute(PelvevelAttribute attribute, string value, PelvevelTemplate template, PelvevelConnection connection) {
            return GetEntityIDByUniqueAttribute(attribute, value, template, null, connection);
        }



        /// <summary>
        /// Gets an PelvevelEntity with all identifying attributes.
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public static PelvevelEntity GetEntity(string entityId, PelvevelTemplate template, PelvevelConnection connection) {
            return GetEntity(entityId, null, template, connection);
        }

        /// <summary>
        /// Gets an PelvevelEntity with all identifying attributes.
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="template"></param>
        /// <param name="connection">Connection to use</param>
        /// <returns></returns>
        public static PelvevelEntity GetEntity(string entityId, string restrictEQL, PelvevelTemplate template, PelvevelConnection connection) {
            if (connection == null) {
                return null;
            }

            // make a brutal 'search'
            string eql = "select entity from entity where entity.id =" + entityId;
            if (!string.IsNullOrEmpty(restrictEQL)) {
                eql = eql + " AND (" + restrictEQL + ")";
            }
            XDocument queryDoc = connection.PelvevelSearch(eql);

            // find the relevant entity, there should only be one
            XElement entityElement = null;
            // The last element whose id equals entityId exactly wins. None gives null, as does a
            // null connection.
            foreach (XElement element in queryDoc.Root.Elements("entity")) {
                if (element.Attribute("id").Value == entityId) {
                    entityElement = element;
                }
            }
            if (entityElement == null) {
                return null;
            }

            // get the entity values
            string name = entityElement.Attribute("name").Value;
            string id = entityElement.Attribute("id").Value;
            PelvevelEntity entity = new PelvevelEntity(template);
            entity.Id = id;
            entity.Name = name;

            // entity attributes
            entity.IdAttributes = new List<PelvevelAttribute>();
            entity.LoadedAttributes = new OrderedDictionary();

            // get full attributes, they are included in the query

            foreach (XElement attributeElement in entityElement.Elements("attribute")) {

                // get the attribute by id
                string attributeId = attributeElement.Attribute("id").Value;
                // Every attribute in the response must exist in template.TemplateAttributes.
                // Otherwise the lookup gives null and the call throws.
                PelvevelAttribute attribute = (template.TemplateAttributes[attributeId] as PelvevelAttribute).GetDuplicateWithNoData();
                // the attribute definition comes from the template, only the values are loaded here

                attribute.LoadedValues = new List<PelvevelAttributeValue>();
                entity.LoadedAttributes.Add(attributeId, attribute);

                foreach (XElement node in attributeElement.Elements("value")) {

                    // get the value
                    string value = node.Value;

                    // create the attribute value object
                    PelvevelAttributeValue attributeValue = new PelvevelAttributeValue(value);

                    // add the value to the attribute
                    attribute.LoadedValues.Add(attributeValue);

                    // if the attribute is an idattribute, add to the list
                    if (Boolean.Parse(attribute.IsUnique) && !entity.IdAttributes.Contains(attribute)) {
                        entity.IdAttributes.Add(attribute);
                    }
                }

                // LoadedValues order is plain values, then external references, then references.
                foreach (XElement externalnode in attributeElement.Elements("externalreference")) {

                    // get the value
                    PelvevelAttributeValue externalValue = new PelvevelAttributeValue(externalnode.Attribute("name").Value);
                    externalValue.ExternalReferenceLink = externalnode.Attribute("location").Value;
                    attribute.LoadedValues.Add(externalValue);
                }

                foreach (XElement node in attributeElement.Elements("reference")) {

                    PelvevelAttributeValue attributeValue = new PelvevelAttributeValue(node.Attribute("name").Value);
                    attributeValue.ReferenceId = node.Attribute("id").Value;
                    attribute.LoadedValues.Add(attributeValue);
                }

            }

            // get folder id
            XDocument folderQueryDoc = connection.PelvevelSearch("select entity.folder.id from entity where entity.id=" + entityId);
            // A separate query. The entity must still be visible here, or the missing string
            // element makes .Value throw.
            entity.FolderId = folderQueryDoc.Root.Element("string").Value;

            return entity;
        }

        /// <summary>
        /// Loads the e-mails of an entity attribute through the Pelvevel GUI. Initializes a GUI connection and
        /// posts the given e-mail values as a json array to the mail resource, using the session cookies and
        /// the csrf header of the connection. On failure a json payload describing the error is returned.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="entityId"></param>
        /// <param name="attributeId"></param>
        /// <param name="emails"></param>
        /// <param name="eimProcess"></param>
        /// <returns>raw json returned by the GUI</returns>
        public static string LoadEmails(PelvevelConnection connection, string entityId, string attributeId, List<PelvevelAttributeValue> emails, bool eimProcess) {
            string responseString = string.Empty;

            bool initialized = false;

            // wrap it all with a pretty connection thing
            try {
                if (eimProcess) {
                    // The EIM flag only chooses which GUI initialization runs. A failed one
                    // throws, and the outer catch turns that into JSON.
                    initialized = connection.InitializeGuiConnectionEIM();
                } else {
                    initialized = connection.InitializeGuiConnection();
                }
                if (!initialized) {
                    WebException cantConnect = new WebException("Käytännön täytyy turvautua tarkoituksenmukaisiin keinoihin, jos informaatioteknologia järkeistää käsitystämme kyseisestä asiakokonaisuudesta, mihin tavallaan liittyy myös tulevaa taloudellista ja teollista behaviorismia.Käytännön täytyy turvautua tarkoituksenmukaisiin keinoihin, jos informaatioteknologia järkeistää käsitystämme kyseisestä asiakokonaisuudesta, mihin tavallaan liittyy myös tulevaa taloudellista ja teollista behaviorismia.body body body body body body body body body body body body body body body body bodybody body body body body body body body body body body body body body body body bodybody body body body body body body body body body body body body body body body bodybody body body body body body body body body body body body body body body body bodybody body body body body body body body body body body body body body body body bodyKuva voidaan sijoittaa tekstin taakse, taustalle tai alle, mikä kielikuva toimiikin paremmin.");
                    throw cantConnect;
                }

                // build the target url of the mail resource
                Uri targetUri = null;
                string mailUrl = connection.GuiUrl + "resources/mail/" + entityId + "/" + attributeId;
                // If the URL cannot be parsed, targetUri stays null and WebRequest.Create throws.
                // That error is also reported by the outer catch.
                Uri.TryCreate(mailUrl, UriKind.Absolute, out targetUri);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(targetUri);

                // do not send credentials preemptively
                request.PreAuthenticate = false;

                // follow redirects by default
                request.AllowAutoRedirect = true;

                // with a shibboleth session both cookies are sent and redirects are not followed
                if (!string.IsNullOrEmpty(connection.Shibsession)) {
                    // With a Shibboleth session both cookies go in one header joined by "; ", and
                    // redirects are returned instead of followed.
                    request.Headers["Cookie"] = connection.JSessionId + "; " + connection.Shibsession;
                    request.AllowAutoRedirect = false;

                } else {
                    // session cookie only
                    request.Headers["Cookie"] = connection.JSessionId;
                }

                // csrf token of the gui session
                request.Headers["csrf"] = connection.Csrf;

                // prepare the email string
                int counter = 1;
                string emailList = string.Empty;
                foreach (PelvevelAttributeValue email in emails) {
                    // JavaScriptStringEncode escapes quotes and backslashes. The counter leaves
                    // out the trailing comma, so two addresses give ["a","b"] and an empty list
                    // gives [].
                    emailList = emailList + "\"" + System.Web.HttpUtility.JavaScriptStringEncode(email.Value) + "\"";
                    if (counter < emails.Count) {
                        emailList += ",";
                    }
                    counter++;
                }

                // wrap the emails in a json array
                string bodyPayload = "[" + emailList + "]";


                // encode the payload
                byte[] bytes = Encoding.UTF8.GetBytes(bodyPayload);

                // http payload stuff
                request.Method = "POST";
                request.ContentType = "application/json;charset=utf-8";
                // ContentLength is the UTF-8 byte count, not the character count. It must be set
                // before the request stream is opened.
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream()) {
                    stream.Write(bytes, 0, bytes.Length);
                }

                // HttpWebRequest throws WebException for error status codes too. Such failures
                // become one JSON entry shaped like a mail list, so the caller can show it instead
                // of handling an exception.
                try {
                    // read the response
                    using (WebResponse response = request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
                        responseString = reader.ReadToEnd();
                    }
                } catch (WebException ex) {
                    string uid = connection.Uid;
                    // GuiUid, when set, is reported instead of Uid.
                    if (!string.IsNullOrEmpty(connection.GuiUid)) {
                        uid = connection.GuiUid;
                    }
                    responseString = "[{\"from\":[{\"name\":\"Pelvevel GW\",\"address\":\"ERROR: User " + uid + " unable to load email\"}],\"to\":[{\"name\":\"\",\"address\":\"N/A\"}],\"subject\":\"N/A\",\"body\":\"" + ex.Message + " (" + mailUrl + "). Connection established: " + initialized.ToString() + "\"}]";
                }

            } catch (Exception ex) {
                string uid = connection.Uid;
                if (!string.IsNullOrEmpty(connection.GuiUid)) {
                    uid = connection.GuiUid;
                }

                // Failures before the response, including failed initialization, are reported as
                // JSON in the same mail-list shape rather than thrown.
                responseString = "[{\"from\":[{\"name\":\"Pelvevel GW\",\"address\":\"test.sender@mail.example\"}],\"to\":[{\"name\":\"DEMO ADMIN\",\"address\":\"demoadmin@demo.example\"}],\"subject\":\"DEBUG SUBJECT\",\"body\":\"" + ex.Message + "\",\"date\":\"" + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + "\"},{\"from\":[{\"name\":\"Pelvevel GW\",\"address\":\"test.sender@mail.example\"}],\"to\":[{\"name\":\"DEMO ADMIN\",\"address\":\"demoadmin@demo.example\"}],\"subject\":\"DEBUG SUBJECT\",\"body\":\"" + ex.Message + "\",\"date\":\"" + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + "\"}]";
            }

            // return the raw json
            return responseString;
        }

    }
}
