using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Interbanking.Tests
{
    // Runs against the MariaDB and the Interbanking web service stand-in that stubs/start prepared.
    public class InterbankingTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one and the Log()
        /// assertions see only that test's entries.
        /// </summary>
        public InterbankingTests()
        {
            // Runs before the first Sql call, which opens its connection with
            // modGlobal.conectionString.
            Assert.True(modGlobal.LoadParameters());
            Sql("DELETE FROM log");
        }

        /// <summary>
        /// Opens a fresh connection for each statement and closes it before returning. The static
        /// recordset has already read every row, so callers can still read Fields. Statements
        /// without rows, such as UPDATE or DELETE, give an empty recordset.
        /// </summary>
        private static ADODB.Recordset Sql(string sql)
        {
            ADODB.Connection conn = new ADODB.Connection();
            conn.ConnectionString = modGlobal.conectionString;
            conn.Open();
            ADODB.Recordset recset = new ADODB.Recordset();
            recset.Open(sql, conn, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);
            conn.Close();
            return recset;
        }

        /// <summary>
        /// GROUP_CONCAT joins all log rows into one string, which is split back on '|'. On an empty
        /// table it yields NULL, which Convert.ToString turns into "", so the result is a single
        /// empty entry rather than an empty array.
        /// </summary>
        private static string[] Log()
        {
            return Convert.ToString(Sql("SELECT GROUP_CONCAT(log SEPARATOR '|') AS log FROM log").Fields["log"].Value).Split('|');
        }

        /// <summary>
        /// Swaps Console.Out for a StringWriter while action runs. The finally block restores the
        /// previous writer even when an assertion inside throws.
        /// </summary>
        private static string Output(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void EncryptedPasswordDecryptsToItself()
        {
            string cipher = EncDec.Encrypt("ib-local-2026");
            Assert.NotEqual("ib-local-2026", cipher);
            Assert.Equal("ib-local-2026", EncDec.Decrypt(cipher));
        }

        [Fact]
        public void BatchRunSendsThePaymentsFromTheProcessDateToSap()
        {
            string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fecproc_yyyymmdd.ini");
            File.WriteAllText(ini, "20260305\r\n");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Interbanking.exe") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // MONO_IOMAP=all lets Mono resolve Windows-style paths, with backslashes and differing
            // letter case, that the program may use.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process run = Process.Start(start))
            {
                string output = run.StandardOutput.ReadToEnd();
                run.WaitForExit();
                Assert.Equal(0, run.ExitCode);
                // Only the first token of each printed row, the Operation field, is compared, in
                // order. Bank_Status, Total and Opdate are not checked here.
                Assert.Equal(new[] { "Operation=100002", "Operation=100003" },
                    output.Split('\n').Where(line => line.StartsWith("Operation=")).Select(line => line.Split(' ')[0]));
            }
            // After a successful run the ini file is left empty.
            Assert.Equal("", File.ReadAllText(ini).Trim());
            // The log must hold exactly these four messages in this order, so any added error
            // entry fails the test.
            Assert.Equal(new[] { "Internet Session started", "XML downloaded", "Load Xml OK !", "Info sent to SAP !" }, Log());
        }

        [Fact]
        public void LoadParametersFailsAndLogsWithoutAnActiveRow()
        {
            // Sets every params row inactive. The finally block sets every row back to 'A', so the
            // test assumes all rows were active before.
            Sql("UPDATE params SET estado = 'I'");
            try
            {
                Assert.False(modGlobal.LoadParameters());
            }
            finally
            {
                Sql("UPDATE params SET estado = 'A'");
            }
            // Single requires exactly one log entry, the error.
            Assert.StartsWith("Error LoadParameters", Log().Single());
        }

        [Fact]
        public void WriteLogStoresTheMessageAsWritten()
        {
            // The apostrophe would end an SQL string literal if pasted into a statement as is; the
            // test requires it stored unchanged.
            modFunctions.WriteLog("Pago de O'Brien");
            Assert.Equal(new[] { "Pago de O'Brien" }, Log());
        }

        [Fact]
        public void TratarResultadoSendsEachTransactionStatusToSap()
        {
            // Placeholders: {0} operation number, {1} FechaPago as dd/MM/yyyy, {2} amount with a
            // '.' separator, {3} bank state.
            string transaction = "<TransactionStatus><ClienteCUIT>30500010912</ClienteCUIT><NumeroOperacion>{0}</NumeroOperacion>"
                + "<NumeroOperacionIB>IB-1</NumeroOperacionIB><NumeroInterno>1</NumeroInterno><NumeroCuentaRecaudacion>017000154</NumeroCuentaRecaudacion>"
                + "<FechaPago>{1}</FechaPago><Importe>{2}</Importe><Estado>{3}</Estado><MotivoRechazo /><Observaciones /></TransactionStatus>";
            string report = "<TransactionStatusReport>" + string.Format(transaction, "200001", "05/03/2026", "1500.50", "ACREDITADO")
                + string.Format(transaction, "200002", "28/02/2026", "20", "RECHAZADO") + "</TransactionStatusReport>";
            // in Argentina the decimal separator is a comma
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The expected Total=1500.50 below shows that the amount must be read without
            // depending on this thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("es-AR");
            string output;
            try
            {
                output = Output(() => Assert.True(frmMain.TratarResultado(report)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal(new[] { "IXVIVAN_GIS_TA_FIN_EPAYMENTS_UPDA",
                "Operation=200001 Bank_Status=ACREDITADO Total=1500.50 Opdate=20260305",
                "Operation=200002 Bank_Status=RECHAZADO Total=20 Opdate=20260228" }, output.Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void TratarResultadoLogsTheBanksErrorAndSendsNothing()
        {
            string output = Output(() => Assert.False(frmMain.TratarResultado(
                "<TransactionStatusReport><Error><Codigo>401</Codigo><Mensaje>Clave invalida</Mensaje></Error></TransactionStatusReport>")));
            // No SAP function name may be printed when the report holds an Error.
            Assert.DoesNotContain("IXVIVAN", output);
            // The logged message combines Codigo and Mensaje as "Codigo - Mensaje".
            Assert.Contains("Error TratarResultado: 401 - Clave invalida", Log());
        }

        [Fact]
        public void ConnectSapFailsAndLogsWithoutAHost()
        {
            // Saves the host from the recset loaded in the constructor. LoadParameters must run
            // again after blanking it so that ConnectSAP sees the empty value.
            string host = Convert.ToString(modGlobal.recset.Fields["saphostname"].Value);
            Sql("UPDATE params SET saphostname = ''");
            try
            {
                Assert.True(modGlobal.LoadParameters());
                Assert.False(modSAP.ConnectSAP());
            }
            finally
            {
                Sql("UPDATE params SET saphostname = '" + host + "'");
            }
            // The failed logon must leave exactly one log entry.
            Assert.StartsWith("Error ConnectSAP", Log().Single());
        }

        [Fact]
        public void SendFilePostUploadsTheFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "pagos.txt");
            File.WriteAllText(file, "100001;1500.50\r\n100002;23000.00\r\n");
            string result = null;
            // Each row of the form array pairs a field name with its value. result is filled by
            // reference with the server's reply.
            Assert.True(modSendFilePost.SendFilePost(modGlobal.param_web, new string[,] { { "comunidad", "EMPRESA01" } }, file, ref result));
            Assert.Equal("Received pagos.txt, " + new FileInfo(file).Length + " bytes", result);
        }
    }
}
