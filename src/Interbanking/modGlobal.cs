/*
 * Holds the process-wide state that the other classes share: the database connection, the
 * connection string, the recordset of the active parameter row, and the web settings for the post.
 * LoadParameters must run first. It builds the connection string from application settings,
 * decrypting the password with EncDec, then opens the connection and the recordset and copies the
 * proxy and URL columns into param_web. The recordset stays open so that frmMain and modSAP can
 * read further columns from its current row. GetParamWeb repeats the query on a private connection
 * that it closes afterwards.
 */
using System;
using System.Configuration;

namespace Interbanking
{
    public class modGlobal
    {
        /// <summary>
        /// Opened by LoadParameters and closed by modSAP.procesarSAP after the SAP step.
        /// </summary>
        public static ADODB.Connection dbconn = new ADODB.Connection();
        public static String conectionString = string.Empty;
        /// <summary>
        /// Stays on the first active parameter row. Other classes read the request credentials and
        /// the SAP logon fields from it by column name.
        /// </summary>
        public static ADODB.Recordset recset = new ADODB.Recordset();
        public static ty_parm_web param_web = new ty_parm_web(null);

        public static bool LoadParameters()
        {
            try
            {

                // DbPassword must hold base-64 text produced by EncDec.Encrypt. Otherwise Decrypt
                // throws, and the catch logs the error and returns false.
                conectionString = "Data Source=" + System.Configuration.ConfigurationSettings.AppSettings["DbServer"]
                                    + ";Provider=MSOLEDBSQL" +
                                     ";Initial Catalog=" + System.Configuration.ConfigurationSettings.AppSettings["DbName"]
                                   + ";User Id=" + System.Configuration.ConfigurationSettings.AppSettings["DbUserName"]
                                   + ";Password=" + EncDec.Decrypt(System.Configuration.ConfigurationSettings.AppSettings["DbPassword"])
                                   + ";";

                dbconn.ConnectionString = conectionString;
                dbconn.Open();

                // With a static cursor, MoveLast followed by MoveFirst leaves the recordset on the
                // first row whose estado is 'A'. If no row matches, these moves or the field reads
                // throw.
                recset.Open("SELECT * FROM params WHERE estado='A' ", dbconn, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);
                recset.MoveLast();
                recset.MoveFirst();

                param_web.proxyUrl = Convert.ToString(recset.Fields["proxyname"].Value);
                param_web.proxyUser = Convert.ToString(recset.Fields["proxyuser"].Value);
                param_web.proxyPass = Convert.ToString(recset.Fields["proxypass"].Value);
                param_web.Url = Convert.ToString(recset.Fields["link"].Value);

                return true;
            }
            catch (Exception ex1)
            {
                System.Console.WriteLine(ex1.Message);
                modFunctions.WriteLog("Error LoadParameters " + ex1.Message);
                return false;
            }

        }
        /// <summary>
        /// Refills the caller's struct without touching the shared recordset, and needs
        /// conectionString to be built already. If an error occurs, it is logged and the struct may
        /// be left partly filled.
        /// </summary>
        public static void GetParamWeb(ref ty_parm_web param_web)
        {
            ADODB.Recordset recset = new ADODB.Recordset();
            ADODB.Connection dbconn = new ADODB.Connection();
            try
            {
                
                dbconn.ConnectionString = conectionString;
                dbconn.Open();

                recset.Open("SELECT * FROM params WHERE estado='A' ", dbconn, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);
                recset.MoveLast();
                recset.MoveFirst();

                param_web.proxyUrl = Convert.ToString(recset.Fields["proxyname"].Value);
                param_web.proxyUser = Convert.ToString(recset.Fields["proxyuser"].Value);
                param_web.proxyPass = Convert.ToString(recset.Fields["proxypass"].Value);
                param_web.Url = Convert.ToString(recset.Fields["link"].Value);

                recset.Close();
                dbconn.Close();
            }
            catch (Exception ex1)
            {
                System.Console.WriteLine(ex1.Message);
                modFunctions.WriteLog("Error GetParamWeb " + ex1.Message);
            }

        }
        public struct ty_parm_web
        {
            public String proxyUrl;
            public String proxyUser;
            public String proxyPass;
            public String Url;

            /// <summary>
            /// The argument is ignored. Using this constructor instead of default starts every
            /// field as an empty string rather than null, which the empty-string checks in
            /// SendFilePost rely on.
            /// </summary>
            public ty_parm_web(object _object_)
            {
                proxyUrl = string.Empty;
                proxyUser = string.Empty;
                proxyPass = string.Empty;
                Url = string.Empty;
            }

        }
        /// <summary>
        /// One transaction from the status report, with every value kept as raw element text.
        /// modSAP converts Importe and FechaPago when it builds the SAP rows.
        /// </summary>
        public struct ty_res
        {
            public String ClienteCUIT;
            public String NumeroOperacion;
            public String NumeroOperacionIB;
            public String NumeroInterno;
            public String NumeroCuentaRecaudacion;
            public String FechaPago;
            public String Importe;
            public String Estado;
            public String MotivoRechazo;
            public String Observaciones;
            public ty_res(object _object_)
            {

                ClienteCUIT = string.Empty;
                NumeroOperacion = string.Empty;
                NumeroOperacionIB = string.Empty;
                NumeroInterno = string.Empty;
                NumeroCuentaRecaudacion = string.Empty;
                FechaPago = string.Empty;
                Importe = string.Empty;
                Estado = string.Empty;
                MotivoRechazo = string.Empty;
                Observaciones = string.Empty;
            }

        }

    }
}
