/*
 * A singleton that picks a table for the run's axis type and moves itself onto it through
 * ShellTable.Activate. It then spawns a grid of shell prefabs one at a time and puts a nut in
 * exactly one of them at random. The grid is stored in Shells, which GetShellIndex, Swap,
 * RevealAll and Cleanup work on. UpdateTableAndCamera must set Table before spawning, because
 * every position and spawn direction is read from it, and SpawnShells waits while a table switch
 * is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class spawns shells of a specific table.
/// </summary>
public class ShellSpawner : MonoBehaviour
{
    /// <summary>
    /// The singleton instance.
    /// </summary>
    public static ShellSpawner Instance { get; private set; }


    /// <summary>
    /// Is the spawning sequence done?
    /// </summary>
    public bool IsSpawnFinished { get; private set; }

    public static Vector3 ShellScale { get; set; } = Vector3.one;

    [SerializeField,Tooltip("Transform of the camera at the start of the game.")]
    private Transform cameraStartTransform;

    #region Configure shell size
    private float GetAxisCenter(float min, float max)
    {
        return min + (max - min) * .5f;
    }

    /// <summary>
    /// Bounds are fractions of Table.SpawnScale: -0.25 on a table of scale 2 places the outermost
    /// shell 0.5 units from the centre.
    /// </summary>
    [Header("Spawn positions X")]
    [SerializeField, Range(-1f, 1f)]
    private float minShellPosX = -0.25f;

    [SerializeField, Range(-1f, 1f)]
    private float maxShellPosX = 0.25f;


    [Header("Spawn positions Y")]
    [SerializeField, Range(-1f, 1f)]
    private float minShellPosY = -0.25f;

    [SerializeField, Range(-1f, 1f)]
    private float maxShellPosY = 0.25f;


    [Header("Spawn positions Z")]
    [SerializeField, Range(-1f, 1f)]
    private float minShellPosZ = -0.25f;

    [SerializeField, Range(-1f, 1f)]
    private float maxShellPosZ = 0.25f;

    /// <summary>
    /// The inspector keeps the counts within 1 to 10, but the public setters accept any value, and
    /// SpawnShells rejects zero.
    /// </summary>
    [Header("Number of shells"), SerializeField, Range(1, 10)] 
    private int numShellsX = 3;

    [SerializeField, Range(1, 10)]
    private int numShellsY = 1;

    [SerializeField, Range(1, 10)]
    private int numShellsZ = 3;

    /// <summary>
    /// Number of shells along the X axis.
    /// </summary>
    public int NumShellsX { get { return numShellsX; } set { numShellsX = value; } }

    /// <summary>
    /// Number of shells along the Y axis.
    /// </summary>
    public int NumShellsY { get { return numShellsY; } set { numShellsY = value; } }

    /// <summary>
    /// Number of shells along the Z axis.
    /// </summary>
    public int NumShellsZ { get { return numShellsZ; } set { numShellsZ = value; } }

    /// <summary>
    /// The shell GameObjects in the scene.
    /// </summary>
    public ShellBehaviour[,,] Shells { get; private set; }

    #endregion

    /// <summary>
    /// Waited after every shell, so a 3 by 1 by 3 grid takes about 9 × 0.1 + 0.5 = 1.4 seconds
    /// before IsSpawnFinished is set.
    /// </summary>
    [Header("Delays")]
    [SerializeField,Tooltip("Delay between each spawn of a shell"), Range(0, .1f)]
    private float spawnDelay = .1f;

    [SerializeField,Tooltip("Delay after all shells have been spawned"), Range(0f, 5f)]
    private float spawnFinishedDelay = .5f;

    /// <summary>
    /// Position in spawn order, where X changes fastest, then Y, then Z.
    /// </summary>
    private int shellIndexWithNut;
    private GameObject shellParent;
    public float SpawnScale => Table.SpawnScale;

    [SerializeField]
    private GameObject shellPrefab;

    [Header("Tables")]
    [SerializeField, Tooltip("Table that allows spawning on the X and Y axis.")]
    private ShellTable tableXY;

    [SerializeField, Tooltip("Table that allows spawning on the X and Z axis.")]
    private ShellTable tableXZ;

    [SerializeField, Tooltip("Table that allows spawning on the Y and Z axis.")]
    private ShellTable tableYZ;


    [Header("Large Tables")]
    [SerializeField, Tooltip("Table that allows spawning on the X and Y axis.")]
    private ShellTable tableLargeXY;

    [SerializeField, Tooltip("Table that allows spawning on the X and Z axis.")]
    private ShellTable tableLargeXZ;

    [SerializeField, Tooltip("Table that allows spawning on the Y and Z axis.")]
    private ShellTable tableLargeYZ;

    /// <summary>
    /// The tables that is used in the modification phase.
    /// </summary>
    public ShellTable Table { get; private set; }

    /// <summary>
    /// Destroy all shells.
    /// </summary>
    public void Cleanup()
    {
        // Destroys the GameObject that parents each shell, together with its children, then sets
        // Shells to null; a call while Shells is null throws.
        ShellBehaviour[,,] shells = Shells;
        int lastPlane = shells.GetUpperBound(0);
        int lastRow = shells.GetUpperBound(1);
        int lastCol = shells.GetUpperBound(2);

        for (int plane = shells.GetLowerBound(0); plane <= lastPlane; ++plane)
            for (int row = shells.GetLowerBound(1); row <= lastRow; ++row)
                for (int col = shells.GetLowerBound(2); col <= lastCol; ++col)
                    Destroy(shells[plane, row, col].transform.parent.gameObject);

        Shells = null;
    }

    /// <summary>
    /// Get the index of a shell.
    /// </summary>
    /// <param name="sb"></param>
    /// <returns></returns>
    public (int, int, int) GetShellIndex(ShellBehaviour sb)
    {
        // Linear search over the grid by reference; (-1, -1, -1) means the shell is not in it.
        for (int x = 0; x < NumShellsX; x++)
        {
            for (int y = 0; y < NumShellsY; y++)
            {
                for (int z = 0; z < NumShellsZ; z++)
                {
                    if (Shells[x, y, z] == sb) return (x, y, z);
                }
            }
        }

        return (-1, -1, -1);
    }

    /// <summary>
    /// Gets edges of a bounding around the outermost spawn positions in local coordinates.
    /// </summary>
    /// <returns>(minX, maxX, minY, maxY, minZ, maxZ)</returns>
    public (float, float, float, float, float, float) GetSpawnExtentLocal()
    {
        // Uses the same scaling as the spawn positions, giving the outer bounds of the grid in the
        // same local units as the shells' localPosition.
        var minX = this.minShellPosX * Table.SpawnScale;
        var maxX = this.maxShellPosX * Table.SpawnScale;
        var minY = this.minShellPosY * Table.SpawnScale;
        var maxY = this.maxShellPosY * Table.SpawnScale;
        var minZ = this.minShellPosZ * Table.SpawnScale;
        var maxZ = this.maxShellPosZ * Table.SpawnScale;

        return (minX, maxX, minY, maxY, minZ, maxZ);
    }

    /// <summary>
    /// Reveals all shells.
    /// </summary>
    public void RevealAll()
    {
        ShellBehaviour[,,] shells = Shells;
        int lastPlane = shells.GetUpperBound(0);
        int lastRow = shells.GetUpperBound(1);
        int lastCol = shells.GetUpperBound(2);

        // Needs a finished spawn: Shells must be non-null and every slot filled, which happens
        // only after the last spawn step.
        for (int plane = shells.GetLowerBound(0); plane <= lastPlane; ++plane)
            for (int row = shells.GetLowerBound(1); row <= lastRow; ++row)
                for (int col = shells.GetLowerBound(2); col <= lastCol; ++col)
                    shells[plane, row, col].Reveal();
    }

    /// <summary>
    /// Starts the spawning.
    /// </summary>
    public void SpawnShellsStart()
    {
        StartCoroutine(SpawnShells());
    }

    /// <summary>
    /// Swaps the ShellBehaviours in the ShellTable's shells array.
    /// </summary>
    /// <param name="a">ShellBehaviour A</param>
    /// <param name="b">ShellBehaviour B</param>
    public void Swap(ShellBehaviour a, ShellBehaviour b)
    {
        (int ix, int iy, int iz) = GetShellIndex(a);
        (int ix_b, int iy_b, int iz_b) = GetShellIndex(b);
        // Only the grid entries trade places; the shells' transforms are untouched. A shell that
        // is not in the grid yields -1 indices, and the write throws IndexOutOfRangeException.
        Shells[ix, iy, iz] = b;
        Shells[ix_b, iy_b, iz_b] = a;
    }

    private bool switchingTables;
    public IEnumerator UpdateTableAndCamera()
    {
        // SpawnShells polls this flag, so no shell is placed until the new table is active and its
        // two-second wait is over.
        switchingTables = true;

        ShellTable nextTable = null;
        switch (ShellGameManager.Instance.RunData.AxisType)
        {
            // Single-axis types use a plane containing that axis, and the large table is chosen
            // when either count on that plane exceeds 5; XZ with numShellsX 6 gives tableLargeXZ.
            case AxisType.X:
            case AxisType.XZ:
                nextTable = numShellsX > 5 | numShellsZ > 5 ? tableLargeXZ : tableXZ;
                break;
            case AxisType.Y:
            case AxisType.XY:
                nextTable = numShellsX > 5 | numShellsY > 5 ? tableLargeXY : tableXY;
                break;
            case AxisType.Z:
            case AxisType.ZY:
                nextTable = numShellsY > 5 | numShellsZ > 5 ? tableLargeYZ : tableYZ;
                break;
            case AxisType.XYZ:
                // Returns null when the chosen table is already the current one or when no count
                // is above 1, and both cases keep the current table.
                nextTable = GetTableFromSpawnerParameters();
                break;
            default:
                break;
        }

        if (nextTable != null && nextTable != Table)
        {
            // The new table's camera starts its move from the old table's camera, or from
            // cameraStartTransform on the first switch.
            Transform cameraPose = cameraStartTransform;
            if (Table != null)
            {
                cameraPose = Table.Deactivate();
            }

            nextTable.Activate(this, cameraPose);
            Table = nextTable;
            // A fixed pause while the camera moves; SpawnShells stays blocked until it ends.
            yield return new WaitForSeconds(2f);
        }

        switchingTables = false;

        // Wait a frame because animation curve transform updates happens after this coroutine is finished for some reason.
        yield return new WaitForEndOfFrame();
    }

    private ShellTable GetTableFromSpawnerParameters()
    {
        ShellTable nextTable;

        // The plane follows which counts exceed 1: X and Y give XY, X alone gives XZ, Y and Z with
        // X at 1 give YZ, Z alone gives XZ and Y alone gives XY. A 3 by 1 by 3 grid lands on
        // tableXZ, and when all three counts exceed 1, XY wins.
        if (numShellsX > 1)
        {
            if (numShellsY > 1)
            {
                nextTable = tableXY;
            }
            else
            {
                nextTable = tableXZ;
            }
        }
        else if (numShellsY > 1 && numShellsZ > 1)
        {
            nextTable = tableYZ;
        }
        else if (numShellsZ > 1)
        {
            nextTable = tableXZ;
        }
        else if (numShellsY > 1)
        {
            nextTable = tableXY;
        }
        else
        {
            Debug.LogWarning("Table dimensions seem weird...");
            return null;
        }

        // | binds tighter than &&, so this reads nextTable == tableXY && (X > 5 | Y > 5): the
        // large variant of the chosen plane is taken when either of its counts is above 5.
        if (nextTable == tableXY && numShellsX > 5 | numShellsY > 5)
        {
            nextTable = tableLargeXY;
        }
        else if (nextTable == tableXZ && numShellsX > 5 | numShellsZ > 5)
        {
            nextTable = tableLargeXZ;
        }
        else if (nextTable == tableYZ && numShellsY > 5 | numShellsZ > 5)
        {
            nextTable = tableLargeYZ;
        }

        // Null also signals no change, so UpdateTableAndCamera skips the switch when the chosen
        // table is already active.
        return Table == nextTable ? null : nextTable;
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // Only the duplicate component is removed; its GameObject stays in the scene.
            Destroy(this);
        }
    }

    private GameObject SpawnShellParent()
    {
        // A new container is made on every spawn, matching the spawner's world pose and parented
        // to it.
        shellParent = new GameObject("Shells");
        shellParent.transform.position = transform.position;
        shellParent.transform.rotation = transform.rotation;
        shellParent.transform.parent = transform;
        return shellParent;
    }

    private IEnumerator SpawnShells()
    {
        IsSpawnFinished = false;
        // IsSpawnFinished is cleared first, so callers see false even while the spawn is still
        // waiting for a table switch.
        while (switchingTables)
        {
            yield return new WaitForSeconds(.1f);
        }

        if (NumShellsX == 0 || NumShellsY == 0 || NumShellsZ == 0)
        {
            // Thrown inside the coroutine, so it stops the spawn and IsSpawnFinished stays false.
            throw new System.InvalidOperationException("Each axis must contain at least a single shell!");
        }

        Shells = new ShellBehaviour[NumShellsX, NumShellsY, NumShellsZ];

        // Spawn shell parent
        shellParent = SpawnShellParent();

        // Spacing between neighbours: -0.25 to 0.25 with 3 shells gives 0.25, so the shells sit at
        // -0.25, 0 and 0.25. A single shell gets 0 spacing and is centred below.
        float shellDistanceX = NumShellsX == 1
            ? 0
            : (this.maxShellPosX - this.minShellPosX) / (this.NumShellsX - 1);

        float shellDistanceY = NumShellsY == 1
            ? 0
            : (this.maxShellPosY - this.minShellPosY) / (this.NumShellsY - 1);

        float shellDistanceZ = NumShellsZ == 1
            ? 0
            : (this.maxShellPosZ - this.minShellPosZ) / (this.NumShellsZ - 1);


        int shellIndex = 0;
        // The upper bound is exclusive, so the index always falls on one spawned shell and exactly
        // one shell gets the nut.
        this.shellIndexWithNut = Random.Range(0, NumShellsX * NumShellsY * NumShellsZ);
        for (var iz = 0; iz < NumShellsZ; iz++)
        {
            for (var iy = 0; iy < NumShellsY; iy++)
            {
                for (var ix = 0; ix < NumShellsX; ix++)
                {
                    var x0 = NumShellsX == 1
                        ? this.minShellPosX + .5f * (this.maxShellPosX - this.minShellPosX)
                        : this.minShellPosX + shellDistanceX * ix;
                    var y0 = NumShellsY == 1
                        ? this.minShellPosY + .5f * (this.maxShellPosY - this.minShellPosY)
                        : this.minShellPosY + shellDistanceY * iy;
                    var z0 = NumShellsZ == 1
                        ? this.minShellPosZ + .5f * (this.maxShellPosZ - this.minShellPosZ)
                        : this.minShellPosZ + shellDistanceZ * iz;

                    GameObject s = Instantiate(shellPrefab, shellParent.transform, false);
                    s.transform.localPosition = Table.SpawnScale * new Vector3(x0, y0, z0);
                    // The integer overload gives a whole-degree yaw from 0 to 359.
                    s.transform.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);

                    s.transform.localScale = ShellScale;

                    var sb = s.GetComponent<ShellBehaviour>();
                    sb.SpawnDirection = Table.transform.up;

                    if (shellIndex == shellIndexWithNut)
                    {
                        sb.AddNut();
                    }

                    Shells[ix, iy, iz] = sb;

                    shellIndex++;

                    // The grid fills one entry per wait, so until IsSpawnFinished is true the
                    // later slots of Shells are still null.
                    yield return new WaitForSeconds(spawnDelay);
                }
            }
        }

        yield return new WaitForSeconds(spawnFinishedDelay);

        IsSpawnFinished = true;
    }
}
