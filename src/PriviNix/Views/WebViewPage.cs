/*
 * Hosts a locally served web app in a custom web view and bridges it to native code. On Android,
 * once a page load succeeds, a script is injected that gives the page a fetch function, the
 * current token and the app version. The page talks back by posting JSON payloads with a command
 * name, which the action registered in OnAppearing dispatches. A FETCH payload is run natively by
 * DoFetch against the company server, and its result is sent back by calling the one-shot window
 * function the script created for that request ID. Other commands handle logout, file download,
 * token updates and leaving the page.
 */
using System;

using Xamarin.Forms;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

using System.Collections.Generic;
using Flurl.Http;
using Xamarin.Essentials;

using System.IO;
using FreshMvvm;
using System.Threading.Tasks;
using System.Net;
using System.Text;

using System.Net.Http;
using Newtonsoft.Json;

namespace PriviNix
{
    public class WebViewPage : ContentPage
    {
        /// <summary>
        /// Invoked on the main thread when the page posts LOGGED_OUT or fetches a URL containing
        /// "LogoutFrontend".
        /// </summary>
        public System.Action LogoutCallback;

        /// <summary>
        /// Created on the first OnAppearing, so it is null until the page has appeared once.
        /// </summary>
        MyWebView wv;
        /// <summary>
        /// Sent as the whole Authorization header value by DoFetch. It is loaded from the
        /// "RefToken" preference and replaced by UPDATE_ACCESS_TOKEN payloads.
        /// </summary>
        string accessToken;
        /// <summary>
        /// Guards the one-time setup in OnAppearing. EXIT_WEB_VIEW sets it back to true, so the
        /// next appearance builds a new web view.
        /// </summary>
        bool m_IsInitial = true;

        /// <summary>
        /// Script injected after a successful Android load. It expects the page to define
        /// window.__MG_Native.onNativeReady and WVPostNative, and it hands the page a bridge
        /// object. {{ACCESS_TOKEN}} and {{VERSION}} are replaced before injection, and doubled
        /// quotes are single quotes in the verbatim string. nativeFetch gives each call the next
        /// requestID, flattens FormData into JSON with the file field read as base64, and posts a
        /// FETCH payload. It then waits for window.fromNativeFetch_&lt;id&gt;, which deletes itself
        /// and adds json, text and blob readers that base64-decode the body.
        /// </summary>
        readonly string  m_NativeJS = @"

const base64ToBlob = (b64Data, contentType='', sliceSize=512) => {
  const byteCharacters = atob(b64Data);
  const byteArrays = [];

  for (let offset = 0; offset < byteCharacters.length; offset += sliceSize) {
    const slice = byteCharacters.slice(offset, offset + sliceSize);

    const byteNumbers = new Array(slice.length);
    for (let i = 0; i < slice.length; i++) {
      byteNumbers[i] = slice.charCodeAt(i);
    }

    const byteArray = new Uint8Array(byteNumbers);
    byteArrays.push(byteArray);
  }

  const blob = new Blob(byteArrays, {type: contentType});
  return blob;
}

function arrayBufferToBase64(buffer) {
    var binary = '';
    var bytes = new Uint8Array(buffer);
    var len = bytes.byteLength;
    for (var i = 0; i < len; i += 1) {
      binary += String.fromCharCode(bytes[i]);
    }
    return window.btoa(binary);
  }

  function createJSONparser(response) {
    return function() {
      return new Promise(function(resolve, reject) {
        try {            
          response.body = window.atob(response.body);
          resolve(response.isJSON ? response.body : JSON.parse(response.body));
        } catch (error) {          
          reject(error);
        }
      });
    };
  }

  function createTEXTparser(response) {    
    return function() {                
        return new Promise(function(resolve) {
            response.body = window.atob(response.body);
            resolve(response.body);
        });
    };
  }

function createBlobparser(response) {
    return function() {
      return new Promise(function(resolve, reject) {
        try {          
          resolve(base64ToBlob(response.body, ''));
        } catch (error) {          
          reject(error);
        }
      });
    };
  }

function readFileAsync(file) {   
  return new Promise((resolve, reject) => {
    let reader = new FileReader();

    reader.onload = () => {
      resolve(reader.result);
    };

    reader.onerror = reject;

    reader.readAsArrayBuffer(file);
  })
}

  function createListeners() {
    var callbacks = [];

    function registerCallback(cb) {
      callbacks.push(cb);

      function unlisten() {
        callbacks = callbacks.filter(function (callback) { return callback !== cb; });
      };

      return unlisten;
    };

    function invokeCallbacks() {
      for (i = 0; i < callbacks.length; i++) {
        var callback = callbacks[i];

        callback.apply(null, arguments);
      }
    };

    return {
      registerCallback: registerCallback,
      invokeCallbacks: invokeCallbacks,
    };
  }

var stateListeners = createListeners();
  var eventListeners = createListeners();

  var requestID = 0;

  async function nativeFetch(url, opt) {

    let options = {
        method: opt.method,
        headers: opt.headers
    };
        
    requestID += 1;
    
    if (opt.body instanceof FormData) {

        let obj = {};
        for (let [key, value] of opt.body) {            
            if(key==='file') {                
                const base64FileArray = await readFileAsync(opt.body.get(key));
                obj[key] = arrayBufferToBase64(base64FileArray);
            } else {
	            obj[key] = value;
            }
        }

        options.body = JSON.stringify(obj);
        options.isBinary = true;
       
    } else {
        options.isBinary = false;
        options.body = opt.body;
    }

    var fetchFuncName = 'fromNativeFetch_' + requestID;
   
    return new Promise(function(resolve, reject) {
      window[fetchFuncName] = function(response) {
        delete window[fetchFuncName];
        if(!response.resolve) {
            reject(response);
            return;
        }
        try {
            if(response.headers) {
                response.headers = new Headers(response.headers);
            }
            response.json = createJSONparser(response);
            response.text = createTEXTparser(response);
            response.blob = createBlobparser(response);
            if (response.resolve) {
                resolve(response);    
              } else {
                reject(response);
              }
        }
        catch(err) {          
            reject(response);
        }                                        
      };

      var payload = {
        cmd: 'FETCH',
        args: {
          requestID,
          url,
          options,
        },
      };
      WVPostNative(JSON.stringify(payload));
    });
  }

window.__MG_Native_setState = function(nextState) {
    if (!nextState) {
      return;
    }

    window.__MG_Native.state = nextState;

    stateListeners.invokeCallbacks(window.__MG_Native.state);
  };

  window.__MG_Native_invoke = function(event) {
    const tmp = JSON.stringify(event);    
    eventListeners.invokeCallbacks(event);
  };
    
  window.__MG_Native.onNativeReady({        
    onUpdate: stateListeners.registerCallback,
    onNativeEvent: eventListeners.registerCallback,
    fetch: nativeFetch,
    accessToken: ""{{ACCESS_TOKEN}}"",
    version: ""{{VERSION}}""
  });  
";


        public WebViewPage()
        {

            // Keeps the page content inside the iOS safe-area insets.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Later appearances reuse the existing web view and bridge, so a return to this page
            // does not reload the web app.
            if (!m_IsInitial) return;
            m_IsInitial = false;
            (Application.Current.MainPage as FreshMasterDetailNavigationContainer).IsGestureEnabled = false;

            // A missing preference gives an empty token until the page sends UPDATE_ACCESS_TOKEN.
            accessToken = Preferences.Get("RefToken", "");
            NavigationPage.SetHasNavigationBar(this, false);
            wv = new MyWebView();
            // Each message from the page is a JSON Payload whose Cmd picks the branch below.
            // Unknown commands fall through to default and do nothing.
            wv.RegisterAction(async data =>
            {
                try
                {

                    Payload p = JsonConvert.DeserializeObject<Payload>(data);
                    switch (p.Cmd)
                    {
                        case "LOGGED_OUT":
                            // LogoutCallback is passed as the action to run on the main thread,
                            // because this handler may run off it.
                            Device.BeginInvokeOnMainThread(LogoutCallback);
                            break;
                        case "DOWNLOAD_FILE":
                            try
                            {
                                // The URL is a data URL. Adding 8, the length of ";base64,", moves
                                // past the marker to the start of the payload. If the marker is
                                // absent, IndexOf gives -1 and the substring starts at index 7,
                                // which the base64 decode then has to accept.
                                int i = p.Args.URL.IndexOf(";base64,");
                                string d = p.Args.URL.Substring(i + 8);
                                // The file name from the page is combined with the documents
                                // folder, and a file already stored under that name is
                                // overwritten.
                                string file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), p.Args.FileName);
                                Byte[] fileData = Convert.FromBase64String(d);
                                File.WriteAllBytes(file, fileData);
                                await Launcher.OpenAsync(new OpenFileRequest
                                {
                                    File = new ReadOnlyFile(file),
                                    Title = p.Args.FileName
                                });
                            }
                            catch (Exception e)
                            {
                                // A failure at any step, whether decoding, writing or launching
                                // the file, ends here, and the user sees an alert.
                                await DisplayAlert("Cannot Open", "This file could not be open", "Close");
                                Console.WriteLine("Could not open file: " + e.ToString());
                            }
                            break;
                        case "FETCH":
                            // DoFetch does not throw. A failure shows up as resolve being false,
                            // and the reply is still sent to the page below.
                            FetchResponse fRes = await DoFetch(p);
                            if (!fRes.resolve)
                            {
                                Console.WriteLine("FETCH FAILED");
                            }

                            string body = fRes.body;
                            // For the logout endpoint, no reply is evaluated in the page, and the
                            // native logout callback runs instead.
                            if (p.Args.URL.Contains("LogoutFrontend"))
                            {
                                body = "";
                                Device.BeginInvokeOnMainThread(LogoutCallback);
                                return;
                            }

                            // The body travels differently on each platform. On iOS it is removed
                            // from the JSON and sent as a separate second argument. On Android the
                            // local copy is cleared and the body stays inside the JSON.
                            if (DeviceInfo.Platform == DevicePlatform.iOS)
                            {
                                fRes.body = "";
                                fRes.isJSON = false;
                            }

                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                body = "";
                                fRes.isJSON = false;
                            }

                            // isJSON is false here on every path, so the page's json() reader runs
                            // JSON.parse on the decoded text.
                            string jsonStr = JsonConvert.SerializeObject(fRes);

                            Console.WriteLine("[FETCH] [url] " + p.Args.URL + " [respJSON] " + jsonStr + " [BODY]" + body);

                            if (DeviceInfo.Platform == DevicePlatform.iOS)
                            {                             
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The JSON is base64-encoded before it goes into the backtick
                                    // template literal. The base64 alphabet has no backticks or
                                    // "${", so the literal keeps the text as is.
                                    wv.EvaluateJavaScriptAsync("window.fromNativeFetch_" + p.Args.RequestID.ToString() + "(`" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(jsonStr)) + "`, `" + body + "`);");
                                });
                                
                            }

                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // JSON is a valid JavaScript object expression, so jsonStr
                                    // goes straight in as the first argument.
                                    wv.EvaluateJavaScriptAsync("window.fromNativeFetch_" + p.Args.RequestID.ToString() + "(" + jsonStr + ", `" + body + "`);");
                                });
                            }

                            break;

                        case "UPDATE_ACCESS_TOKEN":
                            // Only later DoFetch calls pick up the new token. The token already
                            // substituted into the injected script is not changed.
                            accessToken = p.Args.AccessToken;
                            break;

                         case "EXIT_WEB_VIEW":
                            m_IsInitial = true;
                            // m_IsInitial was reset just above, so coming back to this page sets
                            // everything up again.
                            App.MasterDetailNav.SwitchSelectedRootPageModel<WelcomePageModel>();
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception e)
                {

                }
            });

            // The injection in Wv_Navigated runs after each successful load, including reloads and
            // in-app navigations.
            wv.Navigated += Wv_Navigated;
            wv.Navigating += Wv_Navigating;
            // The random rnd parameter makes each new web view load a different URL from the local
            // server on port 9696.
            wv.Uri = @"http://127.0.0.1:9696/Concierge/index.html?isNative=true" + "&" + "rnd=" + new Random().Next().ToString();            
            this.Content = wv;
            // Runs without being awaited, because it is async void.
            RunTimePermission();
        }


        /// <summary>
        /// Runs one fetch for the page and packages the outcome as a FetchResponse, with the body
        /// base64-encoded for the page's atob and base64ToBlob readers. Relative URLs go through
        /// HttpClient against App.CompanyURL. A POST without a body goes through Flurl instead.
        /// </summary>
        private async Task<FetchResponse> DoFetch(Payload p)
        {

            FetchResponse fRes = new FetchResponse();
            fRes.requestID = p.Args.RequestID;
            HttpResponseMessage response = null;
            IFlurlResponse fResponse = null;

            try
            {
                using HttpClient httpClient = new HttpClient()
                {
                    BaseAddress = new Uri(App.CompanyURL)
                };

                // The token is used as the header's scheme with no parameter, so the header
                // carries the raw token with no "Bearer" prefix.
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(accessToken);

                if (p.Args.Options.IsBinary)
                {

                    // The body is the JSON object that nativeFetch builds from FormData. Every
                    // value is a string, and the file field holds base64 bytes.
                    Dictionary<string, string> attrs = JsonConvert.DeserializeObject<Dictionary<string, string>>(p.Args.Options.Body);
                    MultipartFormDataContent form = new MultipartFormDataContent();

                    foreach (KeyValuePair<string, string> entry in attrs)
                    {

                        if (entry.Key == "file")
                        {
                            var imageBytes = System.Convert.FromBase64String(entry.Value);
                            // The part's file name is read from a "fileName" field. If that key is
                            // missing, the lookup throws, and the general catch marks the fetch
                            // unresolved.
                            form.Add(new ByteArrayContent(imageBytes, 0, imageBytes.Length), entry.Key, attrs["fileName"]);
                        }
                        else
                        {
                            form.Add(new StringContent(entry.Value), entry.Key);
                        }
                    }

                    // A multipart body is always sent as POST, whatever method the page asked for.
                    response = await httpClient.PostAsync(p.Args.URL, form);
                }
                else
                {
                    // A null or empty method leaves m null, and the switch then falls to the
                    // default GET.
                    string m = null;

                    if (!string.IsNullOrEmpty(p.Args.Options.Method))
                    {
                        m = p.Args.Options.Method.ToUpper();
                    }

                    string contentType = "";
                    if ((p.Args.Options.Headers != null) && p.Args.Options.Headers.ContainsKey("Content-Type"))
                    {
                        contentType = p.Args.Options.Headers["Content-Type"];
                        if (contentType.Contains(";"))
                        {
                            // Parameters after ';' are dropped, because StringContent takes a bare
                            // media type and adds the UTF-8 charset itself. For example,
                            // "application/json; charset=utf-8" becomes "application/json".
                            contentType = contentType.Split(';')[0];
                        }
                    }
                    switch (m)
                    {
                        case "POST":
                            if (p.Args.Options.Body != null)
                            {
                                response = await httpClient.PostAsync(p.Args.URL, new StringContent(p.Args.Options.Body, System.Text.Encoding.UTF8, contentType ));
                            }
                            else
                            {
                                // Flurl needs an absolute URL, so the base address is joined with
                                // a slash. Flurl throws on a non-2xx status, and the
                                // FlurlHttpException catch handles that case.
                                fResponse = await (App.CompanyURL + "/" + p.Args.URL).WithHeader("Authorization", accessToken).PostAsync(null);
                            }
                            break;
                        case "PUT":
                            {
                                StringContent content = null;
                                if (p.Args.Options.Body != null)
                                {
                                    content = new StringContent(p.Args.Options.Body, System.Text.Encoding.UTF8, contentType);
                                }
                                // A PUT without a body sends null content.
                                response = await httpClient.PutAsync(p.Args.URL, content);
                            }
                            break;
                        case "DELETE":
                            // DELETE sends no body even if the page supplied one.
                            response = await httpClient.DeleteAsync(p.Args.URL);
                            break;
                        case "PATCH":
                            {
                                // PATCH is built as a raw request message and sent with SendAsync.
                                var httpRequestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), p.Args.URL);
                                if (p.Args.Options.Body != null)
                                {
                                    httpRequestMessage.Content = new StringContent(p.Args.Options.Body, System.Text.Encoding.UTF8, contentType);
                                }

                                response = await httpClient.SendAsync(httpRequestMessage);
                                break;
                            }
                        default:
                            response = await httpClient.GetAsync(p.Args.URL);
                            break;
                    }

                }

                // HTTP error statuses still resolve, so the page tells success from failure by
                // status. Only exceptions leave resolve false.
                fRes.resolve = true;
                if (response != null)
                {                    
                    // The enum is cast to its numeric code, for example HttpStatusCode.NotFound
                    // becomes 404.
                    fRes.status = (int)response.StatusCode;
                    
                    if (!response.IsSuccessStatusCode)
                    {
                        fRes.isJSON = false;
                        var bytes = await response.Content.ReadAsByteArrayAsync();
                        fRes.body = System.Convert.ToBase64String(bytes);
                    }
                    else
                    {
                        fRes.isJSON = false;
                        // Both branches read the raw bytes and base64-encode them, so images,
                        // thumbnails and text all reach the page the same way.
                        if ((p.Args.Options.Method == null || p.Args.Options.Method.ToUpper() == "GET" ) && 
                            ((!p.Args.URL.Contains(".svg") && p.Args.URL.Contains("/image")) || 
                            p.Args.URL.Contains("/thumbnail")))
                        {
                            var bytes = await response.Content.ReadAsByteArrayAsync();
                            fRes.body = System.Convert.ToBase64String(bytes);
                        }
                        else
                        {
                            var bytes = await response.Content.ReadAsByteArrayAsync();
                            fRes.body = System.Convert.ToBase64String(bytes);
                        }
                    }
                    
                    // Response headers are copied first and content headers second, so a content
                    // header replaces a response header with the same name.
                    fRes.headers = new Dictionary<string, IEnumerable<string>>();
                    if (response.Headers != null)
                    {
                        foreach (var header in response.Headers)
                        {
                            fRes.headers[header.Key] = header.Value;
                        }
                    }
                    if (response.Content.Headers != null)
                    {
                        foreach (var contentHeader in response.Content.Headers)
                        {
                            fRes.headers[contentHeader.Key] = contentHeader.Value;
                        }
                    }
                }
                if (fResponse != null)
                {
                    // Flurl already reports the status as an int, so the 2xx check below uses the
                    // numeric range directly.
                    fRes.status = fResponse.StatusCode;

                    if (fResponse.StatusCode < 200 || fResponse.StatusCode >= 300)
                    {
                        fRes.isJSON = false;
                        
                        var bytes = await fResponse.GetBytesAsync();
                        fRes.body = System.Convert.ToBase64String(bytes);
                    }
                    else
                    {
                        fRes.isJSON = false;
                        
                        if ((p.Args.Options.Method == null || p.Args.Options.Method.ToUpper() == "GET") &&
                            ((!p.Args.URL.Contains(".svg") && p.Args.URL.Contains("/image")) || 
                            p.Args.URL.Contains("/thumbnail")))
                        {
                            var bytes = await fResponse.GetBytesAsync();
                            fRes.body = System.Convert.ToBase64String(bytes);
                        }
                        else
                        {
                            var bytes = await fResponse.GetBytesAsync();
                            fRes.body = System.Convert.ToBase64String(bytes);
                        }
                    }

                    fRes.headers = new Dictionary<string, IEnumerable<string>>();                    
                    if (fResponse.Headers != null)
                    {
                        // Flurl gives headers as name/value tuples. Each value is wrapped in a
                        // one-item list to match the dictionary's shape, so with repeated names
                        // the last value is kept.
                        foreach (var header in fResponse.Headers)
                        {
                            var t = new List<string>();
                            t.Add(header.Item2);                            
                            fRes.headers[header.Item1] = t;
                        }                        
                    }
                }                                            
            }            
            catch (FlurlHttpException e) when (e.Call.Response != null)
            {
                // Reached when Flurl gets a non-2xx response. The page still receives a resolved
                // result with the real status, headers and body.
                fRes.resolve = true;
                fRes.status = e.Call.Response.StatusCode;
                fRes.headers = new Dictionary<string, IEnumerable<string>>();
                if (e.Call.Response.Headers != null)
                {
                    foreach (var header in e.Call.Response.Headers)
                    {
                        var t = new List<string>();
                        t.Add(header.Item2);
                        fRes.headers[header.Item1] = t;
                    }
                }

                var s = await e.GetResponseStringAsync();
                // The error body is read as a string and re-encoded as UTF-8 base64, so that it
                // decodes the same way as the other paths.
                fRes.body = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
            }
            catch (Exception ex)
            {
                // Network errors, parse errors and a missing fileName all end here. Status,
                // headers and body keep their defaults, and the page sees resolve false and
                // rejects.
                fRes.resolve = false;
            }
            finally
            {
                if (response != null)
                {
                    // Only the HttpClient response is disposed here.
                    response.Dispose();
                }
            }
            return fRes;
        }



        private void Wv_Navigating(object sender, WebNavigatingEventArgs e)
        {

            // The URL is lowercased so the scheme and host checks ignore case.
            string url = e.Url.ToLower();
            if (!url.StartsWith("http://127.0.0.1"))
            {
                // http and https links to any host other than the loopback address open in the
                // system browser and are cancelled here. Other schemes and local URLs load in the
                // web view.
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    _ = Launcher.OpenAsync(e.Url);
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void Wv_Navigated(object sender, WebNavigatedEventArgs e)
        {

            switch (e.Result)
            {
                case WebNavigationResult.Success:
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        // The version's dots are removed and the rest is parsed as a number, for
                        // example "1.2.3" gives 123. A part that is not a digit makes int.Parse
                        // throw.
                        int build = int.Parse(VersionTracking.CurrentVersion.Replace(".", ""));
                        // The token is inserted into a JavaScript string literal as it is.
                        string js = m_NativeJS.Replace("{{ACCESS_TOKEN}}", accessToken).Replace("{{VERSION}}", build.ToString());
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            wv.EvaluateJavaScriptAsync(js);
                        });
                    }

                    break;
                case WebNavigationResult.Timeout:                    
                case WebNavigationResult.Cancel:
                    break;
                case WebNavigationResult.Failure:
                    // Only failures are logged. Timeouts and cancellations are ignored.
                    Console.WriteLine("***** NAVIG ERROR " + e.Url);
                    break;
            }
        }

        public async void RunTimePermission()
        {
            // Only queries the current camera and microphone permission status through the
            // Permissions plugin. The calls run one after the other.
            await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
            await CrossPermissions.Current.CheckPermissionStatusAsync<MicrophonePermission>();
        }

        protected override bool OnBackButtonPressed()
        {
            // Back moves through the web view's history. Returning true consumes the press, so
            // this page is not popped.
            wv.GoBack();

            return true;
        }
    }
}
