using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AdaptivityCore;
using UnityEngine;

/// <summary>
/// Talks to the research data server: checks that it is reachable and sends finished estimation
/// sessions. Lives in the Start scene. Its coroutines poll the request each frame and yield its
/// result last, for CoroutineWithData.
/// </summary>
public class DataHandler : MonoBehaviour
{
    /// <summary>
    /// Base address of the research data server, e.g. "http://127.0.0.1:5080/".
    /// </summary>
    [SerializeField] private string baseAddress = "http://127.0.0.1:5080/";

    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

    public static DataHandler Instance { get; private set; }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Asks the server's status route; yields true last when it answers with success.
    /// </summary>
    public IEnumerator IsApiConnectionAvailable()
    {
        Task<HttpResponseMessage> request = Task.Run(() => client.GetAsync(Url("api/status")));
        while (!request.IsCompleted)
        {
            yield return null;
        }
        yield return Succeeded(request) && request.Result.IsSuccessStatusCode;
    }

    /// <summary>
    /// Posts the session JSON for the ability; yields the HTTP status as a long last (200 is
    /// success, 0 when the server could not be reached).
    /// </summary>
    public IEnumerator SaveEstimationSession(string estimationSessionJson, AbilityType abilityType)
    {
        Task<HttpResponseMessage> request = Task.Run(() => client.PostAsync(Url("api/sessions/" + abilityType),
            new StringContent(estimationSessionJson, Encoding.UTF8, "application/json")));
        while (!request.IsCompleted)
        {
            yield return null;
        }
        yield return Succeeded(request) ? (long)request.Result.StatusCode : 0L;
    }

    private string Url(string route)
    {
        return baseAddress.TrimEnd('/') + "/" + route;
    }

    private static bool Succeeded(Task<HttpResponseMessage> request)
    {
        if (request.Status != TaskStatus.RanToCompletion)
        {
            Debug.LogWarning("Research data server not reached: " + request.Exception?.GetBaseException().Message);
            return false;
        }
        return true;
    }
}
