/*
 * Sends JSON requests to a web service without blocking the caller and reports the outcome through
 * callbacks. Get, Post, Put and Delete all pass through Invoke. Invoke serializes the optional
 * dictionary with fastJSON, runs the HttpWebRequest inside AsynHelper.AsynDo's work delegate and
 * fills one HttpResponseData. AsynDo's second delegate then passes that same object to
 * finishCallBack. InvokeFile follows the same path for an octet-stream upload that adds
 * authorization and user token headers, and every request uses the timeout stored in
 * HttpRequestTimeOut.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;

using fastJSON;
using DalviTra;


public static class HttpRquestHelper
{
    /// <summary>
    /// Result passed to both callbacks. Code starts as RequestTimeout and changes only once a
    /// response object is obtained. Data stays empty unless a 200 body was read, and Message holds
    /// the exception text on failure.
    /// </summary>
    public class HttpResponseData
    {
        public HttpStatusCode Code { get; set; }
        public String Data { get; set; }
        public String Message { get; set; }
    }

    /// <summary>
    /// Applied to HttpWebRequest.Timeout in milliseconds; since it is a mutable static, a change
    /// affects every request created afterwards.
    /// </summary>
    public static int HttpRequestTimeOut = 5000;//5s

    public static void Get(string url, Action<HttpResponseData> finishCallBack, Action<HttpResponseData> failCallBack = null)
    {
        Invoke("GET", url, finishCallBack, failCallBack, null);
    }

    public static void Post(String url, Action<HttpResponseData> finishCallBack, Action<HttpResponseData> failCallBack = null, Dictionary<string, object> data = null)
    {
        Invoke("POST", url, finishCallBack, failCallBack, data);
    }

    public static void Put(String url, Action<HttpResponseData> finishCallBack, Action<HttpResponseData> failCallBack = null, Dictionary<string, object> data = null)
    {
        Invoke("PUT", url, finishCallBack, failCallBack, data);
    }

    public static void Delete(String url, Action<HttpResponseData> finishCallBack, Action<HttpResponseData> failCallBack = null, Dictionary<string, object> data = null)
    {
        Invoke("DELETE", url, finishCallBack, failCallBack, data);
    }

    /// <summary>
    /// finishCallBack is called without a null check, so callers must always supply it. It also
    /// receives the response after failCallBack has already run, so it should inspect Code and
    /// Message rather than assume success.
    /// </summary>
    private static void Invoke(String Method, string url, Action<HttpResponseData> finishCallBack, Action<HttpResponseData> failCallBack = null, Dictionary<string, object> paramDic = null)
    {
        var Response = new HttpResponseData()
        {

            Code = HttpStatusCode.RequestTimeout,
            Data = string.Empty,
            Message = string.Empty
        };
      
        AsynHelper.AsynDo(() => {

            try
            {
                String parameter = String.Empty;
                if (paramDic != null)
                {
                    parameter = JSON.ToJSON(paramDic);
                }


                // With no dictionary the body is zero bytes, so ContentLength is 0 and the request
                // stream is never opened, which is what GET requests depend on.
                Byte[] data = Encoding.UTF8.GetBytes(parameter);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
                request.Method = Method;
                // Sends the body at once instead of first waiting for a 100-Continue reply from
                // the server.
                request.ServicePoint.Expect100Continue = false;
                request.Timeout = HttpRequestTimeOut; //5s
                request.ContentType = "application/json";
                request.ContentLength = data.Length;
                if (data.Length != 0)
                {
                    using (Stream reqStream = request.GetRequestStream())
                    {
                        reqStream.Write(data, 0, data.Length);
                    }
                }

                using (HttpWebResponse resp = (HttpWebResponse)request.GetResponse())
                {
                    Response.Code = resp.StatusCode;
                    // HttpWebRequest throws WebException for 4xx and 5xx statuses, so this branch
                    // only sees other non-200 codes such as 201 or 204. Those are reported as
                    // failures with empty Data.
                    if (resp.StatusCode != HttpStatusCode.OK)
                    {
                        failCallBack?.Invoke(Response);
                        return;
                    }
                    using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    {
                        Response.Data = sr.ReadToEnd();
                    }
                }

            }
            catch (Exception e)
            {
                // Error statuses arrive here as a WebException before Response.Code is assigned. A
                // 404 is therefore reported with Code still RequestTimeout and the status text
                // only in Message. The error response is closed so its connection is released.
                (e as WebException)?.Response?.Close();
                Response.Message = e.Message;
                failCallBack?.Invoke(Response);
                LogHelper.Log(e.Message);
            }

        }, () => {

            finishCallBack(Response);

        });

    }

    /// <summary>
    /// Differs from Invoke in its content type, its extra headers, and an inner WebException
    /// handler that recovers the server's real status code.
    /// </summary>
    private static void InvokeFile(String Method, string url, Action<HttpResponseData> finishCallBack, Action<HttpResponseData> failCallBack = null, Dictionary<string, object> paramDic = null)
    {
        var Response = new HttpResponseData()
        {

            Code = HttpStatusCode.RequestTimeout,
            Data = string.Empty,
            Message = string.Empty
        };

        AsynHelper.AsynDo(() => {

            try
            {
                String parameter = String.Empty;
                if (paramDic != null)
                {
                    parameter = JSON.ToJSON(paramDic);
                }


                Byte[] data = Encoding.UTF8.GetBytes(parameter);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
                request.Method = Method;
                request.ServicePoint.Expect100Continue = false;
                request.Timeout = HttpRequestTimeOut; //5s
                request.ContentType = "application/octet-stream";
                request.Headers["Authorization"] = "<AUTHORIZATION_TOKEN>";
                request.Headers["Scope"] = "<SCOPE>";
                request.Headers["compress_type"] = "0";
                request.Headers["file_type"] = "0";
                // Sends an empty token when the user has none.
                request.Headers["token"] = UserInfo.Token != null ? UserInfo.Token.access_token : "";
                request.ContentLength = data.Length;
                if (data.Length != 0)
                {
                    using (Stream reqStream = request.GetRequestStream())
                    {
                        reqStream.Write(data, 0, data.Length);
                    }
                }

                HttpWebResponse resp = null;
                try
                {
                    using (resp = (HttpWebResponse)request.GetResponse())
                    {
                        Response.Code = resp.StatusCode;
                        if (resp.StatusCode != HttpStatusCode.OK)
                        {
                            failCallBack?.Invoke(Response);
                            return;
                        }
                        using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                        {
                            Response.Data = sr.ReadToEnd();
                        }
                    }
                }
                catch (WebException ex)
                {
                    // For an error status the response is taken from the exception, so Code shows
                    // the server's actual status, for example 401, while Message stays empty. With
                    // no response (a timeout or no connection) the outer catch reports the error.
                    if (ex.Response == null)
                        throw;
                    using (resp = (HttpWebResponse)ex.Response)
                    {
                        Response.Code = resp.StatusCode;
                        failCallBack?.Invoke(Response);
                    }
                }


            }
            catch (Exception e)
            {
                Response.Message = e.Message;
                failCallBack?.Invoke(Response);
                LogHelper.Log(e.Message);
            }

        }, () => {

            finishCallBack(Response);

        });

    }
}
