using System;
using System.Collections;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// Handles shuffling logic including visualizing needed animations and moves.
/// </summary>
public class ShellShuffler : MonoBehaviour
{
    /// <summary>
    /// How many times shells should swap places.
    /// </summary>
    [Tooltip("How many times shells should swap places.")]
    [Range(0, 1000)]
    [SerializeField]
    private int swapAmount = 10;

    /// <summary>
    /// The chance 1 divided by fakeSwapOdds to not actually swap two shells, but instead swapping them back to the start.
    /// </summary>
    [SerializeField]
    [Range(2, 100)]
    [Tooltip(
        "The chance 1 divided by fakeSwapOdds to not actually swap two shells, but instead swapping them back to the start.")]
    private int fakeSwapOdds = 5;

    /// <summary>
    /// Delay between each swap.
    /// </summary>
    [Range(0, 1)]
    [SerializeField]
    [Tooltip("Delay between each swap.")]
    private float swapDelay = 0.2f;

    /// <summary>
    /// The speed at which the swap should occur. This value can increase over time, which is why it is a curve.
    /// </summary>
    [Tooltip("The speed at which the swap should occur. This value can increase over time, which is why it is a curve.")]
    [SerializeField]
    private AnimationCurve swapSpeedCurve;

    /// <summary>
    /// A System.Random owned by this shuffler, not Unity's shared Random state.
    /// </summary>
    private Random rng = new Random();

    private Vector3 swapLiftDirection;

    private float elapsedTime = 0.0f;
    private float shuffleStartTime;

    public static ShellShuffler Instance { get; private set; }

    public bool IsShuffling { get; set; } = false;

    public int SwapAmount
    {
        get => this.swapAmount;
        set { this.swapAmount = value; }
    }

    public Vector3 SwapLiftDirection
    {
        get => swapLiftDirection;
        set { this.swapLiftDirection = value; }
    }

    public float SwapDelay
    {
        get => this.swapDelay;
        set { this.swapDelay = value; }
    }

    public float ShuffleStartTime
    {
        get => this.shuffleStartTime;
        set { this.shuffleStartTime = value; }
    }


    public float GetCurrentSwapSpeed()
    {
        return swapSpeedCurve.Evaluate(elapsedTime);
    }

    public void ShuffleStart()
    {
        StartCoroutine(Shuffle());
    }

    public void SkipShuffle()
    {
        // An elapsed time past every curve key evaluates the curve at its end value, and a zero
        // delay removes waits between swaps.
        elapsedTime = 1e8f;
        SwapDelay = 0.0f;
    }

    private void Awake()
    {
        // Singleton Instance Handling
        if (Instance == null)
        {
            Instance = this;
            return;
        }

        if (Instance != this)
        {
            // Destroys only this component; its GameObject and any other components remain.
            Destroy(this); 
        }
    }


    /// <summary>
    ///  Fetches a random shell that isn't swapping at the time of call. If all retry attempts failed it returns null. 
    /// </summary>
    /// <returns>a random shell that isn't swapping at the time of call or null on failure</returns>
    private ShellBehaviour GetRandomUnswappedShell()
    {
        // Gives up after ten busy shells and returns null, so a caller's retry loop can wait a
        // frame rather than spin.
        int triesLeft = 10;
        ShellBehaviour fetchedShell = null;
        while (fetchedShell == null)
        {
            fetchedShell = ShellSpawner.Instance.Shells[
                rng.Next(0, ShellSpawner.Instance.Shells.GetLength(0)),
                rng.Next(0, ShellSpawner.Instance.Shells.GetLength(1)),
                rng.Next(0, ShellSpawner.Instance.Shells.GetLength(2))
            ];
            if (fetchedShell.IsSwapping)
            {
                fetchedShell = null;
                --triesLeft;
                if (triesLeft == 0)
                    return null;
            }
        }

        return fetchedShell;
    }


    private ShellBehaviour GetShellwithNut()
    {
        var shells = ShellSpawner.Instance.Shells;
        var lastX = shells.GetUpperBound(0);
        var lastY = shells.GetUpperBound(1);
        var lastZ = shells.GetUpperBound(2);
        for (var x = shells.GetLowerBound(0); x <= lastX; x++)
        for (var y = shells.GetLowerBound(1); y <= lastY; y++)
        for (var z = shells.GetLowerBound(2); z <= lastZ; z++)
        {
            var shell = shells[x, y, z];
            if (shell.Nut != null)
                return shell.GetComponent<ShellBehaviour>();
        }

        // Shuffling needs a nut shell; a layout without one stops here before any swap.
        throw new InvalidOperationException("There is no shell containing a nut!");
    }

    /// <summary>
    /// Shell shuffling coroutine calling the actions and animations needed in the attached swap amount.
    /// </summary>
    /// <returns></returns>
    private IEnumerator Shuffle()
    {
        elapsedTime = shuffleStartTime;
        IsShuffling = true;
        ShellBehaviour nutShell = GetShellwithNut();
        int swapsRemaining = swapAmount;
        while (swapsRemaining > 0)
        {
            ShellBehaviour firstRandomShell = null;
            ShellBehaviour secondRandomShell = null;
            do
            {
                // The random range grows with swaps done, so the nut shell is sure to move on the
                // first swap and less likely later; Next(0, 0) returns 0.
                bool moveNutShell = !nutShell.IsSwapping && rng.Next(0, swapAmount - swapsRemaining) == 0;
                firstRandomShell = moveNutShell ? nutShell : GetRandomUnswappedShell();
                secondRandomShell = GetRandomUnswappedShell();

                // Waits even on failed picks, so busy shells get time to finish; a faster curve
                // shortens the wait, and a curve value of zero makes the wait infinite.
                yield return new WaitForSeconds(swapDelay * (1.0f / GetCurrentSwapSpeed()));
            } while (firstRandomShell == null || secondRandomShell == null || firstRandomShell == secondRandomShell);

            
            Swap(firstRandomShell, secondRandomShell);
            --swapsRemaining;
            //Clear references
            firstRandomShell = null;
            secondRandomShell = null;
        }

        AudioManager.Instance.PlaySound("drumFill1");
        // The last animation and the drum cue finish before IsShuffling goes false and selection
        // opens.
        yield return new WaitForSeconds(1.0f);

        IsShuffling = false;
    }

    /// <summary>
    /// Triggers a swap of two shells with an animation that may (on chance) fail. Also responsible for updating the shells array. 
    /// </summary>
    /// <param name="firstShell">The first of the two shells to swap.</param>
    /// <param name="secondShell">The second of the two shells to swap.</param>
    private void Swap(ShellBehaviour firstShell, ShellBehaviour secondShell)
    {
        if (firstShell == secondShell)
        {
            throw new ArgumentException("You can't swap the same shell with itself!");
        }

        // With fakeSwapOdds at 5 there is a one in five chance; 0 or 1 would make every swap
        // fake, which the range keeps out.
        bool fakeSwap = rng.Next(0, fakeSwapOdds) == 0;

        firstShell.StartSwap(secondShell.gameObject, GetComponent<ShellShuffler>(), fakeSwap);
        secondShell.StartSwap(firstShell.gameObject, GetComponent<ShellShuffler>(), fakeSwap);

        // A fake swap moves shells out and back, so the array must stay unchanged to match their
        // final positions.
        if (!fakeSwap)
        {
            ShellSpawner.Instance.Swap(firstShell, secondShell);
        }
    }


    /// <summary>
    /// <see cref="UnityEngine.MonoBehaviour.Update()"/>
    /// </summary>
    private void Update()
    {
        if (IsShuffling)
        {
            elapsedTime += Time.deltaTime;
        }
    }
}
