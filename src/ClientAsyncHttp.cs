// The HTTP helper: one GET in the background, answered on the main thread.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class ClientAsyncHttp : MonoBehaviour
{
    string url;
    Action<string, int> callback;
    int timeout;
    Task<Result> task;

    struct Result
    {
        public string body;
        public int status;
    }

    public static ClientAsyncHttp Create(string url, Action<string, int> callback, int timeout)
    {
        ClientAsyncHttp http = new GameObject("ClientAsyncHttp").AddComponent<ClientAsyncHttp>();
        http.url = url;
        http.callback = callback;
        http.timeout = timeout;
        return http;
    }

    /// <summary>
    /// HttpClient's default handler honours http_proxy. A non-success status gives an empty body;
    /// a failure or timeout gives "" and 0.
    /// </summary>
    public void Request()
    {
        string u = url;
        int t = timeout;
        task = Task.Run(async () =>
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(t) })
                using (HttpResponseMessage rsp = await client.GetAsync(u))
                {
                    string body = rsp.IsSuccessStatusCode ? await rsp.Content.ReadAsStringAsync() : "";
                    return new Result { body = body, status = (int)rsp.StatusCode };
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("ClientAsyncHttp " + u + ": " + e.Message);
                return new Result { body = "", status = 0 };
            }
        });
    }

    void Update()
    {
        if (task != null && task.IsCompleted)
        {
            Result r = task.Result;
            task = null;
            if (callback != null)
            {
                callback(r.body, r.status);
            }
        }
    }

    // Callers destroy only this component; its holder object goes with it.
    void OnDestroy()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
