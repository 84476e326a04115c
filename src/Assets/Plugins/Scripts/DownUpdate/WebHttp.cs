/*
 * Wraps blocking HTTP GET and POST calls built on HttpWebRequest, plus background variants that
 * run them through delegate BeginInvoke. HttpGetString does the actual GET and turns any failure
 * into an empty string. HttpGet parses that text with LitJson and yields null on empty or
 * unparsable text, and the async wrappers send null or empty results to errFun. The static
 * constructor installs a certificate check on ServicePointManager before any member is first used,
 * so it is in place for the GET and POST requests alike. The POST methods send UTF-8 bodies as
 * JSON or form data and report the outcome as a bool or as the response text.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Assets.Plugins.Scripts.Comlib;
using LitJson;
using System.Runtime.Remoting.Messaging;

namespace Assets.Plugins.Scripts.DownUpdate
{
    public class WebHttp
    {
        /// <summary>
        /// Runs HttpGet on a thread-pool thread via BeginInvoke and returns at once, so fun or
        /// errFun run on that worker thread, not on Unity's main thread.
        /// </summary>
        public static void AsynHttpGet(string url, Action<JsonData> fun, Action errFun = null)
        {
            Action asynTaskAction = () =>
            {
                JsonData jsonData = HttpGet(url);
                if (jsonData != null)
                {
                    fun(jsonData);
                }
                else
                {
                    if (errFun != null)
                        errFun();
                }
            };
            // The null callback and state mean nothing collects a result here; the outcome reaches
            // the caller only through fun or errFun.
            asynTaskAction.BeginInvoke(null, null);
        }

        /// <summary>
        /// Same threading as AsynHttpGet. errFun runs when HttpGetString gives nothing, its answer to an
        /// empty body or a failed request.
        /// </summary>
        public static void AsynHttpGetString(string url, Action<string> fun, Action errFun = null)
        {
            Action asynTaskAction = () =>
            {
                var str = HttpGetString(url);
                if (!string.IsNullOrEmpty(str))
                {
                    fun(str);
                }
                else
                {
                    if (errFun != null)
                        errFun();
                }
            };
            asynTaskAction.BeginInvoke(null, null);
        }

        /// <summary>
        /// Same threading as AsynHttpGet, but the outcome is handled in an AsyncCallback that
        /// recovers the delegate from the AsyncResult and calls EndInvoke to get HttpGet's value.
        /// </summary>
        public static void AsynHttpGetWin(string url, Action<JsonData> fun, Action errFun = null)
        {
            Func<JsonData> task = () =>
            {
                return HttpGet(url);
            };
            Action<IAsyncResult> callback = asyncResult =>
            {
                if (asyncResult == null)
                {
                    if (errFun != null)
                        errFun();
                }
                else
                {
                    // BeginInvoke hands the callback a
                    // System.Runtime.Remoting.Messaging.AsyncResult whose AsyncDelegate is the
                    // task started below; EndInvoke on it returns that task's JsonData.
                    AsyncResult ar = (AsyncResult) asyncResult;
                    Func<JsonData> asynsDelegate = ar.AsyncDelegate as Func<JsonData>;
                    // If the cast fails, neither fun nor errFun runs.
                    if (asynsDelegate != null)
                    {
                        JsonData jsonData = asynsDelegate.EndInvoke(asyncResult);
                        if (jsonData == null)
                        {
                            if (errFun != null)
                                errFun();
                        }
                        else
                        {
                            fun(jsonData);
                        }
                    }
                }
            };
            // callback.Invoke converts to the AsyncCallback parameter, so the callback runs on the
            // worker thread once HttpGet has finished.
            task.BeginInvoke(callback.Invoke, null);
        }

        /// <summary>
        /// Runs once, before the first use of any WebHttp member. The callback sits on the
        /// process-wide ServicePointManager, so it also applies to other HttpWebRequest calls in
        /// the app.
        /// </summary>
        static WebHttp()
        {
            ServicePointManager.ServerCertificateValidationCallback +=
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;//只接受校验通过的服务器证书
        }

        /// <summary>
        /// Returns parsed JSON or null; null covers a failed request, an empty body, and text that
        /// LitJson cannot parse, because ToObject's exception is caught below.
        /// </summary>
        public static JsonData HttpGet(string url)
        {
            try
            {
                string result = HttpGetString(url);
                // Logs the full URL and the response body at Info level on every call, including
                // failures where result is empty.
                GLog.Info("--->http getUrl:\n" + url + "\n result:\n" + result);
                if (string.IsNullOrEmpty(result)) return null;
                return JsonMapper.ToObject(result);
            }
            catch (Exception e)
            {
                GLog.Warning("http get json error:" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Blocking GET with a 10000 ms timeout and keep-alive off. The body is copied into memory
        /// in 4096-byte chunks and decoded as UTF-8. Any exception is logged and turned into
        /// string.Empty, including the WebException that GetResponse throws for error status codes
        /// or a timeout, so callers cannot tell a failure from an empty 200 reply.
        /// </summary>
        public static string HttpGetString(string url)
        {
            try
            {
                var req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "GET";
                req.KeepAlive = false;
                req.Timeout = 10000;
                MemoryStream ms = new MemoryStream();
                using (HttpWebResponse rep = req.GetResponse() as HttpWebResponse)
                {
                    Stream backstream = rep.GetResponseStream();
                    var arr = new byte[4096];
                    int length;
                    // A null stream ends the loop at once instead of throwing; Read returning 0
                    // marks the end of the body.
                    while ((backstream != null) && (length = backstream.Read(arr, 0, arr.Length)) != 0)
                    {
                        ms.Write(arr, 0, length);
                    }
                    rep.Close();
                }
                req.Abort();
                var resultBytes = ms.ToArray();
                ms.Dispose();
                return System.Text.Encoding.UTF8.GetString(resultBytes);
            }
            catch (Exception e)
            {
                GLog.Warning("http get error:" + e.Message + "\n url:" + url);
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends param as a UTF-8 body and returns true only for a 200 OK reply, without reading
        /// the body. GetResponse already throws for error codes, which the catch maps to false, and
        /// the explicit check also turns other non-error codes such as 201 Created into false.
        /// </summary>
        public static bool HttpPost(string url, string param, bool isJson = true)
        {
            bool success = true;
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "POST";
                req.Timeout = 10000;
                if (isJson)
                {
                    req.ContentType = "application/json; charset=UTF-8";
                }
                else
                {
                    req.ContentType = "application/x-www-form-urlencoded";
                }

                // ContentLength must be the byte count, not the string length: one Chinese
                // character encodes to 3 UTF-8 bytes.
                byte[] postData = UTF8Encoding.UTF8.GetBytes(param);
                req.ContentLength = postData.Length;
                Stream post = req.GetRequestStream();
                post.Write(postData, 0, postData.Length);
                post.Close();

                var resp = req.GetResponse() as HttpWebResponse;

                if (resp.StatusCode != HttpStatusCode.OK)
                {
                    success = false;
                }
                resp.Close();
                req.Abort();
            }
            catch (Exception e)
            {
                GLog.Warning(e.Message + e.StackTrace);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Same request as HttpPost, but returns the UTF-8 decoded response body, with no status
        /// check beyond the exception GetResponse throws for errors. Any failure is logged and
        /// yields string.Empty, the same value as an empty body.
        /// </summary>
        public static string HttpPostReturn(string url, string param, bool isJson = true)
        {
            string res = string.Empty;
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                req.Method = "POST";
                req.Timeout = 10000;
                if (isJson)
                {
                    req.ContentType = "application/json; charset=UTF-8";
                }
                else
                {
                    req.ContentType = "application/x-www-form-urlencoded";
                }

                byte[] postData = UTF8Encoding.UTF8.GetBytes(param);
                req.ContentLength = postData.Length;
                Stream post = req.GetRequestStream();
                post.Write(postData, 0, postData.Length);
                post.Close();
                MemoryStream ms = new MemoryStream();
                using (HttpWebResponse rep = req.GetResponse() as HttpWebResponse)
                {
                    Stream backstream = rep.GetResponseStream();
                    var arr = new byte[4096];
                    int length;
                    while ((backstream != null) && (length = backstream.Read(arr, 0, arr.Length)) != 0)
                    {
                        ms.Write(arr, 0, length);
                    }
                    rep.Close();
                }
                req.Abort();
                res = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                ms.Dispose();
            }
            catch (Exception e)
            {
                GLog.Warning(e.Message + e.StackTrace);
            }
            return res;
        }
    }
}
