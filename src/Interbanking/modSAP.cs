/*
 * Uploads parsed bank transactions to SAP through a generated RFC proxy. procesarSAP makes sure a
 * SAP connection is open and maps each transaction to a row holding the operation, bank status,
 * amount and date. It sends the whole table in one call, then closes the SAP connection and the
 * shared database connection. The SAP logon data comes from the parameter recordset opened by
 * modGlobal.LoadParameters. Errors are logged and not rethrown.
 */
using ADODB;
using SAP.Connector;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Interbanking
{
    public class modSAP
    {
        /// <summary>
        /// Shared proxy; ConnectSAP sets its Connection before any RFC call.
        /// </summary>
        public static ProxyInterbanking.SAPProxy SapProxy = new ProxyInterbanking.SAPProxy();
        public static SAPConnection SapConection;

        public static void procesarSAP(List<modGlobal.ty_res> listResTrans)
        {
            ProxyInterbanking.IXVIVAN_GISTADWPEP1Table structPaymentTab = new ProxyInterbanking.IXVIVAN_GISTADWPEP1Table();
            ProxyInterbanking.IXVIVAN_GISTADWPEP1 structPayment = null;
            string transDate;
            DateTime oDate;


            // Payment dates are parsed with Spanish culture, which reads numeric dates day first.
            CultureInfo culture = new CultureInfo("es-ES");
            try
            {
                if (ConnectSAP())
                {
                    string sCurrencySeparator;
                    foreach (modGlobal.ty_res oTransBank in listResTrans)
                    {
                        structPayment = new ProxyInterbanking.IXVIVAN_GISTADWPEP1();
                        structPayment.Operation = oTransBank.NumeroOperacion;
                        structPayment.Bank_Status = oTransBank.Estado;

                        // Importe is expected to use '.' as the decimal mark. The dot is swapped
                        // for the current culture's currency decimal separator before
                        // Convert.ToDecimal parses the text with that culture. For example,
                        // '1234.50' under a ',' culture becomes '1234,50' and gives 1234.5.
                        sCurrencySeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                        structPayment.Total = Convert.ToDecimal(oTransBank.Importe.Replace(".", sCurrencySeparator));

                        oDate = Convert.ToDateTime(oTransBank.FechaPago, culture);
                        // The parsed date is written back as yyyyMMdd text for Opdate.
                        transDate = String.Format("{0:yyyyMMdd}", oDate);
                        structPayment.Opdate = transDate;
                        structPaymentTab.Add(structPayment);
                    }
                    //llamar RFC
                    SapProxy.Ixvivan_Gis_Ta_Fin_Epayments_Upda(ref structPaymentTab);

                    //Clase de logon cerrar
                    SapConection.Close();
                }
                // Runs whether or not the SAP logon succeeded, but is skipped if an exception
                // occurs earlier in the try block.
                modGlobal.dbconn.Close();
            }
            catch (Exception ex1)
            {
                System.Console.WriteLine(ex1.Message);
                modFunctions.WriteLog("Error procesarSAP " + ex1.Message);
            }

        }

        /// <summary>
        /// Returns true when a connection is open. An open connection is reused. Otherwise a new
        /// one is built from the sap columns of the parameter recordset, assigned to the proxy and
        /// opened. Client and system number must fit in Int16. Conversion or logon errors are
        /// logged with the full exception text and return false.
        /// </summary>
        public static bool ConnectSAP()
        {

            try
            {
                if (SapConection != null && SapConection.IsOpen)
                {
                    Console.WriteLine("Skipping logon... Already connected!");
                    modFunctions.WriteLog("Skipping logon... Already connected!");

                    return true;
                }
                else
                {
                    SapConection = new SAPConnection(new Destination
                    {
                        AppServerHost = Convert.ToString(modGlobal.recset.Fields["saphostname"].Value),
                        Client = Convert.ToInt16(modGlobal.recset.Fields["sapclient"].Value),
                        SystemNumber = Convert.ToInt16(modGlobal.recset.Fields["sapsystemnumber"].Value),
                        Username = Convert.ToString(modGlobal.recset.Fields["sapuser"].Value),
                        Language = Convert.ToString(modGlobal.recset.Fields["saplanguage"].Value),
                        Password = Convert.ToString(modGlobal.recset.Fields["sappass"].Value)
                    });
                    SapProxy.Connection = SapConection;
                    SapConection.Open();

                    if (SapProxy.Connection.IsOpen)
                    {
                        return true;
                    }
                    else
                    {
                        Console.WriteLine("Failed to connected to SAP!");
                        modFunctions.WriteLog("Failed to connected to SAP!");

                        return false;
                    }
                }
            }
            catch (Exception ex1)
            {
                System.Console.WriteLine("Error ConnectSAP:" + ex1.ToString());

                modFunctions.WriteLog("Error ConnectSAP:" + ex1.ToString());
                return false;
            }
        }


    }
}
