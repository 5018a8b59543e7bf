/*
 * Sends blocking HTTP GET and POST requests and returns the response body as a string. Both
 * methods build an HttpWebRequest, read the whole response stream with a StreamReader, and catch
 * every exception, which they hand to Logger.LogException and then return null.
 */
using System;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;

using System.Text;

using Cylerio.CommonLibrary.Logging;

namespace Cylerio.CommonLibrary.Networking
{
    [ComVisibleAttribute(false)]
    public static class WebRequestHelper
    {
        public static string HttpGetRequest(string requestUriString)
        {
            // Remains null if request creation, sending or reading throws, so callers must check
            // for null.
            string responseContent = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUriString);
                request.Method = "GET";
                using (WebResponse response = request.GetResponse())
                {
                    StreamReader strmReader = new StreamReader(response.GetResponseStream());
                    responseContent = Convert.ToString(strmReader.ReadToEnd());
                    strmReader.Close();
                    response.Close();
                }
                
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return responseContent;
        }

        public static string HttpPostRequest(string requestUriString, string contentString)
        {
            string responseContent = null;
            try
            {
                // Encoding happens before ContentLength is set, so the header counts bytes rather
                // than characters; for example, "é" gives 2 bytes.
                Byte[] contentBytes = System.Text.Encoding.UTF8.GetBytes(contentString);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUriString);
                request.KeepAlive = false;
                request.Method = "POST";
                request.ContentType = "text/xml";
                request.ContentLength = contentBytes.Length;
                // The timeout is in milliseconds, so 10000 means 10 seconds; the GET method keeps
                // the default timeout.
                request.Timeout = 10000;
                Stream strm = request.GetRequestStream();
                strm.Write(contentBytes, 0, contentBytes.Length);
                strm.Close();

                WebResponse response = request.GetResponse();
                StreamReader strmReader = new StreamReader(response.GetResponseStream());
                responseContent = Convert.ToString(strmReader.ReadToEnd());
                strmReader.Close();
                response.Close();

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return responseContent;
        }

    }
}
