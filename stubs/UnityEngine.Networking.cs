// Stand-in for the Unity engine's web requests (UnityEngine.Networking): a real HTTP request made
// with HttpClient; its operation is done when the answer or the error comes.
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest {
        static HttpClient client = new HttpClient();
        HttpRequestMessage message;
        public string error { get; private set; }

        public static UnityWebRequest Post(string uri, string postData, string contentType) {
            var request = new UnityWebRequest { message = new HttpRequestMessage(HttpMethod.Post, uri) };
            request.message.Content = new StringContent(postData, Encoding.UTF8, contentType);
            return request;
        }

        public UnityWebRequestAsyncOperation SendWebRequest() {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            client.SendAsync(message).ContinueWith(t => {
                if (t.IsFaulted) error = t.Exception.GetBaseException().Message;
                else if (!t.Result.IsSuccessStatusCode) error = "HTTP " + (int)t.Result.StatusCode;
                operation.isDone = true;
            });
            return operation;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation {
        public UnityWebRequest webRequest;
    }
}
