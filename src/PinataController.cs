using UnityEngine;

/// <summary>
/// Spawns the pinata target on the chosen axis and destroys it again on cleanup.
/// </summary>
public class PinataController : MonoBehaviour
{

    [SerializeField]
    private GameObject pinataPrefab;

    private float TargetValue { get; set; }
    private Transform reference;
    private GameObject pinata;
    private GameObject line;
    [SerializeField]
    private bool debugSpawn;
    [SerializeField]
    private Material material;

    /// <summary>
    /// Spawns the pinata prefab with the given spawn value.
    /// </summary>
    /// <param name="spawnValue">The target value on an axis between -1 and 1</param>
    /// <returns>The position of the pinata in the game scene</returns>
    public Vector3 SpawnPinata(float spawnValue)
    {
        Vector3 spawnPos = CalcSpawnPosition(spawnValue);

        pinata = Instantiate(pinataPrefab, spawnPos, Quaternion.identity);


        PinataGameManager.Instance.Pinata = pinata;
        if (PinataGameManager.Instance.AxisType == AxisType.Y)
        {
            line = GetComponent<DrawMeshes>().DrawLine("String", pinata.transform.position, new Vector3(1, 8, 8), 0.1f, material);
            // In Y mode a string line is drawn to the pinata and its fourth child is hidden.
            pinata.transform.GetChild(3).gameObject.SetActive(false);
        }

        return spawnPos;
    }

    /// <summary>
    /// Calculates the position of the pinata according to the given target value and axis to guess
    /// </summary>
    /// <param name="spawnValue">The given target value</param>
    /// <returns>The position of the pinata in the game scene</returns>
    public Vector3 CalcSpawnPosition(float spawnValue)
    {
        switch (PinataGameManager.Instance.AxisType)
        {
            case AxisType.X:
                // spawnValue -1..1 covers the full reference width along z; for scale 10, 0.5
                // gives z 2.5.
                return new Vector3(0.4f, 1.9f, spawnValue * reference.lossyScale.x / 2);
            case AxisType.Y:
                // Height is offset by half the reference height plus 1, so -1 spawns at y 1 and 1
                // at full height plus 1.
                return new Vector3(1f, spawnValue * (reference.lossyScale.y / 2) + (reference.lossyScale.y / 2 + 1), 8f);
            case AxisType.Z:
                return new Vector3(0.4f, 1.9f, spawnValue * reference.lossyScale.z / 2 + 1.15f);
        }
        // Reached only for an axis value outside X, Y and Z; the origin is returned then.
        Debug.LogWarning("An axis other than X, Y, Z seems to be active. Spawn position was not calculated");

        return Vector3.zero;
    }

    public void CleanUp()
    {
        Destroy(pinata);
        Destroy(line);
    }

    private void Start()
    {
        // Needs an object tagged Reference in the scene, otherwise this throws before any spawn.
        reference = GameObject.FindGameObjectWithTag("Reference").transform;
        if (debugSpawn)
        {
            SpawnPinata(0);
        }
    }
}
