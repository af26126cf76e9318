/*
 * Wraps one SAP function call: the table passed by reference is sent to SAPInvoke as its only
 * parameter, and the first returned object replaces it, so the caller's variable afterwards holds
 * the table that comes back.
 */
using System.Collections.Generic;
using SAP.Connector;

namespace ProxyInterbanking
{
    // Proxy for the RFC function module IXVIVAN_GIS_TA_FIN_EPAYMENTS_UPDA
    public class SAPProxy : SAPClient
    {
        public void Ixvivan_Gis_Ta_Fin_Epayments_Upda(ref IXVIVAN_GISTADWPEP1Table Epayments)
        {
            object[] results = SAPInvoke("IXVIVAN_GIS_TA_FIN_EPAYMENTS_UPDA", new object[] { Epayments });
            Epayments = (IXVIVAN_GISTADWPEP1Table)results[0];
        }
    }
    public class IXVIVAN_GISTADWPEP1
    {
        public string Operation;
        public string Bank_Status;
        public decimal Total;
        public string Opdate;
    }
    public class IXVIVAN_GISTADWPEP1Table : List<IXVIVAN_GISTADWPEP1>
    {
    }
}
