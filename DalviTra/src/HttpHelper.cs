/*
 * Sends JSON POST and GET requests to the backend and downloads files into local caches, with
 * every user callback marshalled onto the WPF dispatcher. Post fills in the business, subject and
 * edition ids and serializes the dictionary. It then builds a RequestModel, which carries the
 * request, body and callbacks through BeginGetRequestStream, ReadCallback and GetResponseString. A
 * POST reply is parsed as a ResponseModel envelope, and its code selects success, a mapped error
 * message, or a login dialog that resends the same body once the login succeeds.
 * HttpDownloadHelper names files by the MD5 of their URL and serves them from the temp or
 * presentation folder when they exist. Otherwise it downloads through HttpHelper.Download and
 * writes a temporary file before moving it into place.
 */
using DalviTra;
using fastJSON;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

/// <summary>
/// http网络请求帮助类
/// </summary>
public class HttpHelper
    {
    //connectionDescription中的标志
    private const int INTERNET_CONNECTION_MODEM = 1;
    /// <summary>
    /// Bit flags tested against the value InternetGetConnectedState writes into its dwFlag
    /// argument.
    /// </summary>
    private const int INTERNET_CONNECTION_LAN = 2;

    //检测是否有网络
    [DllImport("winInet.dll")]
    private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

    /// <summary>
    /// 检测网络连通性
    /// </summary>
    public static bool IfNetworkReachable()
        {
        // Receives the connection flags; it is only read when the call reports a connection.
        int connectionFlags = 0;
        if (InternetGetConnectedState(ref connectionFlags, 0))
            {
            // A connection counts as reachable only through the modem or LAN bit; a connection
            // reporting neither bit returns false even though the API said connected.
            if ((connectionFlags & INTERNET_CONNECTION_MODEM) != 0)
                {
                LogHelper.Log("LocalConnectionStatus--采用调制解调器上网。");
                return true;
                }
            else if ((connectionFlags & INTERNET_CONNECTION_LAN) != 0)
                {
                LogHelper.Log("LocalConnectionStatus--采用网卡上网。");
                return true;
                }
            else
                {
                return false;
                }
            }
        else
            {
            LogHelper.Log("未联网");
            return false;
            }
        }

    /// <summary>
    /// 发起网络请求
    /// </summary>
    /// <param name="paramDic"></param>
    public static void Post(Dictionary<string, object> paramDic)
        {
        // Fire-and-forget form: no callbacks and no error tip.
        Post(paramDic, null, false);
        }

    /// <summary>
    /// 发起网络请求
    /// </summary>
    /// <param name="paramDic"></param>
    public static void Post(Dictionary<string, object> paramDic, Action<string, ResponseModel> success, bool ifErrorAlert = true)
        {
        // Errors are swallowed by an empty fail callback, but ifErrorAlert defaults to true here,
        // so the user still sees a tip.
        Post(paramDic, success, (msg, response) => {

            }, ifErrorAlert);
        }

    /// <summary>
    /// 发起网络请求
    /// </summary>
    /// <param name="paramDic"></param>
    public static void Post(Dictionary<string, object> paramDic, Action<string, ResponseModel> success, Action<string> fail, bool ifErrorAlert = false)
        {
        // Adapts a message-only fail callback to the two-argument form; the ResponseModel is
        // dropped.
        Post(paramDic, success, (msg, response) => {
            fail?.Invoke(msg);
            }, ifErrorAlert);
        }

    /// <summary>
    /// 发起网络请求
    /// </summary>
    /// <param name="paramDic"></param>
    public static void Post(Dictionary<string, object> paramDic, Action<string, ResponseModel> success, Action<string, ResponseModel> fail, bool ifErrorAlert = false)
        {
        // Ids the caller already supplied are kept; only missing keys are filled from the current
        // user and subject, and the caller's dictionary is modified in place.
        if (!paramDic.ContainsKey("business_id"))
            {
            // With no logged-in user the business id falls back to 0.
            paramDic["business_id"] = UserInfo.User != null ? UserInfo.User.business_id : 0;
            }
        if (!paramDic.ContainsKey("subject_id"))
            {
            paramDic["subject_id"] = (int)UserInfo.Subject;
            }
        if(!paramDic.ContainsKey("edition_id"))
            {
            // For English the edition id reuses the business id that was just resolved, so a user
            // with business_id 12 sends edition_id 12 whatever their own edition_id is.
            if(UserInfo.Subject == UserSubject.English)
                {
                paramDic["edition_id"] = paramDic["business_id"];
                }
            else
                {
                paramDic["edition_id"] = UserInfo.User != null ? UserInfo.User.edition_id : 0;
                }
            }
        // The "url" entry stays in the dictionary, so it is serialized into the JSON body along
        // with the parameters; a missing "url" gives a null URL and CreateRequest then throws on
        // the calling thread.
        PostData(paramDic["url"] as string, JSON.ToJsonWithUnEscaped(paramDic), success, fail, ifErrorAlert);
        }

    /// <summary>
    /// Entry point for a body that is already serialized; the relogin path in GetResponseString
    /// calls it again with the stored postData.
    /// </summary>
    public static void PostData(string url, string postData,Action<string, ResponseModel> success, Action<string, ResponseModel> fail, bool ifErrorAlert)
        {
        RequestModel requestModel = new RequestModel();
        requestModel.ifErrorAlert = ifErrorAlert;
        requestModel.url = url;
        requestModel.postData = postData;
        // ContentLength must count encoded bytes rather than characters: a body containing one
        // Chinese character is 3 UTF-8 bytes for that character.
        requestModel.postBytes = System.Text.Encoding.UTF8.GetBytes(requestModel.postData);
        requestModel.successAction = success;
        requestModel.failAction = fail;
        // CreateRequest reads UserInfo.Token at this moment, so a resend after login carries the
        // new token.
        requestModel.request = CreateRequest(requestModel.url, "POST");
        requestModel.request.ContentLength = requestModel.postBytes.Length;
        Post(requestModel);
        }

    /// <summary>
    /// Hands the request to AsynHelper.AsynDo; all per-request state lives in requestModel, so the
    /// new HttpHelper instance only supplies the instance callbacks.
    /// </summary>
    private static void Post(RequestModel requestModel)
        {
        AsynHelper.AsynDo(() => {
            HttpHelper tempHelper = new HttpHelper();
            tempHelper.PostRequest(requestModel);
            }, null);
        }

    /// <summary>
    /// The short Get form always decrypts the body with AES and drops the ResponseModel from the
    /// fail callback.
    /// </summary>
    public static void Get(string url, Action<string, ResponseModel> success, Action<string> fail = null)
        {
        Get(url, true, success,(str, response) => {
            fail?.Invoke(str);
            });
        }

    /// <summary>
    /// GET requests carry no body and no ids; ifAes decides whether GetResponseString decrypts the
    /// reply text.
    /// </summary>
    public static void Get(string url, bool ifAes, Action<string, ResponseModel> success, Action<string, ResponseModel> fail = null)
        {
        RequestModel requestModel = new RequestModel();
        requestModel.url = url;
        requestModel.successAction = success;
        requestModel.failAction = fail;
        requestModel.ifUseAES = ifAes;
        requestModel.request = CreateRequest(requestModel.url, "GET");
        Get(requestModel);
        }

    private static void Get(RequestModel requestModel)
        {
        AsynHelper.AsynDo(() => {
            HttpHelper tempHelper = new HttpHelper();
            tempHelper.GetRequest(requestModel);
            }, null);
        }

    public void GetRequest(RequestModel requestModel)
        {
        // With no body to write, the response goes straight to GetResponseString; the timeout is
        // enforced as in ReadCallback.
        var result = requestModel.request.BeginGetResponse(new AsyncCallback(GetResponseString), requestModel);
        ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), requestModel, requestModel.request.Timeout, true);
        }

    /// <summary>
    /// 发起post请求
    /// </summary>
    /// <param name="requestModel"></param>
    public void PostRequest(RequestModel requestModel)
        {
        // Step one of a POST: obtain the request stream; ReadCallback writes the body and then
        // asks for the response.
        requestModel.request.BeginGetRequestStream(new AsyncCallback(ReadCallback), requestModel);
        }

    /// <summary>
    /// 获取请求流的callback
    /// </summary>
    /// <param name="asynchronousResult"></param>
    private void ReadCallback(IAsyncResult asynchronousResult)
        {
        try
            {
            RequestModel requestModel = asynchronousResult.AsyncState as RequestModel;

            using (Stream postStream = requestModel.request.EndGetRequestStream(asynchronousResult))
                {
                postStream.Write(requestModel.postBytes, 0, requestModel.postBytes.Length);
                postStream.Close();
                }
            var result = requestModel.request.BeginGetResponse(new AsyncCallback(GetResponseString), requestModel);
            // HttpWebRequest.Timeout does not apply to asynchronous calls, so the 20 s value is
            // enforced here instead: if the response handle is not signalled in time,
            // TimeoutCallback runs once with timedOut true and aborts the request.
            ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle,new WaitOrTimerCallback(TimeoutCallback),requestModel,requestModel.request.Timeout,true);
            }
        catch (Exception err)
            {
            RequestModel requestModel = asynchronousResult.AsyncState as RequestModel;
            // Any failure while getting or writing the stream reuses the timeout path, so the
            // caller's fail callback receives "请求超时" even when the cause was not a timeout.
            TimeoutCallback(requestModel, true);
            LogHelper.Log("请求出错-HttpHelper-ReadCallback:   " + requestModel.url + "-->" + err.ToString());
            }
        }

    /// <summary>
    /// Shared abort-and-fail routine for both a real timeout (of a POST, a GET or a download) and an
    /// error in ReadCallback; when the wait completes in time (timedOut false) it does nothing.
    /// </summary>
    private static void TimeoutCallback(object state, bool timedOut)
        {
        if (timedOut)
            {
            RequestModel requestModel = state as RequestModel;
            if (requestModel.request != null)
                {
                requestModel.request.Abort();
                }
            if (requestModel.failAction != null)
                {
                Application.Current.Dispatcher.Invoke(() => {
                    // The fail callback is cleared after it runs, so a later failure in
                    // GetResponseString after the abort does not report the same request twice.
                    requestModel.failAction?.Invoke("请求超时", null);
                    requestModel.failAction = null;
                    });
                }
            }
        }

    /// <summary>
    /// Completes both GET and POST requests: it reads the whole body as UTF-8 and then either
    /// unwraps a POST envelope or passes the GET text straight through.
    /// </summary>
    private void GetResponseString(IAsyncResult asyncResult)
        {
        RequestModel requestModel = asyncResult.AsyncState as RequestModel;
        try
            {
            HttpWebResponse myHttpWebResponse = null;
            try
                {
                myHttpWebResponse = requestModel.request.EndGetResponse(asyncResult) as HttpWebResponse;
                }
            catch (WebException err)
                {
                // A non-success HTTP status arrives as a WebException; its Response still holds
                // the server's body, so a POST's error envelope is parsed like a normal reply. A GET
                // has no envelope, so its error status goes to the catch below as a failure.
                if (requestModel.request.Method.Equals("GET"))
                    {
                    err.Response?.Close();
                    throw;
                    }
                myHttpWebResponse = (HttpWebResponse)err.Response;
                }
            Stream stream = myHttpWebResponse.GetResponseStream();
            StreamReader streamReader = new StreamReader(stream, System.Text.Encoding.UTF8);
            string responseString = streamReader.ReadToEnd();
            streamReader.Close();
            stream.Close();
            // The method is read before the request is aborted below.
            bool ifGet = requestModel.request.Method.Equals("GET");
            if (myHttpWebResponse != null)
                {
                myHttpWebResponse.Close();
                }
            if (requestModel.request != null)
                {
                requestModel.request.Abort();
                }
            if (!ifGet)
                {
                // POST replies must be a ResponseModel envelope; code 0 means success, and any
                // other code goes to the error mapping.
                ResponseModel responseModel = JSON.ToObject<ResponseModel>(responseString);
                if (responseModel.code == 0)
                    {
#region 成功
                    if (requestModel.successAction != null)
                        {
                        Application.Current.Dispatcher.Invoke(() => {
                            // Dispatcher.Invoke waits for the callback, so an exception thrown
                            // inside it reaches the catch below and the caller also gets a "请求失败"
                            // failure.
                            requestModel.successAction(responseModel.GetDataString(), responseModel);
                            });
                        }
                    #endregion 成功
                    }
                else
                    {
#region 失败
                    LogHelper.Log(requestModel.url + "请求失败:" + JSON.ToJSON(responseModel));
                    // The server's msg is the default text; only the codes below replace it.
                    string msgTip = responseModel.msg;
                    bool ifTokenOverTime = false;
                    if (responseModel.code == 404)
                        {
                        msgTip = "请求资源找不到";
                        }
                    else if (responseModel.code == 408)
                        {
                        msgTip = "请求超时，请重试";
                        }
                    else if (responseModel.code == 500)
                        {
                        msgTip = "服务器请求错误";
                        }
                    else if (responseModel.code == 400000)
                        {
                        msgTip = "服务器请求错误";
                        }
                    else if (responseModel.code == 502)
                        {
                        msgTip = "网络请求失败，请检查网络";
                        }
                    else if (responseModel.code != 400001)
                        {
                        if(responseModel.IfTokenOverTime())
                            {
                            ifTokenOverTime = true;
                            }
                        else
                            {
                            // A bare "invalid_request" from the server is replaced by a readable
                            // retry message.
                            if (msgTip == "invalid_request")
                                {
                                msgTip = "请求失败，请稍后重试";
                                }
                            }
                        }

                    if (ifTokenOverTime)
                        {
                        // The login dialog is offered only on these three pages; on any other page
                        // an expired token is reported as an ordinary failure with the server's
                        // message.
                        if (MainWindowVM.Instance.CurrentPage == PageType.HomePage ||
                            MainWindowVM.Instance.CurrentPage == PageType.PreparePage ||
                            MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
                            {
                            string loginTips = "token过期";
                            // The login reason only changes the log line; the user still sees
                            // msgTip if they cancel.
                            if (responseModel.code == 400004)
                                {
                                loginTips = "已在其他地方登录";
                                }
                            else if (responseModel.code == 400007)
                                {
                                loginTips = "用户名密码变更";
                                }
                            LogHelper.Log(loginTips + responseModel.code);
                            Application.Current.Dispatcher.Invoke(() => {
                            // The message is copied into a local so the login dialog's callback,
                            // which runs later, uses this request's text.
                            string tempMsg = msgTip;
                                LoginVM.Instance.CoverLoginDialog.Show(LoginPages.LoginInputPage, (success) => {
                                    if (success)
                                        {
                                        // After a successful login the same body and callbacks are
                                        // resent 100 ms later, and CreateRequest attaches the
                                        // refreshed token; the ids baked into postData are not
                                        // recomputed.
                                        TimerHelper.Deley(100, () => {
                                            PostData(requestModel.url, requestModel.postData, requestModel.successAction, requestModel.failAction, requestModel.ifErrorAlert);
                                            });
                                        }
                                    else
                                        {
                                        // A cancelled or failed login ends the request the same
                                        // way as any other error: an optional tip, then one call
                                        // to the fail callback.
                                        if (requestModel.ifErrorAlert)
                                            {
                                            TipManager.Tips(tempMsg);
                                            }
                                        if (requestModel.failAction != null)
                                            {
                                            Application.Current.Dispatcher.Invoke(() => {
                                            requestModel.failAction?.Invoke(tempMsg, responseModel);
                                                requestModel.failAction = null;
                                                });
                                            }
                                        }
                                    });
                                });
                            }
                        else
                            {
                            if (requestModel.ifErrorAlert)
                                {
                                TipManager.Tips(msgTip);
                                }
                            if (requestModel.failAction != null)
                                {
                                Application.Current.Dispatcher.Invoke(() => {
                                    requestModel.failAction?.Invoke(msgTip, responseModel);
                                    requestModel.failAction = null;
                                    });
                                }
                            }
                        }
                    else
                        {
                        if (requestModel.ifErrorAlert)
                            {
                            TipManager.Tips(msgTip);
                            }
                        if (requestModel.failAction != null)
                            {
                            Application.Current.Dispatcher.Invoke(() => {
                            requestModel.failAction?.Invoke(msgTip, responseModel);
                                requestModel.failAction = null;
                                });
                            }
                        }
#endregion 失败
                    }
                }
            else
                {
                // GET replies have no envelope: the raw text, decrypted when ifUseAES is set, is
                // wrapped as ResponseModel.data and given to success; without a success callback
                // nothing is done.
                if (requestModel.successAction != null)
                    {
                    ResponseModel responseModel = new ResponseModel();
                    if (requestModel.ifUseAES)
                        {
                        // Uses the single shared RequestModel.AESKey for every encrypted GET.
                        responseModel.data = DataHelper.AesDecrypt(responseString, RequestModel.AESKey);
                        }
                    else
                        {
                        responseModel.data = responseString;
                        }
                    Application.Current.Dispatcher.Invoke(() => {
                        requestModel.successAction(responseModel.GetDataString(), responseModel);
                        });
                    }
                }
            }
        catch (Exception err)
            {
            // Catches read, parse and callback errors alike; every one reaches the caller as
            // "请求失败", and the request is aborted first.
            if (requestModel != null)
                {
                requestModel.request?.Abort();
                if (requestModel.failAction != null)
                    {
                    Application.Current.Dispatcher.Invoke(() => {
                        requestModel.failAction?.Invoke("请求失败", null);
                        requestModel.failAction = null;
                        });
                    }
                if (requestModel.ifErrorAlert)
                    {
                    TipManager.Tips("请求失败");
                    }
                if (requestModel.request != null)
                    {
                    LogHelper.Log(string.Format("{0}请求失败:  ", requestModel.request.Method) + requestModel.url + "-->====Message:"
                        + err.Message + "====StackTrace:" + err.StackTrace);
                    }
                }
            }
        }

    /// <summary>
    /// 获取下载流
    /// </summary>
    public void Download(string url, Action<byte[]> success, Action<string, ResponseModel> fail = null,Action<float> progress = null)
        {
        RequestModel requestModel = new RequestModel();
        requestModel.url = url;
        requestModel.downloadFinish = success;
        requestModel.downloadProgress = progress;
        requestModel.failAction = fail;
        HttpWebRequest httpWebRequest = WebRequest.Create(new Uri(url)) as HttpWebRequest;
        httpWebRequest.Method = "GET";
        // Built without CreateRequest, so downloads send no Authorization or Scope header and use
        // a 10 s timeout instead of 20 s.
        httpWebRequest.Timeout = 10 * 1000;//10s 超时
        // Expect100Continue is turned off for this host's ServicePoint, which is shared by later
        // requests to the same host.
        httpWebRequest.ServicePoint.Expect100Continue = false;
        httpWebRequest.ContentType = "application/json";
        requestModel.request = httpWebRequest;
        HttpHelper tempHtpHelper = new HttpHelper();
        tempHtpHelper.ToDownloadRequest(requestModel);
        }

    public void ToDownloadRequest(RequestModel requestModel)
        {
        // Starts the download on the calling thread; DownloadResponseData then reads the body on
        // the completion thread. The 10 s timeout is enforced as in ReadCallback.
        var result = requestModel.request.BeginGetResponse(new AsyncCallback(DownloadResponseData), requestModel);
        ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), requestModel, requestModel.request.Timeout, true);
        }

    // 开始异步获取下载流
    private void DownloadResponseData(IAsyncResult asyncResult)
        {
        RequestModel requestModel = asyncResult.AsyncState as RequestModel;
        try
            {
            HttpWebResponse myHttpWebResponse = requestModel.request.EndGetResponse(asyncResult) as HttpWebResponse;
            // Stays 0 when the server sends no Content-Length, and then progress is never
            // reported; a length above int.MaxValue throws in Convert.ToInt32 and ends as "下载失败".
            int TotalBytes = 0;
            int ReadCount;
            int BytesReceived = 0;
            Stream stream = myHttpWebResponse.GetResponseStream();
            WebHeaderCollection header = myHttpWebResponse.Headers;
            if (header[HttpResponseHeader.ContentLength] != null)
                {
                TotalBytes = Convert.ToInt32(header[HttpResponseHeader.ContentLength]);
                }
            MemoryStream ms = new MemoryStream();
            byte[] buffer = new byte[15240];
            while ((ReadCount = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                ms.Write(buffer, 0, ReadCount);
                BytesReceived = BytesReceived + ReadCount;
                if (requestModel.downloadProgress != null && TotalBytes > 0)
                    {
                    // Progress uses BeginInvoke so reading is not blocked by the UI; example:
                    // 30480 of 60960 bytes reports 0.5.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        requestModel.downloadProgress((float)BytesReceived / (float)TotalBytes);
                        }));
                    }
                }
            stream.Close();
            if (myHttpWebResponse != null)
                {
                myHttpWebResponse.Close();
                }
            if(requestModel.request != null)
                {
                requestModel.request.Abort();
                }
            if (requestModel.downloadFinish != null)
                {
                // The finish callback runs on the dispatcher and receives the complete file bytes;
                // the MemoryStream is closed only after it returns.
                Application.Current.Dispatcher.Invoke(() => {
                    requestModel.downloadFinish(ms.ToArray());
                    });
                }
            ms.Close();
            ms.Dispose();
            }
        catch (Exception err)
            {
            if (requestModel.request != null)
                {
                requestModel.request.Abort();
                }
            if (requestModel.failAction != null)
                {
                Application.Current.Dispatcher.Invoke(() => {
                    requestModel.failAction?.Invoke("下载失败",null);
                    requestModel.failAction = null;
                    });
                }
            LogHelper.Log("下载失败:  " + requestModel.url + "-->" + err.ToString());
            }
        }

    /// <summary>
    /// Builds a POST or GET request with the user's token and scope headers; each call also resets
    /// process-wide settings that affect every later HttpWebRequest, including the ones Download
    /// creates.
    /// </summary>
    public static HttpWebRequest CreateRequest(string url, string method)
        {
        //把之前的缓存清除掉，实现实时响应
        HttpWebRequest.DefaultCachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);

        //连接池最大连接数
        ServicePointManager.DefaultConnectionLimit = 100;

        //自定义证书验证
        ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;

        HttpWebRequest httpWebRequest = WebRequest.Create(new Uri(url)) as HttpWebRequest;
        httpWebRequest.Method = method;
        // The raw access token is sent as-is, or an empty header when no one is logged in.
        httpWebRequest.Headers["Authorization"] = UserInfo.Token != null ? UserInfo.Token.access_token : "";
        httpWebRequest.Headers["Scope"] = GlobalConfig.SCOPE_NAME;
        httpWebRequest.Timeout = 20 * 1000;//20s 超时
        // KeepAlive is off, so each request opens its own connection.
        httpWebRequest.KeepAlive = false;
        httpWebRequest.ContentType = "application/json";

        return httpWebRequest;
        }

    /// <summary>
    /// 证书信任确认
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="certificate"></param>
    /// <param name="chain"></param>
    /// <param name="sslPolicyErrors"></param>
    /// <returns></returns>
    private static bool ValidateServerCertificate(
        object sender,
        System.Security.Cryptography.X509Certificates.X509Certificate certificate,
        System.Security.Cryptography.X509Certificates.X509Chain chain,
        System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
        // A server certificate is accepted only when .NET reports no SSL policy errors, so any
        // name, chain or availability problem rejects the connection.
        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

    /// <summary>
    /// 检测某Url能否访问
    /// </summary>
    public static bool CheckUrl(string url)
        {
        // Synchronous check: any exception, whether DNS, connection or a non-success status,
        // counts as unreachable.
        try
            {
            WebRequest.Create(url).GetResponse().Close();
            return true;
            }
        catch
            {
            return false;
            }
        }
    }

/// <summary>
/// http下载帮助类
/// </summary>
public class HttpDownloadHelper
    {
    #region 先发请求判断本地和服务器是否有资源再下载

    /// <summary>
    /// 下载文件
    /// </summary>
    private static void DownloadFile(string sourceUrl, bool ifSaveToPresentation, Action<string, bool> callback, Action<float> progressCallback = null, Action<string> start = null,string typeName = "", bool isForceUpdate = false, string nameTag = "")
        {
        // Empty URL: fail at once with "URI为空".
        if (string.IsNullOrEmpty(sourceUrl))
            {
            if (callback != null)
                {
                Application.Current.Dispatcher.Invoke(() => {
                    callback("URI为空", false);
                    });
                }

            return;
            }

        // A string that is not a valid URI is treated as a local key, and the method looks for it
        // directly in the presentation and temp folders instead of downloading.
        if (!CommonUtils.ValidateURI(sourceUrl))
            {
            if (ifSaveToPresentation)
                {
                string prePath = FileManager.GetPresentationPath(sourceUrl);
                if (prePath != null && FileManager.IsFileExist(prePath))
                    {
                    Application.Current.Dispatcher.Invoke(() => {
                        start?.Invoke(prePath);
                        });
                    if (callback != null)
                        {
                        Application.Current.Dispatcher.Invoke(() => {
                            callback(sourceUrl, true);
                            });
                        }
                    return;
                    }
                }

            // Falls back to the temp folder; "URI不合法" is reported only when nothing is found
            // there.
            string tempPath = FileManager.GetTempPath(sourceUrl);
            if (FileManager.IsFileExist(tempPath))
                {
                Application.Current.Dispatcher.Invoke(() => {
                    start?.Invoke(tempPath);
                    });
                if(ifSaveToPresentation)
                    FileManager.CopyFileFromTempToPresentation(sourceUrl, false);
                if (callback != null)
                    {
                    Application.Current.Dispatcher.Invoke(() => {
                        callback(sourceUrl, true);
                        });
                    }
                }
            else if (callback != null)
                {
                Application.Current.Dispatcher.Invoke(() => {
                    callback("URI不合法",false);
                    });
                }
            return;
            }
        // Cache name is the MD5 of the URL plus nameTag plus an extension; for example typeName
        // "mp4" gives "<md5><nameTag>.mp4".
        string localFileName = DataHelper.Md5(sourceUrl) + nameTag;
        if (!string.IsNullOrEmpty(typeName))
            {
            // jpg, jpeg and png get no extension, matching the picture case below where no
            // extension is added either.
            if (!typeName.Equals("jpg", StringComparison.CurrentCultureIgnoreCase) &&
                 !typeName.Equals("jpeg", StringComparison.CurrentCultureIgnoreCase) &&
                 !typeName.Equals("png", StringComparison.CurrentCultureIgnoreCase))
                {
                localFileName = localFileName + "." + typeName;
                }
            }
        else
            {
            if (FileManager.GetFileType(sourceUrl) != FileManager.LocalFileType.Picture)
                {
                string fileExtName = FileManager.GetFileExtName(sourceUrl, "");
                if (!string.IsNullOrEmpty(fileExtName))
                    {
                    localFileName = localFileName + "." + fileExtName;
                    }
                }
            }
        string tPath = FileManager.GetTempPath(localFileName);

        // start first receives the temp path where the file will be stored; the cache branches
        // below call it again with the path actually found.
        Application.Current.Dispatcher.Invoke(() => {
            start?.Invoke(tPath);
            });
        // With isForceUpdate the presentation and temp caches are skipped and the file is always
        // downloaded again.
        if(!isForceUpdate)
            {
            if (ifSaveToPresentation)
                {
                // The presentation folder is checked first; a hit there returns without touching
                // the temp copy.
                string pPath = FileManager.GetPresentationPath(localFileName);
                if (pPath != null && FileManager.IsFileExist(pPath))
                    {
                    Application.Current.Dispatcher.Invoke(() => {
                        start?.Invoke(pPath);
                        });
                    if (callback != null)
                        {
                        Application.Current.Dispatcher.Invoke(() => {
                            callback(localFileName, true);
                            });
                        }
                    return;
                    }
                }
            if (FileManager.IsFileExist(tPath))
                {
                Application.Current.Dispatcher.Invoke(() => {
                    start?.Invoke(tPath);
                    });
                //将下载过的资源从临时文件夹移动到PPT临时文件夹
                if (ifSaveToPresentation)
                    FileManager.CopyFileFromTempToPresentation(localFileName,false);
                if (callback != null)
                    {
                    Application.Current.Dispatcher.Invoke(() => {
                        callback(localFileName, true);
                        });
                    }
                return;
                }
            }

        HttpHelper httpHelper = new HttpHelper();
        httpHelper.Download(sourceUrl, (bytes) => {
            // Stale copies are removed first, so the move below finds neither the final path nor
            // an old "temp" file.
            if (FileManager.IsFileExist(tPath))
                {
                FileManager.DeleteFile(tPath);
                }
            if (FileManager.IsFileExist(tPath + "temp"))
                {
                FileManager.DeleteFile(tPath + "temp");
                }
            if (FileManager.GetFileType(sourceUrl) == FileManager.LocalFileType.Picture ||
                typeName.Equals("jpg", StringComparison.CurrentCultureIgnoreCase) ||
                 typeName.Equals("jpeg", StringComparison.CurrentCultureIgnoreCase) ||
                 typeName.Equals("png", StringComparison.CurrentCultureIgnoreCase))
                {
                // Pictures are recompressed with ImageCompressHelper before being stored; other
                // files are written byte for byte.
                ImageCompressHelper.CompressBytesTo(bytes, tPath + "temp", 1500);
                }
            else
                {
                FileManager.CreatFile(bytes, tPath + "temp");
                }
            // The bytes are written to "<path>temp" and then moved, so a partly written file never
            // sits at the cache path where the existence checks above would take it for complete.
            FileManager.MoveFileTo(tPath + "temp", tPath);
            if (ifSaveToPresentation)
                FileManager.CopyFileFromTempToPresentation(localFileName,isForceUpdate);
            if (callback != null)
                {
                Application.Current.Dispatcher.Invoke(() => {
                    callback(localFileName, true);
                    });
                }
            }, (message, response) => {
                if (callback != null)
                    {
                    Application.Current.Dispatcher.Invoke(() => {
                        callback(message, false);
                        });
                    }
            }, (progressValue) => {
                if (progressCallback != null)
                    {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        progressCallback(progressValue);
                    }));
                    }
            });
        }

    /// <summary>
    /// Caches only in the temp folder; no start callback.
    /// </summary>
    public static void DownloadFile(string sourceUrl, Action<string, bool> callback, Action<float> progressCallback = null, string typeName = "", bool isForceUpdate = false, string nameTag = "")
        {
        DownloadFile(sourceUrl, false, callback, progressCallback,null, typeName, isForceUpdate, nameTag);
        }

    /// <summary>
    /// Same as DownloadFile but also copies the result into the presentation folder.
    /// </summary>
    public static void DownloadFileToPresentation(string sourceUrl, Action<string, bool> callback, Action<float> progressCallback = null, string typeName = "", bool isForceUpdate = false, string nameTag = "")
        {
        DownloadFile(sourceUrl, true, callback, progressCallback,null, typeName, isForceUpdate, nameTag);
        }

    /// <summary>
    /// Downloads straight to a caller-chosen path with no cache lookup; any existing file there is
    /// deleted, and success reports tPath itself instead of a cache name.
    /// </summary>
    public static void DownloadResourceToOutside(string sourceUrl, string tPath, Action<string, bool> callback, Action<float> progressCallback = null)
        {
        HttpHelper httpHelper = new HttpHelper();
        httpHelper.Download(sourceUrl, (bytes) => {
            if (FileManager.IsFileExist(tPath))
                {
                FileManager.DeleteFile(tPath);
                }
            FileManager.CreatFile(bytes, tPath);
            if (callback != null)
                {
                Application.Current.Dispatcher.Invoke(() => {
                    callback(tPath, true);
                    });
                }
            }, (message, response) => {
                if (callback != null)
                    {
                    Application.Current.Dispatcher.Invoke(() => {
                        callback(message, false);
                        });
                    }
                }, (progressValue) => {
                if (progressCallback != null)
                    {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        progressCallback(progressValue);
                        }));
                    }
                });
        }

    #endregion 先发请求判断本地和服务器是否有资源再下载

    #region http下载课件资源

    /// <summary>
    /// Courseware form that also reports the expected and found local paths through start.
    /// </summary>
    public static void DownloadCourseware(string url, Action<string> start, Action<string, bool> finish, Action<float> process, string nameTag = "")
        {
        DownloadFile(url, false, finish, process, start, "", false, nameTag);
        }

    public static void DownloadCourseware(string url, Action<string, bool> finish, Action<float> process, string nameTag = "")
        {
        DownloadFile(url, false, finish, process, null, "", false, nameTag);
        }

    /// <summary>
    /// Courseware form that writes to tPath with no caching.
    /// </summary>
    public static void DownloadCourseware(string url, string tPath, Action<string, bool> finish, Action<float> process)
        {
        DownloadResourceToOutside(url, tPath, finish,process);
        }

    #endregion http下载课件资源
    }

/// <summary>
/// Per-request state shared by the static entry points and the asynchronous callbacks; one instance
/// travels as AsyncState through every step of a request.
/// </summary>
public class RequestModel
    {
    /// <summary>
    /// When true, failures also show a TipManager tip besides calling failAction.
    /// </summary>
    public bool ifErrorAlert;
    public string url;
    public HttpWebRequest request;
    public byte[] postBytes;
    /// <summary>
    /// Kept beside postBytes so the relogin path can resend the identical body through PostData.
    /// </summary>
    public string postData;
    public Action<string, ResponseModel> successAction;
    /// <summary>
    /// Set to null after its first call in every failure path, so a request reports failure at most
    /// once.
    /// </summary>
    public Action<string, ResponseModel> failAction;
    public Action<float> downloadProgress;  //0-1
    public Action<byte[]> downloadFinish;
    /// <summary>
    /// Set only by Get; true makes GetResponseString decrypt the body with AESKey.
    /// </summary>
    public bool ifUseAES;

    /// <summary>
    /// One static key shared by all requests.
    /// </summary>
    public static string AESKey = "YOUR_AES_KEY";
    }

/// <summary>
/// 服务器响应的数据结构
/// </summary>
public class ResponseModel
    {
    /// <summary>
    /// 成功业务编码0,其他失败
    /// </summary>
    public int code;

    /// <summary>
    /// 消息描述
    /// </summary>
    public string msg;

    /// <summary>
    /// 签名
    /// </summary>
    public string validate;

    /// <summary>
    /// 数据
    /// </summary>
    public object data;

    /// <summary>
    /// Deserializes the data field as a list through its JSON text.
    /// </summary>
    public List<T> GetListData<T>()
        {
        return JSON.ToObject<List<T>>(GetDataString());
        }

    public T GetData<T>()
        {
        return JSON.ToObject<T>(GetDataString());
        }

    public object GetObject()
        {
        return data;
        }

    /// <summary>
    /// data is returned as-is when it already holds text, as on the GET path; otherwise it is
    /// re-serialized, so an object that fastJSON parsed from a POST reply can be read again as a
    /// typed value by GetData.
    /// </summary>
    public string GetDataString()
        {
        if (data is string)
            {
            return data as string;
            }
        else
            {
            return fastJSON.JSON.ToJSON(data);
            }
        }

    /// <summary>
    /// Codes 400002 to 400007 inclusive mean the session is no longer valid; GetResponseString uses
    /// this check to decide whether to offer the login dialog.
    /// </summary>
    public bool IfTokenOverTime()
        {
        return code == 400002 ||
                code == 400003 ||
                code == 400004 ||
                code == 400005 ||
                code == 400006 ||
                code == 400007;
        }
    }
