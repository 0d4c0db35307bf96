// Stand-in for the Wellevia web service (WebServiceMac.asmx): reads SOAP 1.1 requests as the program's proxy sends them,
// calls the operation of WebServiceMacService named by the body element (or SOAPAction) and answers the SOAP envelope the proxy reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Wellevia.StubServer
{
    public class SoapService
    {
        #region Fields

        private const string Tempuri = "http://tempuri.org/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly WebServiceMacService _Service;
        private static readonly Dictionary<string, XmlSerializer> _Serializers = new Dictionary<string, XmlSerializer>();

        #endregion

        #region Constructors

        public SoapService(string stateDir)
        {
            _Service = new WebServiceMacService(stateDir);
        }

        #endregion

        #region Methods

        public bool Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;

            if (path == "/test/markpaid" && request.HttpMethod == "POST")
            {
                // Test-only: the one way an account becomes paid.
                bool marked;
                lock (_Service)
                    marked = _Service.MarkPaid(request.QueryString["email"]);
                Program.Respond(context, marked ? 200 : 404, "text/plain", marked ? "paid" : "no such account");
                return true;
            }

            if (!path.Equals("/WebServiceMac.asmx", StringComparison.OrdinalIgnoreCase))
                return false;

            if (request.HttpMethod != "POST")
            {
                Program.Respond(context, 200, "text/plain", "WebServiceMac: SOAP 1.1 operations at this address.");
                return true;
            }

            string name = null;
            try
            {
                var document = new XmlDocument();
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    document.LoadXml(reader.ReadToEnd());

                var body = document.GetElementsByTagName("Body", SoapNamespace);
                var operation = body.Count > 0 ? FirstElement(body[0]) : null;
                var action = (request.Headers["SOAPAction"] ?? string.Empty).Trim('"', ' ');
                name = operation != null ? operation.LocalName : action.Substring(action.LastIndexOf('/') + 1);

                var method = typeof(WebServiceMacService).GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (method == null)
                    throw new InvalidOperationException("Server did not recognize the value of HTTP Header SOAPAction: " + (action.Length > 0 ? action : name) + ".");

                var parameters = method.GetParameters();
                var args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    var element = operation != null ? Child(operation, parameters[i].Name) : null;
                    var type = parameters[i].ParameterType;
                    args[i] = element != null ? GetSerializer(type, parameters[i].Name).Deserialize(new XmlNodeReader(element))
                        : (type.IsValueType ? Activator.CreateInstance(type) : null);
                }

                object result;
                lock (_Service)
                {
                    result = method.Invoke(_Service, args);
                    _Service.Save();
                }
                Console.WriteLine("  " + name + " done");
                WriteEnvelope(context, 200, writer =>
                {
                    writer.WriteStartElement(name + "Response", Tempuri);
                    if (result != null)
                        GetSerializer(method.ReturnType, name + "Result").Serialize(writer, result);
                    writer.WriteEndElement();
                });
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                Console.Error.WriteLine("  " + name + " fault: " + ex);
                WriteEnvelope(context, 500, writer =>
                {
                    writer.WriteStartElement("soap", "Fault", SoapNamespace);
                    writer.WriteElementString("faultcode", "soap:Server");
                    writer.WriteElementString("faultstring", ex.Message);
                    writer.WriteEndElement();
                });
            }
            return true;
        }

        private static XmlElement FirstElement(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
                if (child is XmlElement)
                    return (XmlElement)child;
            return null;
        }

        private static XmlElement Child(XmlElement parent, string name)
        {
            foreach (XmlNode child in parent.ChildNodes)
                if (child is XmlElement && child.LocalName == name)
                    return (XmlElement)child;
            return null;
        }

        private static XmlSerializer GetSerializer(Type type, string elementName)
        {
            var key = type.FullName + "|" + elementName;
            lock (_Serializers)
            {
                XmlSerializer serializer;
                if (!_Serializers.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(type, new XmlRootAttribute(elementName) { Namespace = Tempuri, IsNullable = !type.IsValueType || Nullable.GetUnderlyingType(type) != null });
                    _Serializers[key] = serializer;
                }
                return serializer;
            }
        }

        private static void WriteEnvelope(HttpListenerContext context, int status, Action<XmlWriter> writeBody)
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                writer.WriteStartElement("soap", "Body", SoapNamespace);
                writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            Program.Respond(context, status, "text/xml", text.ToString().Replace("encoding=\"utf-16\"", "encoding=\"utf-8\""));
        }

        #endregion
    }
}
