/*
 * Turns the dart rounds into a 3D cube search. The arena is a 2×2×2 or 3×3×3 grid of child cubes;
 * each round picks one as the target, and the round is a hit when the last cube the player entered
 * is that target. ChangeCubeMaterial records the entered cube and swaps materials (0 entered, 1 at
 * rest, 2 revealed target). The base class Update still runs the timer, replay and game over. The
 * larger grid is switched on at the start or on a round listed in the run data.
 */
using System.Collections.Generic;
using AdaptivityCore;
using UnityEngine;
using UnityEngine.Serialization;

public class Mode2Manager3D : Mode2Manager
{
    new public static Mode2Manager3D Instance { get; private set; }
    public Material[] Materials => this.materials;

    [SerializeField]
    [FormerlySerializedAs("Materials")]
    private Material[] materials = new Material[3];
    [SerializeField]
    [FormerlySerializedAs("Cube3")]
    private GameObject cubeFor3Times3Times3;
    [SerializeField]
    [FormerlySerializedAs("Cube2")]
    private GameObject cubeFor2Times2Times2;
    private GameObject currentCubeArena;
    private bool isCube2By2Active;

    protected GameObject CurrentCube { get; set; }
    private int currentCubeNumber;
    private Vector3 currentCubePosition;

    private GameObject lastEnteredCube;
    private Queue<int> increaseCubes;

    public void ChangeCubeMaterial(GameObject cube, int materialNo)
    {
        // Indices outside the materials array throw. Index 0 also marks the cube as the one last
        // entered, which DetermineRoundResult compares.
        if (materialNo < 0 || materialNo >= this.Materials.Length)
            throw new System.Exception("Materials number not in materials array");
                
        if (materialNo == 0)
            this.lastEnteredCube = cube;

        cube.GetComponent<MeshRenderer>().sharedMaterial = this.Materials[materialNo];
    }

    protected override void PrepareNextRound(float fixedCube)
    {
        if (RunData.IsAdaptivityEnabled)
        {
            VallelioAdaptivityManager.Instance.NextItem(AbilityType.DISTANCE);
        }
        CheckIncreasedDifficulty();

        if (CurrentCube != null)
        {
            // set previous cube to material: activeRest
            CurrentCube.GetComponent<MeshRenderer>().sharedMaterial = this.Materials[1];
        }

        if (fixedCube < 0)
        {
            // Random.Range excludes its upper bound, so the index is 0–7 in the 2×2 arena and 0–26
            // in the 3×3 one.
            currentCubeNumber = Random.Range(0, isCube2By2Active ? 8 : 27);  // get new cubenumber
        }
        else if (fixedCube < (isCube2By2Active ? 8 : 27))
        {
            currentCubeNumber = (int)fixedCube;
        }
        else
        {
            throw new System.Exception("Fixed Cube Number out of Range!");
        }
        CurrentCube = currentCubeArena.transform.GetChild(currentCubeNumber).gameObject;
        currentCubePosition = CurrentCube.transform.position;
        // Cube positions are scaled up for the goal: times 2 in the small arena and times 1.5 in
        // the large one, so a cube at x = 1 gives 2 or 1.5.
        GoalPosition = isCube2By2Active ? currentCubePosition *2: currentCubePosition * 1.5f;

        this.AudioManager.UpdatePosition(Address.Target, this.GoalPosition, this.ReferenceSize, AxisType.XYZ);
        this.AudioManager.GameModeMutedSonification = false;

        TimeRemaining = MaxTime;
        Round++;
    }

    protected override bool PositionValid(int mode = 0)
    {
        // Only for 2D-Mode
        return true;
    }

    protected override bool DetermineRoundResult()
    {
        // The target is shown in material 2 when the round ends.
        CurrentCube.GetComponent<MeshRenderer>().sharedMaterial = this.Materials[2];

        return CurrentCube == lastEnteredCube;
    }

    protected override void LoadDifficulty()
    {
        base.LoadDifficulty();
        increaseCubes = new Queue<int>(RunData.IncreaseCubes);
        // Peek throws on an empty queue, so IncreaseCubes needs at least one entry. A leading 0
        // starts the game in the 3×3 arena.
        if (increaseCubes.Peek() == 0)
        {
            increaseCubes.Dequeue();
            this.ActivateThreeCubes();
        }
        else
        {
            this.ActivateTwoCubes();
        }
    }
    
    protected override bool CheckIncreasedDifficulty()
    {
        bool isIncreased = false;
        // Pieces and rings don't apply here; only the arena size and the time change.
        if (increaseCubes.Count > 0 && increaseCubes.Peek() == Round)
        {
            ActivateThreeCubes();
            isIncreased = true;
        }
        if (ReduceTime.Count > 0 && ReduceTime.Peek() == Round)
        {
            MaxTime -= TimeReduction;
            ReduceTime.Dequeue();
            isIncreased = true;
        }
        return isIncreased;
    }

    protected override void Awake()
    {
        // The base Awake is not called, so the base Instance and placeholder stage stay unset.
        // RunData is loaded in Start through LoadDifficulty.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    private void ActivateThreeCubes()
    {
        cubeFor3Times3Times3.gameObject.SetActive(true);
        cubeFor2Times2Times2.gameObject.SetActive(false);
        currentCubeArena = cubeFor3Times3Times3;
        isCube2By2Active = false;
    }

    private void ActivateTwoCubes()
    {
        cubeFor3Times3Times3.gameObject.SetActive(false);
        cubeFor2Times2Times2.gameObject.SetActive(true);
        currentCubeArena = cubeFor2Times2Times2;
        isCube2By2Active = true;
    }

    private int GetIntFromString(string numberText)
    {
        // Parses the first run of digits, so "Cube12" gives 12; text with no digits makes
        // int.Parse throw.
        return int.Parse(System.Text.RegularExpressions.Regex.Match(numberText, @"\d+").Value);
    }
}
