// Stand-in for the SOAP CRM web service that 003_MitaNix calls, written from the client's calls:
// it answers login, describeSObject, query, create, update and delete on this machine and keeps
// its records in memory for as long as it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace CrmService
{
    /// <summary>
    /// Handles one request at a time on localhost. Answer parses the SOAP envelope and checks the
    /// session header for every call except login. Call then dispatches on the body element's name
    /// to the shared Records store, and Answer wraps either the result or a fault in the reply
    /// envelope.
    /// </summary>
    internal class SoapFault : Exception
    {
        public SoapFault(string message)
            : base(message)
        {
        }
    }

    internal static class Program
    {
        public const string Namespace = "urn:enterprise.soap.sforce.com";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";

        private static Records s_Records = new Records();
        private static HashSet<string> s_Sessions = new HashSet<string>();
        private static string s_UserName;
        private static string s_Password;

        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: CrmService <port> <user name> <password>");
                return 2;
            }
            s_UserName = args[1];
            s_Password = args[2];
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("CRM service stand-in on http://localhost:{0}/soap for user {1}", args[0], s_UserName);
            while (true)
                Answer(listener.GetContext());
        }

        private static void Answer(HttpListenerContext context)
        {
            MemoryStream response = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(response, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
            writer.WriteStartElement("soap", "Envelope", SoapNamespace);
            writer.WriteAttributeString("xmlns", "xsi", null, XsiNamespace);
            writer.WriteAttributeString("xmlns", "sf", null, Namespace);
            writer.WriteStartElement("soap", "Body", SoapNamespace);
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
                names.AddNamespace("soap", SoapNamespace);
                XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", names);
                XmlNode session = request.SelectSingleNode("/soap:Envelope/soap:Header/*/*[local-name()='sessionId']", names);
                if (call.LocalName != "login" && (session == null || !s_Sessions.Contains(session.InnerText)))
                    throw new SoapFault("INVALID_SESSION_ID: Invalid Session ID found in SessionHeader");

                MemoryStream result = new MemoryStream();
                XmlWriter resultWriter = XmlWriter.Create(result, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment });
                Call(call, context.Request.Url, resultWriter);
                resultWriter.Flush();
                writer.WriteStartElement(call.LocalName + "Response", Namespace);
                writer.WriteRaw(Encoding.UTF8.GetString(result.ToArray()));
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                writer.WriteStartElement("soap", "Fault", SoapNamespace);
                writer.WriteElementString("faultcode", ex is SoapFault ? "soap:Client" : "soap:Server");
                writer.WriteElementString("faultstring", ex.Message);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = response.Length;
            context.Response.OutputStream.Write(response.ToArray(), 0, (int)response.Length);
            context.Response.Close();
        }

        private static string Argument(XmlElement call, string name)
        {
            XmlNode argument = call.SelectSingleNode("*[local-name()='" + name + "']");
            if (argument == null)
                throw new SoapFault("INVALID_REQUEST: " + call.LocalName + " needs " + name);
            return argument.InnerText;
        }

        private static void Call(XmlElement call, Uri url, XmlWriter result)
        {
            switch (call.LocalName)
            {
                case "login":
                    if (Argument(call, "username") != s_UserName || Argument(call, "password") != s_Password)
                        throw new SoapFault("INVALID_LOGIN: Invalid username or password.");
                    string sessionId = Guid.NewGuid().ToString("N");
                    // Sessions are kept until the process ends and never expire, unlike the real
                    // service's sessions.
                    s_Sessions.Add(sessionId);
                    // The login result here holds only serverUrl and sessionId, while the real one
                    // carries more, such as userId and userInfo.
                    result.WriteStartElement("result", Namespace);
                    result.WriteElementString("serverUrl", Namespace, url.GetLeftPart(UriPartial.Path));
                    result.WriteElementString("sessionId", Namespace, sessionId);
                    result.WriteEndElement();
                    break;
                case "describeSObject":
                    s_Records.Describe(Argument(call, "sObjectType"), result);
                    break;
                case "query":
                    s_Records.Query(Argument(call, "queryString"), result);
                    break;
                case "create":
                case "update":
                    foreach (XmlElement record in call.SelectNodes("*[local-name()='sObjects']"))
                        s_Records.Save(record, call.LocalName == "create", result);
                    break;
                case "delete":
                    foreach (XmlElement id in call.SelectNodes("*[local-name()='ids']"))
                        s_Records.Delete(id.InnerText, result);
                    break;
                default:
                    throw new SoapFault("INVALID_OPERATION: " + call.LocalName);
            }
        }
    }
}
