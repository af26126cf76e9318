/*
 * Runs the whole job from the form's Load event and then closes the form. It first loads
 * parameters from the database, then posts a url-encoded request to the configured web address,
 * parses the XML status report that comes back, and hands the parsed transactions to the SAP
 * upload. The request credentials come from the parameter recordset that modGlobal.LoadParameters
 * leaves open, so that call must succeed before bajarInfoWeb runs. Each step writes its progress
 * or its error to the database log.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;

using SAP.Connector;

namespace Interbanking
{
    public partial class frmMain : Form
    {
        public frmMain()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Close runs on both paths, so the application ends once loading finishes. If the
        /// parameters fail to load, nothing is downloaded.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {

            if (!modGlobal.LoadParameters())
            {
                Close();
                return;
            }
            bajarInfoWeb();
            Close();
        }
        /// <summary>
        /// No file path is passed, so SendFilePost takes its url-encoded branch. The response is
        /// parsed only when the post succeeds, and the SAP message is logged only when parsing
        /// returns true.
        /// </summary>
        private void bajarInfoWeb()
        {
            string xml_result = null;
            string[,] postVar = new string[10, 2];

            postVar[0, 0] = "pais";
            postVar[0, 1] = "-2";//lectura de Web-> en todos los paises.         
            postVar[1, 0] = "comunidad";
            // These values are read from the current row of the recordset opened by
            // LoadParameters, so that recordset must still be open and positioned on that row.
            postVar[1, 1] = Convert.ToString(modGlobal.recset.Fields["comunidad"].Value);
            postVar[2, 0] = "clave";
            postVar[2, 1] = Convert.ToString(modGlobal.recset.Fields["comPassword"].Value);
            postVar[3, 0] = "nombre_usuario";
            postVar[3, 1] = Convert.ToString(modGlobal.recset.Fields["comUser"].Value);
            postVar[4, 0] = "cuil";
            postVar[4, 1] = Convert.ToString(modGlobal.recset.Fields["comCuil"].Value);
            postVar[5, 0] = "fechaDesde";
            postVar[5, 1] = obtenerFechaproceso();
            postVar[6, 0] = "MOVENEXT";
            postVar[6, 1] = "MoveNext";
            postVar[7, 0] = "CONTRACT";
            postVar[7, 1] = "-1";
            postVar[8, 0] = "ZIP";
            postVar[8, 1] = "94025";
            postVar[9, 0] = "STATE";
            postVar[9, 1] = "CA";

            //write log
            modFunctions.WriteLog("Internet Session started");

            // xml_result is filled only when the post succeeds. On failure, SendFilePost has
            // already logged the reason.
            if (modSendFilePost.SendFilePost(modGlobal.param_web, postVar, null, ref xml_result))
            {
                //write log
                modFunctions.WriteLog("XML downloaded");

                if (TratarResultado(xml_result))
                {
                    //write log
                    modFunctions.WriteLog("Info sent to SAP !");
                }
            }
        }

        /// <summary>
        /// Returns the start date as dd/MM/yyyy. If the file is missing, it is created empty and
        /// today is used. A blank first line also gives today. Any other first line is used as the
        /// date and the file is emptied, so a stored date applies to one run only.
        /// </summary>
        private string obtenerFechaproceso()
        {
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "\\fecproc_yyyymmdd.ini";
            string mFecha;
            if (!File.Exists(filePath))
            {
                mFecha = String.Format("{0:yyyyMMdd}", System.DateTime.Today);
                StreamWriter sw = File.CreateText(filePath);
                sw.WriteLine("");
                sw.Close();
            }
            else
            {
                StreamReader sr = File.OpenText(filePath);
                String sLine;
                if ((sLine = sr.ReadLine()) == null)
                    sLine = "";
                sr.Close();

                if (sLine.Trim() == "")
                {
                    mFecha = String.Format("{0:yyyyMMdd}", System.DateTime.Today);
                }
                else
                {
                    mFecha = sLine;
                    StreamWriter sw = File.CreateText(filePath);
                    sw.WriteLine("");
                    sw.Close();
                }

            }
            // Reorders positions 6-7, 4-5 and 0-3 of a yyyyMMdd text into day/month/year. A line
            // shorter than eight characters makes Substring throw.
            mFecha = mFecha.Substring(6, 2) + "/" + mFecha.Substring(4, 2) + "/" + mFecha.Substring(0, 4);
            return mFecha;

        }
        /// <summary>
        /// Returns true once the parsed list has been passed to procesarSAP, including when that
        /// list is empty. Only the first TransactionStatusReport is read. Each TransactionStatus
        /// inside it becomes one ty_res, filled from the inner text of the first matching child
        /// element. Any exception is logged and gives false.
        /// </summary>
        public static bool TratarResultado(String l_resultado)
        {

            XmlDocument xmldoc = new XmlDocument();
            modGlobal.ty_res ty_b = new modGlobal.ty_res(null);
            List<modGlobal.ty_res> listResTrans = new List<modGlobal.ty_res>();

            try
            {
                // LoadXml rejects whitespace before an XML declaration, so leading whitespace is
                // trimmed first.
                xmldoc.LoadXml(l_resultado.TrimStart(null));
                modFunctions.WriteLog("Load Xml OK !");

                XmlNodeList TransactionStatusReportList = xmldoc.GetElementsByTagName("TransactionStatusReport");
                if (TransactionStatusReportList.Count > 0)
                {
                    XmlNodeList TransactionStatusList = ((XmlElement)TransactionStatusReportList[0]).GetElementsByTagName("TransactionStatus");

                    foreach (XmlElement TransactionStatus in TransactionStatusList)
                    {
                        ty_b = new modGlobal.ty_res(null);
                        XmlNodeList TransactionStatusElemList;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("ClienteCUIT");
                        // The XmlNodeList indexer returns null for a missing element, so a
                        // TransactionStatus that lacks any of these children makes InnerText
                        // throw. The whole result is then rejected.
                        ty_b.ClienteCUIT = TransactionStatusElemList[0].InnerText;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("Estado");
                        ty_b.Estado = TransactionStatusElemList[0].InnerText;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("FechaPago");
                        ty_b.FechaPago = TransactionStatusElemList[0].InnerText;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("Importe");
                        ty_b.Importe = TransactionStatusElemList[0].InnerText;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("MotivoRechazo");
                        ty_b.MotivoRechazo = TransactionStatusElemList[0].InnerText;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("NumeroCuentaRecaudacion");
                        ty_b.NumeroCuentaRecaudacion = TransactionStatusElemList[0].InnerText;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("NumeroInterno");
                        ty_b.NumeroInterno = TransactionStatusElemList[0].InnerText;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("NumeroOperacion");
                        ty_b.NumeroOperacion = TransactionStatusElemList[0].InnerText;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("NumeroOperacionIB");
                        ty_b.NumeroOperacionIB = TransactionStatusElemList[0].InnerText;

                        TransactionStatusElemList = TransactionStatus.GetElementsByTagName("Observaciones");
                        ty_b.Observaciones = TransactionStatusElemList[0].InnerText;

                        listResTrans.Add(ty_b);

                    }

                    // An Error element is checked for only when there are no statuses. Its Codigo
                    // and Mensaje are logged as "code - message". A report with neither statuses
                    // nor errors sends an empty list.
                    if (TransactionStatusList.Count == 0)
                    {
                        XmlNodeList ErroresList = ((XmlElement)TransactionStatusReportList[0]).GetElementsByTagName("Error");
                        if (ErroresList.Count > 0)
                        {
                            string mCodigo = ((XmlElement)ErroresList[0]).GetElementsByTagName("Codigo")[0].InnerText;
                            mCodigo = mCodigo + " - ";

                            XmlNodeList MensajeList = ((XmlElement)ErroresList[0]).GetElementsByTagName("Mensaje");
                            mCodigo = mCodigo + MensajeList[0].InnerText;

                            //write log
                            modFunctions.WriteLog("Error TratarResultado: " + mCodigo);

                            return false;
                        }

                    }
                }
                //save bank transaction in SAP
                modSAP.procesarSAP(listResTrans);
                // procesarSAP logs and swallows its own exceptions, so true does not prove the SAP
                // update happened.
                return true;
            }
            catch (Exception ex1)
            {
                System.Console.WriteLine(ex1.Message);

                //write log
                modFunctions.WriteLog("Error TratarResultado: " + ex1.Message);

                return false;
            }
        }
        
    }
}
