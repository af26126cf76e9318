// Stand-in for the bank's Interbanking web service, listening on localhost at the port given as argument.
// A form POST gets the TransactionStatusReport of the community in transactions.xml, from fechaDesde on,
// or an Error when its credentials don't match; a multipart POST with a file is kept in uploads/.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace InterbankingWeb
{
    class Program
    {
        static void Main(string[] args)
        {
            XmlDocument data = new XmlDocument();
            data.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "transactions.xml"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Interbanking web service stand-in listening on port " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string contentType = context.Request.ContentType ?? string.Empty;
                string answer = contentType.StartsWith("multipart/form-data")
                    ? KeepFile(body, contentType.Substring(contentType.IndexOf("boundary=") + 9))
                    : Report(data.DocumentElement, body);
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static string Report(XmlElement community, string body)
        {
            NameValueCollection form = new NameValueCollection();
            foreach (string pair in body.Split('&'))
            {
                int equals = pair.IndexOf('=');
                form[pair.Substring(0, equals)] = Uri.UnescapeDataString(pair.Substring(equals + 1));
            }
            foreach (XmlAttribute credential in community.Attributes)
            {
                if (form[credential.Name] != credential.Value)
                {
                    return "<TransactionStatusReport><Error><Codigo>401</Codigo><Mensaje>Credenciales invalidas (" + credential.Name + ") para la comunidad "
                        + SecurityElement.Escape(form["comunidad"]) + "</Mensaje></Error></TransactionStatusReport>";
                }
            }
            DateTime from = ParseDate(form["fechaDesde"]);
            StringBuilder report = new StringBuilder("<TransactionStatusReport>");
            foreach (XmlElement transaction in community.GetElementsByTagName("TransactionStatus"))
            {
                if (ParseDate(transaction["FechaPago"].InnerText) >= from)
                {
                    report.Append(transaction.OuterXml);
                }
            }
            return report.Append("</TransactionStatusReport>").ToString();
        }

        static DateTime ParseDate(string date)
        {
            return DateTime.ParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        static string KeepFile(string body, string boundary)
        {
            foreach (string part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int nameStart = part.IndexOf("filename=\"");
                if (nameStart < 0)
                {
                    continue;
                }
                nameStart += 10;
                string name = Path.GetFileName(part.Substring(nameStart, part.IndexOf('"', nameStart) - nameStart));
                int contentStart = part.IndexOf("\r\n\r\n") + 4;
                string content = part.Substring(contentStart, part.Length - contentStart - 2);
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uploads");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, name), content);
                return "Received " + name + ", " + Encoding.UTF8.GetByteCount(content) + " bytes";
            }
            return "No file received";
        }
    }
}
