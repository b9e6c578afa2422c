// Stand-in for the Aliyun OSS SDK (Aliyun.OSS, Aliyun.OSS.Common): OssClient.PutObject by signed URL is a real,
// synchronous HTTP PUT of the stream to the URL (through EngineHost.MapUrl; a URL that is not local after mapping is
// refused). Every failure, refusal and non-2xx answer included, is thrown as OssException, which the scripts catch.
using System;
using System.IO;
using System.Net.Http;
using Aliyun.OSS.Common;
using UnityEngine;

namespace Aliyun.OSS
{
    public class PutObjectResult
    {
        public string ETag { get; internal set; }
        public System.Net.HttpStatusCode HttpStatusCode { get; internal set; }
    }

    public class OssClient
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        // The endpoint and keys are not used: signed URLs carry everything.
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret) { }

        public PutObjectResult PutObject(Uri signedUrl, Stream content)
        {
            string url = EngineHost.MapUrl(signedUrl.ToString());
            if (!EngineHost.IsLocalUrl(url))
                throw new OssException("refused: " + url + " is not a local address") { ErrorCode = "NetworkRefused", HostId = signedUrl.Host };
            HttpResponseMessage resp;
            try
            {
                var msg = new HttpRequestMessage(HttpMethod.Put, url) { Content = new StreamContent(content) };
                resp = client.Send(msg);
            }
            catch (Exception e)
            {
                throw new OssException(e.Message, e) { ErrorCode = "NetworkError", HostId = signedUrl.Host };
            }
            using (resp)
            {
                string requestId = resp.Headers.TryGetValues("x-oss-request-id", out var ids) ? string.Join(",", ids) : "";
                if (!resp.IsSuccessStatusCode)
                    throw new OssException("PUT answered " + (int)resp.StatusCode + " " + resp.ReasonPhrase)
                    { ErrorCode = ((int)resp.StatusCode).ToString(), RequestId = requestId, HostId = signedUrl.Host };
                return new PutObjectResult { ETag = resp.Headers.ETag?.Tag, HttpStatusCode = resp.StatusCode };
            }
        }
    }
}

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public string ErrorCode { get; internal set; }
        public string RequestId { get; internal set; } = "";
        public string HostId { get; internal set; } = "";
        public OssException(string message, Exception inner = null) : base(message, inner) { }
    }
}
