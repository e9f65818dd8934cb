/*
 * Plain data shapes for a fetch-style request bridge. A Payload pairs a command name with
 * PayloadArgs, which hold the URL, access token, request ID and FetchOptions (method, headers,
 * body, optional file data). FetchResponse holds the status, headers and a text or binary body
 * tagged with a requestID. MyHttpContent is an empty request body labelled as JSON.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using static System.Net.Mime.MediaTypeNames;

namespace PriviNix
{
    public class MyHttpContent : StringContent
    {
        public MyHttpContent() : base("")
        {
            // StringContent's constructor labels the body text/plain; this replaces that with
            // application/json, carrying no charset parameter.
            Headers.ContentType = new MediaTypeHeaderValue(Application.Json);
        }
    }

    public class FetchResponse
    {
        public int requestID { get; set; }
        public bool isJSON {get;set;}
        public bool resolve { get; set; }
        public int status { get; set; }
        public string body { get; set; }
        public string bodyBinary { get; set; }
        public Dictionary<string, IEnumerable<string>> headers { get; set; }
    }

    public class FetchOptions
    {
        public Dictionary<string, string> Headers { get; set; }
        public string Body { get; set; }
        public string Method { get; set; }
        public string FileData { get; set; }
        public bool IsBinary { get; set; }
        public string FileName { get; set; }
    }
    public class PayloadArgs
    {
        public string AccessToken { get; set; }
        public string URL { get; set; }
        public int RequestID { get; set; }
        public FetchOptions Options { get; set; }
        public string FileName { get; set; }
    }
    public class Payload
    {
        public string Cmd { get; set; }
        public PayloadArgs Args { get; set; }
    }
}
