/*
 * Runs a PelvevelServer in-process from an XML data document and gives tests URLs and
 * PelvevelConnection objects pointing at it. The constructor parses the data, finds a free
 * loopback port and starts the server, and Dispose stops it. Each instance should be disposed once
 * its tests finish, for example through a using block or a fixture's lifetime. The default data
 * has one user, three templates, a three-level folder chain (10, 11, 12) and entities covering
 * hidden, deleted, multivalue, static, reference, date, file and mail values.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using PribeRia.Pelvevel;

namespace PelvevelTests
{
    /// <summary>Starts the Pelvevel server replacement in-process on a free loopback port with the test's data.</summary>
    public sealed class TestServer : IDisposable
    {
        /// <summary>
        /// Single quotes keep the XML readable inside a verbatim string, and doubled quotes in the
        /// mail element become the JSON quotes. Entity 2001 is marked hidden and 2002 deleted.
        /// Attribute 209 has no code, and template 3 alone has a non-empty systemCode.
        /// </summary>
        public const string Data = @"<pelvevel-data>
  <user name='tester' password='pw' />
  <template id='1' name='Person' code='person' systemCode=''>
    <attribute id='101' name='Name' code='name' datatype='string' unique='true' selected='true' />
    <attribute id='102' name='E-mail' code='email' datatype='string' selected='true' />
  </template>
  <template id='2' name='Server' code='server' systemCode=''>
    <attribute id='201' name='Hostname' code='hostname' datatype='string' unique='true' selected='true' />
    <attribute id='202' name='Tags' code='tags' datatype='string' multivalue='true' selected='true' />
    <attribute id='203' name='OS' code='os' datatype='string' static='true' selected='true'><static-value>Linux</static-value><static-value>Windows</static-value></attribute>
    <attribute id='204' name='Owner' code='owner' datatype='reference' selected='true'><reference>1</reference></attribute>
    <attribute id='205' name='CPU' code='cpu' datatype='integer' />
    <attribute id='206' name='Installed' code='installed' datatype='date' />
    <attribute id='207' name='Mails' code='mails' datatype='string' multivalue='true' />
    <attribute id='208' name='Attachment' code='attachment' datatype='file' />
    <attribute id='209' name='Note' datatype='text' />
  </template>
  <template id='3' name='Settings' code='settings' systemCode='system'><attribute id='301' name='Key' code='key' datatype='string' unique='true' /></template>
  <folder id='10' name='IT' code='it' idCode='IT' parent='' templates='1 2' />
  <folder id='11' name='Servers' code='servers' idCode='SERVERS' parent='10' templates='2' />
  <folder id='12' name='Old' code='old' idCode='OLD' parent='11' templates='2' />
  <folder id='13' name='People' code='people' idCode='PEOPLE' parent='' templates='1' />
  <entity id='1000' name='Alice' template='1' folder='13' hidden='false' deleted='false'><value attribute='101'>Alice</value><value attribute='102'>alice@example.invalid</value></entity>
  <entity id='1001' name='Bob' template='1' folder='13' hidden='false' deleted='false'><value attribute='101'>Bob</value></entity>
  <entity id='2000' name='web01' template='2' folder='11' hidden='false' deleted='false'>
    <value attribute='201'>web01</value><value attribute='202'>web</value><value attribute='202'>prod</value><value attribute='203'>Linux</value>
    <value attribute='204' ref='1000' /><value attribute='205'>4</value><value attribute='206'>2014-01-01 10:00:00 EET</value>
    <value attribute='207'>ops@example.invalid</value><value attribute='208' file='readme.txt' type='text/plain'>SGVsbG8=</value>
  </entity>
  <entity id='2001' name='db01' template='2' folder='12' hidden='true' deleted='false'><value attribute='201'>db01</value><value attribute='204' ref='1001' /></entity>
  <entity id='2002' name='old01' template='2' folder='12' hidden='false' deleted='true'><value attribute='201'>old01</value></entity>
  <mail entity='2000' attribute='207'>{""subject"":""Disk space on web01""}</mail>
</pelvevel-data>";

        public readonly PelvevelServer.PelvevelServer Server;

        /// <summary>
        /// Tests can pass their own XML in place of the default data.
        /// </summary>
        public TestServer(string data = Data)
        {
            Server = new PelvevelServer.PelvevelServer(XDocument.Parse(data));
            // Binding to port 0 makes the OS choose an unused port, which is read back from the
            // local endpoint.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            // The probe is stopped so that the server can bind the same port.
            probe.Stop();
            Server.Start(port);
        }

        public string Url(string basePath = "api/pelvevel")
        {
            // Plain string concatenation, so basePath is appended to Root exactly as given, with
            // no separator added.
            return Server.Root + basePath;
        }

        /// <summary>
        /// The user id is fixed to "tester" to match the user in the default data, while the
        /// password parameter lets a test try a different one.
        /// </summary>
        public PelvevelConnection Connection(string basePath = "api/pelvevel", string password = "pw")
        {
            return new PelvevelConnection { BaseUrl = Url(basePath), Uid = "tester", Pwd = password };
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
