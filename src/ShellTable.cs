using UnityEngine;

/// <summary>
/// Table that holds shells.
/// </summary>
[SelectionBase]
public class ShellTable : MonoBehaviour
{
    [SerializeField,Tooltip("Size of the area for shells on the table. Shells will be evenly distributed on an area of this scale.")]
    private float spawnScale;

    [SerializeField,Tooltip("Camera that will be used when playing on this table.")]
    private TableCamera tableCamera = default;

    [SerializeField, Tooltip("Transform of the shell spawner when playing on this table.")]
    private Transform spawnerTransform = default;

    public float SpawnScale { get { return spawnScale; } set { spawnScale = value; } }

    /// <summary>
    /// Guards against activating the table twice in a row.
    /// </summary>
    private bool isTableActive = false;

    /// <summary>
    /// Activates the table to be used for a run.
    /// </summary>
    /// <param name="spawner"></param>
    /// <param name="fromTransform"></param>
    public void Activate(ShellSpawner spawner, Transform fromTransform)
    {
        if (this.isTableActive)
        {
            Debug.LogWarning("This table was already active!");
            return;
        }

        this.isTableActive = true;

        // A null source skips the fly-in, and the camera simply switches on where it is.
        if (fromTransform != null)
        {
            tableCamera.MoveFromTransform(fromTransform);
        }

        tableCamera.SetCameraEnabled(true);
        // The spawner is moved onto this table so that shells spawn relative to it.
        spawner.transform.SetPositionAndRotation(spawnerTransform.position, spawnerTransform.rotation);
    }

    /// <summary>
    /// Deactivates the table and returns the transform of its camera.
    /// </summary>
    public Transform Deactivate()
    {
        if (!this.isTableActive)
        {
            // Only warns; the table is still deactivated and its camera transform returned.
            Debug.LogWarning("This table was not yet active!");
        }

        this.isTableActive = false;
        this.tableCamera.SetCameraEnabled(false);

        // The outgoing camera's transform becomes the start pose for the next table's camera move.
        return this.tableCamera.transform;
    }
}
