using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Xml.Linq;
using System.Collections.Generic;

using Rsft.HttpCookieSecure;

namespace PribeRia.Pelvevel.Web
{
    /// <summary>
    /// Helpers for Pelvevel web functionalities
    /// </summary>
    public static class PelvevelWebHelpers
    {
        /// <summary>
        /// Method determined if Pelvevel Attribute can be edited
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static Boolean CanEdit(PelvevelAttribute attribute)
        {
            // cannot edit multivalue attributes
            if (attribute.IsMultivalue != null && Boolean.Parse(attribute.IsMultivalue))
            {
                // Boolean.Parse accepts only "true" or "false" in any case, and throws
                // FormatException on other text.
                return false;
            }

            // When a handler is set, the handler list alone decides, and IsInputHidden is never
            // read. The leading dot matches the end of a qualified type name, so ".IPAddress" does
            // not match a name ending "IPAddressHandler"; both forms are listed.
            if (attribute.AttributeHandler != null)
            {
                // only these attribute handler types can be edited
                if (attribute.AttributeHandler.EndsWith(".CaseChangeHandler") ||
                        attribute.AttributeHandler.EndsWith(".DatacardHiddenStateHandler") ||
                        attribute.AttributeHandler.EndsWith(".ReferenceDataCopyHandler") ||
                        attribute.AttributeHandler.EndsWith(".ReferenceCopyHandler") ||
                        attribute.AttributeHandler.EndsWith(".ReferredEntityViewerHandler") ||
                         attribute.AttributeHandler.EndsWith(".ValidatorHandler") ||
                         attribute.AttributeHandler.EndsWith(".TextNoteHandler") ||
                         attribute.AttributeHandler.EndsWith(".DropdownReferenceHandler") ||
                         attribute.AttributeHandler.EndsWith(".CategoryDropdownReferenceHandler") ||
                         attribute.AttributeHandler.EndsWith(".ExpressionHandler") ||
                        attribute.AttributeHandler.EndsWith(".IPAddress") ||
                         attribute.AttributeHandler.EndsWith(".IPAddressHandler") ||
                         attribute.AttributeHandler.EndsWith(".MailToHandler") ||
                        attribute.AttributeHandler.EndsWith(".CaseChangeHandler")
                        )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // cannot edit attribute if it is hidden for input
            if (Boolean.Parse(attribute.IsInputHidden))
            {
                // Reached only without a handler. IsInputHidden must then be "true" or "false",
                // since Boolean.Parse throws on null.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Method determined if Pelvevel Attribute can be viewed
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static Boolean CanView(PelvevelAttribute attribute)
        {
            // can edit also implies to view
            if (CanEdit(attribute))
            {
                // Any exception from CanEdit's parsing propagates from here too.
                return true;
            }

            // enable some attribute handlers that are sometimes actually viewable
            if (attribute.AttributeHandler != null)
            {
                // A handler not in this list makes the attribute hidden, even when IsOutputHidden
                // is false.
                if (
                    attribute.AttributeHandler.EndsWith(".AttributeCombinerHandler") ||
                    attribute.AttributeHandler.EndsWith(".IDGeneratorHandler") ||
                    attribute.AttributeHandler.EndsWith(".DatacardHiddenStateHandler") ||
                    attribute.AttributeHandler.EndsWith(".CreationStampHandler") ||
                    attribute.AttributeHandler.EndsWith(".CreatorStampHandler") ||
                    attribute.AttributeHandler.EndsWith(".EntitySearchHandler") ||
                    attribute.AttributeHandler.EndsWith(".SLAFinderHandler") ||
                     attribute.AttributeHandler.EndsWith(".SLADeadlineHandler") ||
                        attribute.AttributeHandler.EndsWith(".BusinessTimeBetweenHandler") ||
                        attribute.AttributeHandler.EndsWith(".SLADeadlineHandler") ||
                        attribute.AttributeHandler.EndsWith(".DropdownReferenceHandler") ||
                        attribute.AttributeHandler.EndsWith(".IDGeneratorHandler") ||
                        attribute.AttributeHandler.EndsWith(".MonitoringStampHandler") ||
                        attribute.AttributeHandler.EndsWith(".DirectLinkGeneratorHandler") ||
                        attribute.AttributeHandler.EndsWith(".TicketReservationHandler") ||
                        attribute.AttributeHandler.EndsWith(".TargetDeleter") ||
                        attribute.AttributeHandler.EndsWith(".TargetDeleterHandler") ||
                        attribute.AttributeHandler.EndsWith(".ReferenceTargetFinder") ||
                        attribute.AttributeHandler.EndsWith(".ReferenceCopy") ||
                        attribute.AttributeHandler.EndsWith(".ReferenceCopyHandler") ||
                        attribute.AttributeHandler.EndsWith(".IDGenerator") ||
                        attribute.AttributeHandler.EndsWith(".IDGeneratorHandler") ||
                        attribute.AttributeHandler.EndsWith(".BusinessHoursFinder") ||
                        attribute.AttributeHandler.EndsWith(".BusinessHoursFinderHandler")
                    )
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // cannot show attribute if it is hidden for output
            if (bool.Parse(attribute.IsOutputHidden))
            {
                // Reached only without a handler. IsOutputHidden must be non-null "true" or
                // "false".
                return false;
            }

            // otherwise show it
            return true;
        }

        /// <summary>
        /// Builds a query string fragment with one "t" per reference template. For example, ids 5
        /// and 7 give "t=5&amp;t=7&amp;", with the trailing ampersand kept. Returns an empty string
        /// when there are no ids.
        /// </summary>
        public static string GetAttributeReferenceQueryStringTemplates(PelvevelAttribute attribute)
        {
            string strReferenceTemplates = string.Empty;
            if (attribute.ReferenceTemplateIds != null)
            {
                foreach (string referenceTemplateId in attribute.ReferenceTemplateIds)
                {
                    strReferenceTemplates += "t=" + referenceTemplateId + "&";
                }
            }
            return strReferenceTemplates;
        }

        /// <summary>
        /// Gets Pelvevel Connection
        /// 
        /// First try session variale. 
        /// If that's not found try to get values from cookie and 
        /// save values to session variable.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public static PelvevelConnection GetMobileConnection(HttpSessionState session, HttpRequest request)
        {
            // The session copy wins. Once stored, later calls never reread the form or cookies
            // until the session entry is cleared.
            PelvevelConnection pelvevelConnection = null;

            // get from session first
            if (session["connection"] != null)
            {
                pelvevelConnection = (PelvevelConnection)session["connection"];
            }
            else
            {
                // get from post variables
                string password = request.Params["ctl00$MainContent$PelvevelPassword"];
                // These are the WebForms posted names of the login fields inside the MainContent
                // placeholder. Request.Params also searches the query string, cookies and server
                // variables.
                string username = request.Params["ctl00$MainContent$PelvevelUserName"];
                string url = request.Params["ctl00$MainContent$PelvevelURL"];

                // if failed, get from cookies
                if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(url))
                {
                    // Both cookies must be present. When they are, their values replace all three
                    // variables, including any that were found in the form.
                    if (request.Cookies["PELVEVEL_CONNECTION"] != null && request.Cookies["PELVEVEL_PWD"] != null)
                    {
                        try
                        {
                            // password must always be using secure cookie!
                            HttpCookie cookiePassword = request.Cookies["PELVEVEL_PWD"];
                            // The password cookie is stored encoded. A decode failure, or a
                            // missing cookie, ends in the catch, which clears the session entry
                            // and returns null.
                            HttpCookie cookiePasswordSecure = CookieSecure.Decode(cookiePassword);
                            password = cookiePasswordSecure.Values["PELVEVEL_PWD"];

                            HttpCookie cookieConnection = request.Cookies["PELVEVEL_CONNECTION"];
                            username = cookieConnection.Values["PELVEVEL_UID"];
                            url = cookieConnection.Values["PELVEVEL_URL"];

                        }
                        catch (Exception)
                        {
                            session["connection"] = null;
                            return null;
                        }
                    }
                }

                // All three values are required. A partial set clears any cached connection and
                // returns null.
                if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(url))
                {
                    // save values to connection class
                    pelvevelConnection = new PelvevelConnection();
                    pelvevelConnection.BaseUrl = url;
                    pelvevelConnection.Uid = username;
                    pelvevelConnection.Pwd = password;

                }
                else
                {
                    session["connection"] = null;
                    return null;
                }

                // save connection class to session variable
                try
                {
                    // If storing in session fails, the caller gets null rather than an uncached
                    // connection.
                    session["connection"] = pelvevelConnection;
                }
                catch (Exception)
                {
                    session["connection"] = null;
                    return null;
                }
            }

            return pelvevelConnection;
        }

        /// <summary>
        /// Formats given plain text to HTML and also encodes '\n' to '<br/>'.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string FormatTextToHtml(string text)
        {
            return FormatTextToHtml(text, true);
        }

        /// <summary>
        /// Formats given plain text to HTML.
        /// This method can be set to leave line breaks '\n' as they are instead of replacing them with '<br/>'.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="encodeLineBreaks">indicates if the '\n's are also replaced with '<br/>'</param>
        /// <returns></returns>
        public static string FormatTextToHtml(string text, bool encodeLineBreaks)
        {
            if (text != null)
            {
                // A "\r\n" pair becomes "\n\n". Each Replace is a single non-overlapping pass, so
                // two passes turn 4 spaces into 1 but 8 spaces only into 2, and 5 newlines into 3,
                // not 2.
                string value = text.Replace("\r", "\n").Replace("  ", " ").Replace("  ", " ").Replace(" \n", "\n").Replace(" \n", "\n").Replace("\n ", "\n").Replace("\n ", "\n").Replace("\n\n\n", "\n\n").Replace("\n\n\n", "\n\n");

                // html encode the result
                value = HttpUtility.HtmlEncode(value);


                // encode new lines as <BR/> -tags
                if (encodeLineBreaks)
                {
                    // Tags are inserted after encoding so they are not escaped themselves.
                    value = value.Replace("\n", "<br/>");
                }

                return value;
            }


            // Null input yields an empty string.
            return "";
        }

        /// <summary>
        /// Retrieves the template names as an OrderedDictionary
        /// </summary>
        /// <param name="connection"></param>
        /// <returns>template id is key and template name is value</returns>
        public static OrderedDictionary GetTemplatNames(PelvevelConnection connection)
        {
            // key is template id, value is template name
            OrderedDictionary allTemplates = new OrderedDictionary();


            // specify eql query to get template id and template name
            string eql = "select template.id, template.name from template where NOT template.systemCode = 'system' and NOT template.systemCode = 'boas' order by template.name";


            // execute query
            XDocument xDoc = connection.PelvevelSearch(eql);

            // Each row holds its values as <string> children in select order: id first, then name.
            // OrderedDictionary.Add throws ArgumentException on a duplicate id. Insertion keeps
            // the query's name order.
            foreach (XElement row in xDoc.Root.Elements("row"))
            {
                string templateId = row.Elements("string").ElementAt(0).Value;
                string templateName = row.Elements("string").ElementAt(1).Value;

                allTemplates.Add(templateId, templateName);

            }

            return allTemplates;
        }

        /// <summary>
        /// Gets the update XML that can be used when updating an Pelvevel entity
        /// </summary>
        /// <param name="template"></param>
        /// <param name="entity"></param>
        /// <param name="attribute"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XDocument GetUpdateXML(PelvevelTemplate template, PelvevelEntity entity, PelvevelAttribute attribute, string value)
        {

            // prepare update xml document
            XDocument xDocUpdate = new XDocument();
            // The result is an entityset holding one entity: the template, the unchanged ID
            // attributes, then the single edited attribute.
            xDocUpdate.Declaration = new XDeclaration("1.0", "UTF-8", "yes");

            XElement entitySetElement = new XElement("entityset");
            xDocUpdate.Add(entitySetElement);

            XElement entityElement = new XElement("entity");
            entitySetElement.Add(entityElement);

            // add template info
            XElement templateElement = new XElement("template");
            templateElement.SetAttributeValue("code", template.Code);
            templateElement.SetAttributeValue("id", template.Id);
            entityElement.Add(templateElement);

            // keeps not changed ID attribute values
            foreach (PelvevelAttribute idAtt in entity.IdAttributes)
            {
                // The other ID attributes are sent with their current first value. Each therefore
                // needs at least one loaded value, or indexing throws.
                if (idAtt.Id != attribute.Id)
                {
                    XElement attributeElementId = new XElement("attribute");
                    attributeElementId.SetAttributeValue("code", idAtt.Code);
                    XElement valueIdElement = new XElement("value");
                    valueIdElement.Value = idAtt.LoadedValues[0].Value;
                    attributeElementId.Add(valueIdElement);
                    entityElement.Add(attributeElementId);
                }
            }


            // add attribute element for the given attribute
            XElement attributeElement = attributeElement = new XElement("attribute");
            attributeElement.SetAttributeValue("code", attribute.Code);
            entityElement.Add(attributeElement);

            // add value for the attribute
            XElement valueElement = new XElement("value");
            if (attribute.Datatype == "datetime" || attribute.Datatype == "date")
            {
                DateTime dt;
                // Parsing uses the current culture. When parsing fails, the value element is left
                // empty.
                bool convertedToDateTime = DateTime.TryParse(value, out dt);

                if (convertedToDateTime)
                {
                    // Format "u" writes yyyy-MM-dd HH:mm:ssZ.
                    valueElement.Value = dt.ToString("u");
                }
            }
            else if (attribute.Datatype == "float" || attribute.Datatype == "integer")
            {
                // A decimal comma becomes a dot, so "3,5" becomes "3.5". A null value throws here.
                valueElement.Value = value.Replace(',', '.');
            }
            else
            {
                valueElement.Value = EncodingTools.CheckISOtoUTF8(value, false);
            }
            attributeElement.Add(valueElement);

            return xDocUpdate;
        }

        /// <summary>
        /// The per-session cache is created on first use and stored before the lookup. A null load
        /// is not cached, so it is retried on every call.
        /// </summary>
        public static PelvevelTemplate GetTemplateFromCache(String templateId, HttpSessionState session, PelvevelConnection connection)
        {
            PelvevelTemplate pelvevelTemplate = null;
            Dictionary<String, PelvevelTemplate> templates = null;

            // try session variable first
            if (session["templates"] != null)
            {
                templates = (Dictionary<String, PelvevelTemplate>)session["templates"];
            }
            else
            {
                templates = new Dictionary<String, PelvevelTemplate>();
                session["templates"] = templates;
            }


            if (templates.ContainsKey(templateId))
            {
                pelvevelTemplate = templates[templateId];
            }
            else
            {
                // if not found from cache, retrieve it and save it to cache
                pelvevelTemplate = PelvevelLoader.GetTemplateById(templateId, connection);
                // Stored under the loaded template's Id, not under the templateId that was
                // requested.
                if (pelvevelTemplate != null) { templates.Add(pelvevelTemplate.Id, pelvevelTemplate); }
            }
            return pelvevelTemplate;
        }

        /// <summary>
        /// Parses user parameters for EQL queries and html encodes values if there are ' characters.
        /// This is to be used before loading up the parameters for a string var and using it in EQL queries
        /// to prevent SQL injection.
        /// </summary>
        /// <param name="UserParameter"></param>
        /// <returns></returns>
        public static string CheckUserEQL(string UserParameter)
        {

            // Only values containing an apostrophe are HTML-encoded, which turns ' into &#39;.
            // Null, whitespace and other text are returned unchanged.
            if (!String.IsNullOrWhiteSpace(UserParameter) && UserParameter.Contains("'"))
            {
                return HttpUtility.HtmlEncode(UserParameter);
            }
            else return UserParameter;
        }

        public static void CheckIDparameter(string UserParameter)
        {
            // Used only as a check: a non-integer throws FormatException, and an out-of-range
            // value throws OverflowException. Null or whitespace passes silently.
            if (!String.IsNullOrWhiteSpace(UserParameter)) int.Parse(UserParameter);
        }

        /// <summary>
        /// Retrieves related entities for the given entity and entity attribute
        /// </summary>
        /// <param name="referringEntity">entity containing the attribute that contains the referencing attribute values</param>
        /// <param name="referringAttribute">attribute containing the referencing attribute values</param>
        /// <returns></returns>
        public static OrderedDictionary GetRelatedEntities(PelvevelEntity referringEntity, PelvevelAttribute referringAttribute, PelvevelConnection pelvevelConnection)
        {
            OrderedDictionary relatedEntities = null;

            // Returns null unless the attribute has at least one reference template and at least
            // one loaded value.
            if (referringAttribute != null && referringAttribute.ReferenceTemplateIds != null && referringAttribute.ReferenceTemplateIds.Count() > 0 && referringAttribute.LoadedValues != null && referringAttribute.LoadedValues.Count > 0)
            {

                // Only the first reference template is queried, even when several are listed.
                string templateId = referringAttribute.ReferenceTemplateIds[0];
                PelvevelTemplate referTemplate = PelvevelLoader.GetTemplateById(templateId, pelvevelConnection);

                // build a query using or to be able to retrieve multiple entities at once
                string eqlWhere = "";
                foreach (PelvevelAttributeValue refValue in referringAttribute.LoadedValues)
                {
                    eqlWhere += "entity.id = " + refValue.ReferenceId + " OR ";
                }
                // removing the last extra 'OR' with spaces
                eqlWhere = eqlWhere.Remove(eqlWhere.Length - 3);
                relatedEntities = PelvevelLoader.GetEntities(referTemplate, eqlWhere, null, null, pelvevelConnection);

            }

            return relatedEntities;
        }

        /// <summary>
        /// Retrieves the related entities table headers (given related entities as parameter).
        /// This is useful for creating HTML tables using the retrieved OrderedDictionary.
        /// </summary>
        /// <param name="relatedEntities"></param>
        /// <returns>Ordered Dictionary where key is attribute id and value human readable name of the attribute</returns>
        public static OrderedDictionary GetRelatedEntitiesHeaders(OrderedDictionary relatedEntities)
        {
            OrderedDictionary relatedEntitiesHeaders = null;

            // Null input gives null. An empty dictionary gives an empty header set.
            if (relatedEntities != null)
            {

                relatedEntitiesHeaders = new OrderedDictionary();

                // go through related entities
                foreach (PelvevelEntity relEntity in relatedEntities.Values)
                {

                    if (relEntity.LoadedAttributes != null)
                    {

                        // for all attributes in related entities
                        foreach (PelvevelAttribute att in relEntity.LoadedAttributes.Values)
                        {
                            // The headers are the union of all entities' attributes in first-seen
                            // order. When ids repeat, the name from the first entity wins.
                            if (!relatedEntitiesHeaders.Contains(att.Id))
                            {
                                relatedEntitiesHeaders.Add(att.Id, att.Name);
                            }

                        }

                    }
                }

            }

            return relatedEntitiesHeaders;
        }


    }
}
