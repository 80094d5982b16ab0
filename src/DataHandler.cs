using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AdaptivityCore;
using UnityEngine;

/// <summary>
/// Talks to the research data server: checks that it is reachable and sends finished estimation
/// sessions. Lives in the Start scene. Its coroutines yield their result last, for CoroutineWithData.
/// </summary>
public class DataHandler : MonoBehaviour
{
    /// <summary>
    /// Base address of the research data server, set in the Start scene.
    /// </summary>
    [SerializeField] private string baseAddress;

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
    /// Asks the server's status route; yields true when it answers with success.
    /// </summary>
    public IEnumerator IsApiConnectionAvailable()
    {
        HttpResponseMessage response = Send(new HttpRequestMessage(HttpMethod.Get, Url("api/status")));
        yield return response != null && response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Posts the session JSON for the ability; yields the HTTP status as a long (200 is success,
    /// 0 when the server could not be reached).
    /// </summary>
    public IEnumerator SaveEstimationSession(string estimationSessionJson, AbilityType abilityType)
    {
        HttpResponseMessage response = Send(new HttpRequestMessage(HttpMethod.Post, Url("api/sessions/" + abilityType))
        {
            Content = new StringContent(estimationSessionJson, Encoding.UTF8, "application/json")
        });
        yield return response != null ? (long)response.StatusCode : 0L;
    }

    private string Url(string route)
    {
        return baseAddress.TrimEnd('/') + "/" + route;
    }

    /// <summary>
    /// Waits for the answer, so the result is there in the frame the coroutine starts; null when
    /// the server could not be reached.
    /// </summary>
    private static HttpResponseMessage Send(HttpRequestMessage request)
    {
        try
        {
            return client.Send(request);
        }
        catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
        {
            Debug.LogWarning("Research data server not reached: " + e.Message);
            return null;
        }
    }
}
