// Stands in for WWW (a real HTTP GET; Host.hostMap sends a host name to an address on this
// machine), for the device's Java side (AndroidJavaClass/AndroidJavaObject print each call) and
// for UnityEngine.SocialPlatforms (only imported by the scripts).
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<(string text, string error)> request;

        public WWW(string url)
        {
            this.url = url;
            var uri = new Uri(url);
            // Only this machine is reachable: an unmapped outside host fails as when offline.
            string target = Host.hostMap.TryGetValue(uri.Host, out string address) ? uri.Scheme + "://" + address + uri.PathAndQuery
                          : uri.IsLoopback ? url : null;
            request = target == null ? Task.FromResult(("", "Cannot resolve destination host")) : Task.Run(() => Get(target));
        }

        static (string, string) Get(string target)
        {
            try
            {
                using (HttpResponseMessage r = client.Send(new HttpRequestMessage(HttpMethod.Get, target)))
                {
                    string body = r.Content.ReadAsStringAsync().Result;
                    return r.IsSuccessStatusCode ? (body, null) : (body, (int)r.StatusCode + " " + r.ReasonPhrase);
                }
            }
            catch (Exception e) { return ("", (e.InnerException ?? e).Message); }
        }

        // A coroutine waiting on this blocks until the answer is in, so runs stay deterministic.
        internal void Finish() { request.Wait(); }

        public string url { get; }
        public bool isDone { get { return request.IsCompleted; } }
        public string text { get { return isDone ? request.Result.text : ""; } }
        public string error { get { return isDone ? request.Result.error : null; } }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public class AndroidJavaObject
    {
        readonly string label;
        AndroidJavaObject(string label, bool quiet) { this.label = label; }
        public AndroidJavaObject(string className, params object[] args) : this("AndroidJavaObject(" + className + ")", false)
        {
            Console.WriteLine(label + (args.Length > 0 ? ".new(" + Args(args) + ")" : ""));
        }
        protected AndroidJavaObject(string label) { this.label = label; Console.WriteLine(label); }

        static string Args(object[] args) { return string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())); }
        void Print(string what, string name, object[] args) { Console.WriteLine(label + "." + what + "(" + name + (args.Length > 0 ? ", " + Args(args) : "") + ")"); }
        /// <summary>
        /// Stands in for the Java return value. A string result is the method or field name itself,
        /// an AndroidJavaObject result is a new object labelled with the call path that prints
        /// nothing on creation, and any other type gives its default. Real calls return whatever
        /// the Java side gives back.
        /// </summary>
        T Result<T>(string name)
        {
            if (typeof(T) == typeof(string)) return (T)(object)name;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(label + "." + name, true);
            return default;
        }

        /// <summary>
        /// Nothing reaches a JVM: every call, static call and field read only writes a line to the
        /// console.
        /// </summary>
        public void Call(string methodName, params object[] args) { Print("Call", methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Print("Call", methodName, args); return Result<T>(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { Print("CallStatic", methodName, args); return Result<T>(methodName); }
        public T GetStatic<T>(string fieldName) { Print("GetStatic", fieldName, new object[0]); return Result<T>(fieldName); }
        public override string ToString() { return label; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base("AndroidJavaClass(" + className + ")") { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
}
