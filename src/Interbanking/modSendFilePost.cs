/*
 * Sends an HTTP POST to the configured URL and hands the response text back through a ref
 * parameter. Without a file path, the postVar rows are joined into a url-encoded body. With a
 * path, Postear builds a multipart body from the rows, the file's text and a submit field. The
 * request forces TLS 1.2, goes through a proxy when one is configured, attaches a client
 * certificate file from the application folder, and accepts the server certificate only when there
 * are no SSL policy errors. Success returns true; every failure is logged and returns false.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Interbanking
{
    class modSendFilePost
    {
        
        /// <summary>
        /// After a WebException, result keeps its previous value. Any other exception sets it to an
        /// empty string.
        /// </summary>
        public static bool SendFilePost(modGlobal.ty_parm_web param_web, string[,] postVar, string pathFile, ref string result)
        {
            string postData = string.Empty;
            
            WebResponse response = null;
            
            string header = string.Empty;
            
            try
            {
                if (pathFile != null)
                {
                    Postear(ref postData, ref header, pathFile, postVar);
                }
                else
                {
                    header = "application/x-www-form-urlencoded";

                    // Rows are joined as name=value pairs separated by '&' without URL encoding.
                    // For example, rows a/1 and b/2 give "a=1&b=2".
                    for (int rw = 0; rw <= postVar.GetUpperBound(0); rw++)
                    {
                        if (postData == string.Empty)
                        {
                            postData = postVar[rw, 0] + "=" + postVar[rw, 1];
                        }
                        else
                        {
                            postData = postData + "&" + postVar[rw, 0] + "=" + postVar[rw, 1];
                        }
                    }
                }
                    
                    // This setting is static and affects every request in the process.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    
                    HttpWebRequest postReq = (HttpWebRequest)WebRequest.Create(param_web.Url);
                    
                    postReq.Method = "POST";

                    //Proxy
                    if (param_web.proxyUrl != string.Empty)
                    {
                        // Default credentials are used unless a proxy user is configured, in which
                        // case explicit credentials replace them.
                        WebProxy proxy = new WebProxy(param_web.proxyUrl);
                        proxy.UseDefaultCredentials = true;
                        if (param_web.proxyUser != string.Empty)
                        {
                            proxy.Credentials = new NetworkCredential(param_web.proxyUser, param_web.proxyPass);
                        }
                        
                        postReq.Proxy = proxy;
                    }
                    //Carga el certificado
                    var x509Cert = new X509Certificate2(System.AppDomain.CurrentDomain.BaseDirectory + "\\interb.cer");
                
                    // The certificate file interb.cer must sit next to the executable. A missing
                    // file throws, and the general catch handles it.
                    postReq.ClientCertificates.Add(x509Cert);


                    //validacion del certificado ssl
                    
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new 
                            System.Net.Security.RemoteCertificateValidationCallback(MyCertHandler);

                    postReq.Headers.Add("Pragma", "no-cache");
                    postReq.ContentType = header;

                    postReq.KeepAlive = true;
                    // The timeout is in milliseconds: 300000 means five minutes.
                    postReq.Timeout = 300000;

                    // ContentLength is taken from the UTF-8 byte count rather than the string
                    // length, so multi-byte characters are counted correctly.
                    byte[] dataToPost = (new UTF8Encoding()).GetBytes(postData);

                    postReq.ContentLength = dataToPost.Length;

                    Stream newStream = postReq.GetRequestStream();

                    newStream.Write(dataToPost, 0, dataToPost.Length);

                    newStream.Close();

                    // GetResponse throws WebException on error status codes, which lands in the
                    // first catch.
                    response = postReq.GetResponse();

                    Stream stream = response.GetResponseStream();
                    Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                    StreamReader readStream = new StreamReader(stream, encode);

                    result = readStream.ReadToEnd();

                    response.Close();
                    postReq = null;
                    return true;
               

            }
            catch (WebException ex)
            {
                System.Console.WriteLine(ex.Status + ex.Message);
                modFunctions.WriteLog("Error SendFilePost " + pathFile + ". " + ex.Status.ToString() + " " + ex.Message);
                // An error body sent by the server is read and logged as well. An unknown length
                // is -1, so only an explicit zero skips this.
                if (ex.Response != null && ex.Response.ContentLength != 0)
                {
                    using (Stream stream1 = ex.Response.GetResponseStream())
                    {
                        using (StreamReader sRead = new StreamReader(stream1))
                        {
                            string responseBody = sRead.ReadToEnd();
                            System.Console.WriteLine(responseBody);
                            modFunctions.WriteLog("Error SendFilePost " + pathFile + ". " + responseBody);
                        }
                    }
                }

                return false;
            }
            catch (System.Exception ex1)
            {
                result = "";
                System.Console.WriteLine(ex1.Message);
                modFunctions.WriteLog("Error SendFilePost " + pathFile + ". " + ex1.Message);
                return false;
            }
        }
        /// <summary>
        /// Installed as the process-wide ServerCertificateValidationCallback. It accepts a server
        /// certificate only when no SSL policy error is reported.
        /// </summary>
        private static bool MyCertHandler(object sender, X509Certificate certificate, X509Chain chain, 
                        System.Net.Security.SslPolicyErrors error)
        {

            return error == System.Net.Security.SslPolicyErrors.None;

        }
        /// <summary>
        /// Builds a multipart/form-data body: one part per postVar row, then a part named file that
        /// carries the file's text as text/plain, then a submit part, and finally the closing
        /// boundary followed by "--". The boundary is a run of dashes plus the current tick count
        /// in hex, so it changes between calls. It is returned to the caller inside the content
        /// type through p_header.
        /// </summary>
        public static void Postear(ref string p_postdata, ref string p_header, string pathFile, string[,] postVar)
        {
            string boundary = string.Empty;
            
            string postdata = string.Empty;

            string resultado = string.Empty;
            

            boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            
            postdata = "";

            for (int rw = 0; rw <= postVar.GetUpperBound(0); rw++)
            {


                postdata = postdata + "--" + boundary + ("\r\n");
                postdata = postdata + "Content-Disposition: form-data; name=\"" + postVar[rw, 0] + "\"" + "\r\n";

                // Each part is made of the boundary line, the disposition header, a blank line,
                // the value and a closing CRLF.
                postdata = postdata + "\r\n" + postVar[rw, 1];
                postdata += "\r\n";
            }


            postdata = postdata + "--" + boundary + ("\r\n");

            //agregar el nombre del archivo
            postdata = postdata + "Content-Disposition: form-data; name=\"file\"; filename=\"" + pathFile + "\"" + "\r\n";
            postdata += "Content-Type: text/plain\r\n";


            // ReadAllText decodes the file as UTF-8 unless a byte order mark says otherwise. The
            // text goes into the body unchanged, and SendFilePost later encodes the whole body as
            // UTF-8.
            resultado = File.ReadAllText(pathFile);

            postdata = postdata + "\r\n" + resultado + "\r\n";

            postdata = postdata + "--" + boundary + ("\r\n");

            postdata += "Content-Disposition: form-data; name=\"submit\"\r\n";
            postdata += "\r\nEnviar";

            postdata = postdata + "\r\n--" + boundary + "--\r\n";
           
            p_header = "multipart/form-data; boundary=" + boundary;
            p_postdata = postdata;

           
        }
    }
}
