/*
 * Loads a scene asynchronously behind a loading object and blocks navigation and input meanwhile.
 * Activation is held until loading reaches 0.9 progress and, when asked, until an estimated total
 * of 2 seconds has passed. The static flag blocks overlapping transitions across all instances.
 * That flag and the input block are cleared only in OnDestroy.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class TransitionManager : MonoBehaviour
{
    private const float MINIMUM_LOADING_TIME = 2f;

    private static bool currentlyLoadingScene = false;

    [SerializeField]
    private GameObject loadingObject = default;

    public void TransitionToNewScene(string newScenePath, bool useMinimumTime)
    {
        if (currentlyLoadingScene == true)
            return;
        EventSystem.current.sendNavigationEvents = false;
        hInput.BlockInput = true;
        Instantiate(loadingObject);
        loadingObject.SetActive(true);
        // The flag is set from whether StartCoroutine returned a coroutine.
        currentlyLoadingScene = StartCoroutine((LoadNewSceneAsynchronosly(newScenePath, useMinimumTime))) != null;
    }
    private IEnumerator LoadNewSceneAsynchronosly(string newScenePath, bool useMinimumTime)
    {
        AsyncOperation loadingOperation = SceneManager.LoadSceneAsync(newScenePath);
        // While activation is not allowed, Unity holds progress at 0.9, which is why the loop
        // below waits for 0.9 rather than 1.
        loadingOperation.allowSceneActivation = false;
        float timeSpentLoading = 0f;
        while (loadingOperation.progress < 0.9f)
        {
            timeSpentLoading += Time.unscaledDeltaTime;
            yield return null;
        }
        // Activation time is estimated as one ninth of the time the first 0.9 took. Example: a 0.9
        // s load gives a 0.1 s estimate and 1.0 s in total, so the coroutine waits 1.0 s more to
        // reach 2 s.
        float timeSpent10th = (timeSpentLoading / 9f);
        float timeSpentLoadingAndActivating = timeSpentLoading + timeSpent10th;
        if (useMinimumTime == true && timeSpentLoadingAndActivating < MINIMUM_LOADING_TIME)
            yield return new WaitForSecondsRealtime( MINIMUM_LOADING_TIME- timeSpentLoadingAndActivating);
        loadingOperation.allowSceneActivation = true;
        while (loadingOperation.isDone == false)
        {
            yield return null;
        }
    }

    private void OnDestroy()
    {
        hInput.BlockInput = false;
        currentlyLoadingScene = false;
    }
}
