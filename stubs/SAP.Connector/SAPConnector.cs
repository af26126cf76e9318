// Stand-in for SAP's .NET Connector and the SAP system behind it, with only what Interbanking and its
// proxy call. A logon needs an application server host; a function called on an open connection is
// written to standard output, its name and then each row of each table it receives, as name=value.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace SAP.Connector
{
    public class Destination
    {
        public string AppServerHost { get; set; }
        public short Client { get; set; }
        public short SystemNumber { get; set; }
        public string Username { get; set; }
        public string Language { get; set; }
        public string Password { get; set; }
    }
    public class SAPConnection
    {
        private Destination destination;

        public bool IsOpen { get; private set; }

        public SAPConnection(Destination destination)
        {
            this.destination = destination;
        }
        public void Open()
        {
            // This stub fails only when the host is missing. SAP's connector also logs on and
            // fails when the credentials are rejected.
            if (string.IsNullOrEmpty(destination.AppServerHost))
            {
                throw new Exception("Logon to SAP failed: no application server host (user " + destination.Username + ", client " + destination.Client + ")");
            }
            IsOpen = true;
        }
        public void Close()
        {
            IsOpen = false;
        }
    }
    public class SAPClient
    {
        public SAPConnection Connection { get; set; }

        protected object[] SAPInvoke(string functionName, object[] parameters)
        {
            if (Connection == null || !Connection.IsOpen)
            {
                throw new InvalidOperationException("Call of " + functionName + " on a connection to SAP that is not open");
            }
            Console.WriteLine(functionName);
            foreach (IEnumerable table in parameters)
            {
                foreach (object row in table)
                {
                    string line = string.Empty;
                    foreach (FieldInfo field in row.GetType().GetFields())
                    {
                        line = line + field.Name + "=" + Convert.ToString(field.GetValue(row), CultureInfo.InvariantCulture) + " ";
                    }
                    Console.WriteLine(line.TrimEnd());
                }
            }
            return parameters;
        }
    }
}
