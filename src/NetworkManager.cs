/*
 * Keeps one shared instance that decides whether saving to the database may happen. It combines
 * two settings flags, network reachability and the result of the last API check.
 * CheckApiConnection must be run as a coroutine to refresh that result; until it finishes,
 * HasApiConnection returns the previous value, which starts as false.
 * HasExceededLastAvailabilityCheck lets callers decide when to check again.
 */
using UnityEngine;
using System.Collections;
using System;

public class NetworkManager : MonoBehaviour
{
    [SerializeField]
    private GameSettings gameSettings = default;

    private bool apiConnectionAvailable;

    public static NetworkManager Instance { get; private set; }

    public DateTime AvailabilityLastCheckedAt { get; set; }

    public bool ApiConnectionChecked { get; set; }

    public bool IsSavingPossible()
    {
        // Saving needs three things: saving enabled, either wifi-only turned off or local network
        // reachability, and a successful last API check.
        return IsDbSavingAllowed() && (IsDbSavingAllowedViaWifiOnly() == false || HasWifiOrLanConnection()) && HasApiConnection();
    }

    /// <summary>
    /// Same as IsSavingPossible, but without the API check result.
    /// </summary>
    public bool IsSavingAllowedWithCurrentConnection()
    {
        return IsDbSavingAllowed() && (IsDbSavingAllowedViaWifiOnly() == false || HasWifiOrLanConnection());
    }

    public bool HasExceededLastAvailabilityCheck(double valueInMinutes)
    {
        // MinValue means the API was never checked, which counts as expired. Otherwise, if the
        // check ran at time t, a value of 5 returns true only after t + 5 minutes UTC.
        if (AvailabilityLastCheckedAt == DateTime.MinValue)
            return true;
        return AvailabilityLastCheckedAt.AddMinutes(valueInMinutes) < DateTime.UtcNow;
    }

    public IEnumerator CheckApiConnection()
    {
        // ApiConnectionChecked stays false while the check runs. It becomes true only after the
        // result and the timestamp are stored.
        ApiConnectionChecked = false;
        var apiConnectionCoroutine = new CoroutineWithData(this, DataHandler.Instance.IsApiConnectionAvailable());
        yield return apiConnectionCoroutine.Coroutine;
        // The coroutine's result must be a bool; a null or any other type fails this cast.
        apiConnectionAvailable = (bool)apiConnectionCoroutine.GetResult();
        Debug.Log($"Verbindungstest { (apiConnectionAvailable ? "erfolgreich" : "nicht erfolgreich")}!");
        AvailabilityLastCheckedAt = DateTime.UtcNow;
        ApiConnectionChecked = true;
    }

    public bool HasWifiOrLanConnection()
    {
        // Only local network reachability counts, so a carrier data connection returns false.
        return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public bool HasApiConnection()
    {
        return apiConnectionAvailable;
    }

    private bool IsDbSavingAllowedViaWifiOnly()
    {
        return gameSettings.IsDbSavingAllowedViaWifiOnly;
    }
    private bool IsDbSavingAllowed()
    {
        return gameSettings.IsDbSavingAllowed;
    }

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
}
