/*
 * WriteLog inserts a message, stamped with the database server's current time, into the log table,
 * and opens and closes its own connection on every call. NotNull turns a database null into an
 * empty string and passes any other value through unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Interbanking
{
    public class modFunctions
    {
        public static void WriteLog(string msg)
        {
            string sSql;
            object recaffected = 0;


            ADODB.Connection conn = new ADODB.Connection();
            conn.ConnectionString = modGlobal.conectionString;
            conn.Open();

            sSql = "INSERT INTO log (fecha,log) VALUES  (getDate(), '" + msg.Replace("'", "''") + "' )";
            conn.Execute(sSql, out recaffected);

            conn.Close();



        }
        public static object NotNull(object param)
        {
            object tmp = null;
            if (Convert.IsDBNull(param))
            {
                tmp = "";
            }
            else
            {
                tmp = param;
            }
            return tmp;
        }
    }
}
