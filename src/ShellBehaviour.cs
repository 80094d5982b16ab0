/*
 * Animates one shell of the shell game: it drops in along SpawnDirection, arcs around another
 * shell during swaps, and lifts off its nut when revealed. Update runs the spawn or reveal
 * animation while spawnProgress is non-negative, and advances a swap only after that. A StartSwap
 * during a spawn therefore waits until the spawn finishes. Swap timing and lift direction come
 * from the ShellShuffler handed to StartSwap, and selection is shown through the Animator's
 * isSelected flag.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Animator))]
[SelectionBase]
public class ShellBehaviour : MonoBehaviour {
    private static readonly int IsSelected = Animator.StringToHash("isSelected");

    [Header("References")]
    [SerializeField, Tooltip("The prefab for the nut object that will be displayed below the shell.")]
    private GameObject prefabNut;
    [SerializeField, Tooltip("Root to which the spawned nut will be attached. It part of the shell prefab."), FormerlySerializedAs("NutRoot")]
    private Transform nutRoot;
    [SerializeField, Tooltip("Animator for lifting, dropping, etc. the shell")]
    private Animator shellAnimator;

    [Header("Swap")]
    [SerializeField, Tooltip("Curve that determines how the swap is interpolated.")]
    private AnimationCurve swapCurve;
    [SerializeField, Tooltip("Curve that determines how much the shell is lifted when the swap occurs.")]
    private AnimationCurve swapLiftCurve;
    [SerializeField, Tooltip("Height the shell will be swapped in the swap lift direction.")]
    private float swapLiftHeight = 5.0f;
    
    [Header("Spawn")]
    [SerializeField, Tooltip("Height of the shell when it is first spawned.")]
    private float spawnHeight = 5.0f;
    [SerializeField, Tooltip("Animation curve going from 0 to 1 over time")]
    private AnimationCurve spawnCurve;

    // Implementation details
    private bool isFakeSwapping = true;
    
    private ShellShuffler shuffler;
    /// <summary>
    /// Seconds into the spawn or reveal animation. A value of -1 marks it finished, and a value of
    /// 0 makes the next UpdateSpawn capture the current position as the resting point.
    /// </summary>
    private float spawnProgress;
    private bool reverseSpawn;
    private Vector3 swapStartPosition;
    private Vector3 swapEndPosition;
    private Vector3 swapMidwayPosition;
    private Quaternion swapStartRotation;
    private float swapProgress;
    private Vector3 spawnEndPosition;

    public bool IsHovering { get; set; }
    public bool IsSwapping { get; set; }
    public bool IsRevealed { get; private set; }
    public Vector3 SpawnDirection { get; internal set; }
    public GameObject Nut { get; set; }
    public AnimationCurve SwapCurve { get { return swapCurve; } set { swapCurve = value; } }

    public void AddNut() {
        if (Nut == null) {
            Nut = Instantiate(prefabNut, nutRoot);
        } else {
            Debug.LogWarning("Attempted to add a nut, but the shell already has a nut!");
        }
    }

    /// <summary>
    /// Takes the arc endpoints from both shells' current positions. The shuffler must stay usable
    /// until the swap completes, because UpdateSwap reads its speed and lift direction every frame.
    /// </summary>
    public void StartSwap(GameObject otherShell, ShellShuffler shellShuffler, bool doFakeSwap) {
        AudioManager.Instance.PlaySound("woosh");
        swapEndPosition = otherShell.transform.position;
        swapStartPosition = transform.position;
        swapMidwayPosition = swapStartPosition + (swapEndPosition - swapStartPosition) * 0.5f;
        swapStartRotation = transform.rotation;
        shuffler = shellShuffler;
        swapProgress = 0;
        IsSwapping = true;

        isFakeSwapping = doFakeSwap;
    }

    public void Select() {
        if(IngameMenuManager.Instance.IsGamePlaying())
            shellAnimator.SetBool(IsSelected, true);
    }

    public void UnSelect() {
        shellAnimator.SetBool(IsSelected, false);
    }

    /// <summary>
    /// Plays the spawn curve backwards from the resting position, so the shell rises along
    /// SpawnDirection while the nut stays pinned at the resting point. Later calls return at once.
    /// </summary>
    public void Reveal() {
        if (IsRevealed) {
            return;
        }

        shellAnimator.SetBool(IsSelected, false);
        reverseSpawn = true;
        spawnProgress = 0.0f;
        IsRevealed = true;
    }
    
    private void Start() {
        UpdateSpawn();
    }
    
    /// <summary>
    /// Spawn or reveal takes priority over swapping, so a swap started mid-reveal is held until the
    /// reveal ends.
    /// </summary>
    private void Update() {
        if (spawnProgress >= 0.0) {
            UpdateSpawn();
        } else if (IsSwapping) {
            UpdateSwap();
        }
    }

    /// <summary>
    /// Rotates the start offset about the midpoint around the lift direction. At 180 degrees the
    /// offset lands on the other shell's position, and at 360 degrees it returns to the start for a
    /// fake swap. With a swap speed of 2, the arc takes 0.5 seconds.
    /// </summary>
    private void UpdateSwap() {
        swapProgress += Time.deltaTime * shuffler.GetCurrentSwapSpeed();
        if (swapProgress < 1.0) {
            float angle = SwapCurve.Evaluate(swapProgress) * (isFakeSwapping ? 360 : 180);
            var rotation = Quaternion.AngleAxis(angle, shuffler.SwapLiftDirection);
            transform.position = swapMidwayPosition + rotation * (swapStartPosition - swapMidwayPosition);
            transform.rotation = swapStartRotation * Quaternion.AngleAxis(angle, Vector3.up);
            transform.position += Vector3.Lerp(Vector3.zero, swapLiftHeight * shuffler.SwapLiftDirection, swapLiftCurve.Evaluate(swapProgress));
        } else {
            swapProgress = 0;
            IsSwapping = false;
            // Snaps to the exact endpoint, because on the previous frame progress stopped short of
            // 1 and the shell still carried the lift offset.
            transform.position = isFakeSwapping ? swapStartPosition : swapEndPosition;
        }
    }

    private void UpdateSpawn() {
        // Start and Reveal both leave progress at 0, so each run rests on the position the shell
        // holds when it begins.
        if (spawnProgress == 0.0f) {
            spawnEndPosition = transform.position;
        }

        // Progress is clamped to the last key's time, so the final frame lands exactly on the
        // curve's end. If the last key sits at 1.5, progress of 1.48 plus a 0.05 step becomes 1.5.
        spawnProgress = Mathf.Min(spawnProgress + Time.deltaTime, spawnCurve[spawnCurve.length - 1].time);

        // When revealing, the curve is read from its last key back toward 0.
        float time = reverseSpawn ? spawnCurve[spawnCurve.length - 1].time - spawnProgress : spawnProgress;
        transform.position = Vector3.Lerp(spawnEndPosition + SpawnDirection * spawnHeight, spawnEndPosition, spawnCurve.Evaluate(time));
        if (Nut != null) {
            Nut.transform.position = spawnEndPosition;
        }

        if (spawnProgress >= spawnCurve[spawnCurve.length - 1].time) {
            spawnProgress = -1.0f;
        }
    }
}
