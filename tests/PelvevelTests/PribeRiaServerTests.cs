/*
 * Tests drive a PelvevelConnection and the PelvevelLoader and PelvevelWebHelpers methods against
 * an in-process TestServer. Each test owns its own server inside a using block, so the server's
 * data starts fresh and any change a test makes ends when the server is disposed. Writes go
 * through PelvevelUpdate with documents built by EntitySet, and the answers are read back with
 * Report or with follow-up searches. The searches check that the server stored what was sent,
 * including values with '&', '%' or an apostrophe. Failure cases check that wrong passwords and
 * bad queries come back as error documents or null rather than as exceptions.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PribeRia;
using PribeRia.Pelvevel;
using PribeRia.Pelvevel.Web;
using Xunit;

namespace PelvevelTests
{
    public class PribeRiaServerTests
    {
        [Fact]
        public void SearchCorrectsParametersAndReportsWrongPassword()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelConnection connection = new PelvevelConnection { BaseUrl = " " + server.Server.Root.Substring(7) + "api/pelvevel/Start.do ", Uid = "tester ", Pwd = "pw" };
                // DESC ordering puts the two person names in reverse alphabetical order.
                XDocument result = connection.PelvevelSearch("select entity.name from entity where entity.template.code = 'person' order by entity.name DESC");
                Assert.Equal(new[] { "Bob", "Alice" }, result.Root.Elements("string").Select(s => s.Value));
                // After the search, BaseUrl equals the server's full URL again: the spaces are
                // trimmed and the scheme is restored.
                Assert.Equal(server.Url(), connection.BaseUrl);
                Assert.Equal("tester", connection.Uid);
                Assert.True(connection.ConnectionIsValid());

                // the clause reaches the server as written: '&' does not end it, '%01' is no byte
                connection.PelvevelUpdate(EntitySet(null, "hostname", "R&D-1"), "11", true, true, false, false, false, false, false, null);
                Assert.Equal(new[] { "R&D-1" }, connection.PelvevelSearch("select entity.name from entity where entity.name = 'R&D-1'").Root.Elements("string").Select(s => s.Value));
                // '%01' acts as a LIKE wildcard, so every hostname ending in "01" matches, sorted
                // ascending.
                Assert.Equal(new[] { "db01", "old01", "web01" }, connection.PelvevelSearch("select entity.name from entity where $hostname$ LIKE '%01' order by entity.name").Root.Elements("string").Select(s => s.Value));

                // A wrong password does not throw: the search returns a document whose root is
                // "error" and whose description carries the HTTP 401 status.
                XDocument refused = server.Connection(password: "wrong").PelvevelSearch("select template.id from template");
                Assert.Equal("error", refused.Root.Name.LocalName);
                Assert.Contains("401", refused.Root.Element("description").Value);

                // An unparsable query also comes back as an "error" root rather than an exception.
                Assert.Equal("error", connection.PelvevelSearch("select nonsense from entity").Root.Name.LocalName);
            }
        }

        /// <summary>
        /// Builds a one-entity upload document for template code "server" (id "2"). codeValues is
        /// read in pairs, code then value, so ("hostname","app01","os","Solaris") gives two
        /// attribute elements. With a null id the entity has no id attribute, so the server must
        /// match it by a unique attribute or create it.
        /// </summary>
        private static XDocument EntitySet(string id, params string[] codeValues)
        {
            XElement entity = new XElement("entity", new XElement("template", new XAttribute("code", "server"), new XAttribute("id", "2")));
            if (id != null) entity.SetAttributeValue("id", id);
            for (int i = 0; i < codeValues.Length; i += 2)
            {
                entity.Add(new XElement("attribute", new XAttribute("code", codeValues[i]), new XElement("value", codeValues[i + 1])));
            }
            return new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), new XElement("entityset", entity));
        }

        /// <summary>
        /// Returns one count from the entity-import-report, as text, by the name of its child
        /// element.
        /// </summary>
        private static string Report(XDocument answer, string name)
        {
            return answer.Root.Element("entity-import-report").Element(name).Value;
        }

        [Fact]
        public void UpdateCreatesUpdatesDiscardsAndReportsUnknownCodes()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelConnection connection = server.Connection();
                // "nosuch" is not an attribute of the template. It is reported as
                // attribute-not-matched, yet the entity is still created.
                XDocument created = connection.PelvevelUpdate(EntitySet(null, "hostname", "app01", "os", "Solaris", "owner", "Bob", "nosuch", "x"), "11", true, true, false, false, false, false, false, null);
                Assert.Equal("1", Report(created, "entities-created"));
                Assert.Equal("nosuch", created.Root.Element("entity-import-report").Element("attribute-errors").Element("attribute-not-matched").Attribute("code").Value);
                // The lookup filters on folder 11, the folder passed to PelvevelUpdate, which
                // confirms where the new entity was placed.
                string id = connection.PelvevelSearch("select entity.id from entity where $hostname$ = 'app01' and entity.folder.id = 11").Root.Element("string").Value;
                // a list value not on the list is dropped; the reference is found by name
                Assert.Equal("", connection.PelvevelSearch("select $os$ from entity where entity.id = " + id).Root.Value);
                Assert.Equal("Bob", connection.PelvevelSearch("select $owner$ from entity where entity.id = " + id).Root.Value);

                // matched by the unique attribute and updated
                XDocument updated = connection.PelvevelUpdate(EntitySet(null, "hostname", "app01", "os", "Windows"), "11", true, true, false, false, false, false, false, null);
                Assert.Equal("1", Report(updated, "entities-updated"));
                Assert.Equal("Windows", connection.PelvevelSearch("select $os$ from entity where entity.id = " + id).Root.Value);

                // updates not allowed and creation not allowed: discarded
                XDocument discarded = connection.PelvevelUpdate(EntitySet(id, "os", "Linux"), "11", false, true, false, false, false, false, false, null);
                // The entity carries an existing id, but with the update flag off nothing is
                // saved.
                Assert.Equal("0", Report(discarded, "entities-saved"));
                XDocument notCreated = connection.PelvevelUpdate(EntitySet(null, "hostname", "app02"), "11", true, false, false, false, false, false, false, null);
                Assert.Equal("0", Report(notCreated, "entities-created"));
                // A search with no matches yields a root without child elements.
                Assert.False(connection.PelvevelSearch("select entity.id from entity where $hostname$ = 'app02'").Root.HasElements);
            }
        }

        [Fact]
        public void FilesDownloadAndUpload()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelConnection connection = server.Connection();
                // The stored file's bytes decode as UTF-8 to its full content.
                Assert.Equal("Hello", Encoding.UTF8.GetString(connection.DownloadFileBytes("208", "2000", "readme.txt")));
                // The upload uses a non-ASCII file name and CRLF line breaks. Streaming the file
                // back under the same name returns the exact text, so neither the name nor the
                // line endings change in the round trip.
                XDocument answer = connection.UploadFile(Encoding.UTF8.GetBytes("line 1\r\nline 2"), "notes å.txt", "text/plain", "208", "2001");
                Assert.Equal("true", answer.Root.Element("success").Value);
                using (StreamReader reader = new StreamReader(connection.GetDownloadFileStream("208", "2001", "notes å.txt")))
                {
                    Assert.Equal("line 1\r\nline 2", reader.ReadToEnd());
                }
            }
        }

        [Fact]
        public void GuiLoginLoadsEmailsWithKickoutAndSingleSignOn()
        {
            using (TestServer server = new TestServer())
            {
                List<PelvevelAttributeValue> mails = new List<PelvevelAttributeValue> { new PelvevelAttributeValue("ops@example.invalid") };
                PelvevelConnection first = server.Connection();
                // LoadEmails returns text that contains the subject of the stored mail.
                Assert.Contains("Disk space on web01", PelvevelLoader.LoadEmails(first, "2000", "207", mails, false));
                // the same user elsewhere takes the kickout step
                PelvevelConnection second = server.Connection();
                // A second login by the same user still gets the mails.
                Assert.Contains("Disk space on web01", PelvevelLoader.LoadEmails(second, "2000", "207", mails, false));
                // A failed login is reported inside the returned text, not thrown.
                Assert.Contains("unable to load email", PelvevelLoader.LoadEmails(server.Connection(password: "wrong"), "2000", "207", mails, false));

                // The "api/itsm" path is used for the single sign-on login. GuiUid and GuiPwd must
                // be set before InitializeGuiConnectionEIM, which stores a session cookie name
                // starting with "_shibsession_". LoadEmails is then called with true as its last
                // argument.
                PelvevelConnection sso = server.Connection("api/itsm");
                sso.GuiUid = "tester";
                sso.GuiPwd = "pw";
                Assert.True(sso.InitializeGuiConnectionEIM());
                Assert.StartsWith("_shibsession_", sso.Shibsession);
                Assert.Contains("Disk space on web01", PelvevelLoader.LoadEmails(sso, "2000", "207", mails, true));
                PelvevelConnection ssoWrong = server.Connection("api/itsm");
                ssoWrong.GuiUid = "tester";
                ssoWrong.GuiPwd = "wrong";
                // With a wrong GUI password the initialization reports false.
                Assert.False(ssoWrong.InitializeGuiConnectionEIM());
            }
        }

        [Fact]
        public void RegistrationIsRefused()
        {
            using (TestServer server = new TestServer())
            {
                // The registration endpoint refuses, and SendRegistrationInfo answers with null.
                Assert.Null(RegistrationTools.SendRegistrationInfo("C000000001", server.Server.Root + "register"));
            }
        }

        [Fact]
        public void LoadersAndHelpersThatQuery()
        {
            using (TestServer server = new TestServer())
            {
                PelvevelConnection connection = server.Connection();
                // GetTemplateById accepts the code "server" as well as the id "2" used further
                // down.
                PelvevelTemplate template = PelvevelLoader.GetTemplateById("server", connection);
                Assert.Equal("Server", template.Name);
                // TemplateAttributes is keyed by attribute id strings and holds objects, hence the
                // cast.
                PelvevelAttribute os = (PelvevelAttribute)template.TemplateAttributes["203"];
                Assert.Equal(new[] { "Linux", "Windows" }, os.ListValues);
                Assert.Equal(new[] { "1" }, ((PelvevelAttribute)template.TemplateAttributes["204"]).ReferenceTemplateIds);
                Assert.Null(template.GetAttributeForCode("nosuch"));
                template = PelvevelLoader.GetTemplateById("2", connection);

                // Results are keyed by entity id. With the "entity.deleted = 0" condition and
                // these arguments only entity 2000 comes back.
                OrderedDictionary entities = PelvevelLoader.GetEntities(template, "entity.deleted = 0", null, "2000", connection);
                PelvevelEntity web = (PelvevelEntity)entities["2000"];
                Assert.Single(entities);
                // A multi-valued attribute keeps its values in stored order. An attribute with no
                // value gives null, not an empty list.
                Assert.Equal(new[] { "web", "prod" }, web.GetAttributeValuesForCode("tags").Select(v => v.Value));
                Assert.Null(web.GetAttributeValuesForCode("cpu"));

                // Keys keep the server's order, so a test can compare them as a sequence.
                OrderedDictionary published = PelvevelLoader.GetEntitiesWithPublishedAttributes(template, null, "2001", null, connection, new List<string> { "owner" });
                Assert.Equal(new[] { "2001", "2002" }, published.Keys.Cast<string>());
                Assert.Equal("Bob", ((PelvevelEntity)published["2001"]).GetAttributeValues("204")[0].Value);

                PelvevelEntity entity = PelvevelLoader.GetEntity("2000", template, connection);
                Assert.Equal("11", entity.FolderId);
                Assert.Equal(new[] { "web01" }, entity.IdAttributes.Select(a => a.LoadedValues[0].Value));
                Assert.Equal("1000", entity.GetAttributeValuesForCode("owner")[0].ReferenceId);
                Assert.Contains("fileDownload.ws", entity.GetAttributeValuesForCode("attachment")[0].ExternalReferenceLink);
                Assert.Equal(new System.DateTime(2014, 1, 1, 10, 0, 0), entity.GetAttributeValuesForCode("installed")[0].GetValueAsDate());
                // The overload with an extra condition returns null when the entity fails it.
                Assert.Null(PelvevelLoader.GetEntity("2000", "entity.hidden = 1", template, connection));

                OrderedDictionary folders = PelvevelLoader.GetFoldersForTemplate("2", connection);
                Assert.Equal(new[] { "10", "11", "12" }, folders.Keys.Cast<string>());
                // A folder's Parent is the same object held in the dictionary, not a copy.
                Assert.Same(folders["11"], ((PelvevelFolder)folders["12"]).Parent);
                Assert.True(((PelvevelFolder)folders["10"]).HasChidren());
                Assert.Equal("12", PelvevelLoader.GetFolderIdForCode("OLD", connection));

                // Lowercase 'lin%' matches "Linux", so the LIKE match here ignores case.
                Assert.Equal(new[] { "web01" }, PelvevelLoader.QueryEntityNames("$os$ LIKE 'lin%'", template, connection).Select(e => e.value));
                Assert.Equal("2001", PelvevelLoader.GetEntityIDByUniqueAttribute(template.GetAttributeForCode("hostname"), "db01", template, connection));
                // db01 is found without a condition but not under "entity.hidden = 0", so it is a
                // hidden entity.
                Assert.Null(PelvevelLoader.GetEntityIDByUniqueAttribute(template.GetAttributeForCode("hostname"), "db01", template, "entity.hidden = 0", connection));

                // Related entities are followed through the reference attribute 204, and the
                // headers come from the related template's attributes.
                OrderedDictionary related = PelvevelWebHelpers.GetRelatedEntities(entity, (PelvevelAttribute)entity.LoadedAttributes["204"], connection);
                Assert.Equal(new[] { "1000" }, related.Keys.Cast<string>());
                Assert.Equal(new[] { "Name", "E-mail" }, PelvevelWebHelpers.GetRelatedEntitiesHeaders(related).Values.Cast<string>());

                Assert.Equal(new[] { "Person", "Server" }, PelvevelWebHelpers.GetTemplatNames(connection).Values.Cast<string>());
                Assert.Equal(new[] { "Person", "Server" }, PelvevelLoader.GetAllTemplateIDNamePairs(connection).Values.Cast<string>());
                Assert.Equal(new[] { "1", "2" }, PelvevelLoader.GetAllTemplateIDs(connection).Cast<string>());
                Assert.Equal("2", PelvevelLoader.GetTemplateIdByCode("server", connection));
                Assert.Equal("2", PelvevelLoader.GetTemplateIdForEntityId("2001", connection));
                var session = PribeRiaOfflineTests.NewSession();
                PelvevelTemplate cached = PelvevelWebHelpers.GetTemplateFromCache("1", session, connection);
                // The second lookup with the same session returns the same instance, so the
                // template is cached in the session.
                Assert.Same(cached, PelvevelWebHelpers.GetTemplateFromCache("1", session, connection));

                Assert.Equal(new[] { "web", "prod" }, PelvevelLoader.LoadSingleAttributeValuesForEntity("tags", "2000", connection).Select(v => v.Value));
                // The condition mixes parentheses, OR and NOT. The result maps each entity id to
                // its template id.
                OrderedDictionary ids = PelvevelLoader.GetEntityAndTemplateIds("(entity.name = 'Bob' OR entity.id > 2000) AND NOT entity.deleted = 1", connection);
                Assert.Equal(new[] { "1001", "2001" }, ids.Keys.Cast<string>());
                Assert.Equal("2", ids["2001"]);

                // a unique value holding an apostrophe is found as written
                connection.PelvevelUpdate(EntitySet(null, "hostname", "O'Neil-1"), "11", true, true, false, false, false, false, false, null);
                Assert.NotNull(PelvevelLoader.GetEntityIDByUniqueAttribute(template.GetAttributeForCode("hostname"), "O'Neil-1", template, connection));
            }
        }
    }
}
