/*
 * Places human prefabs on the navigation mesh and groups them under a "humans" object, one child
 * group per mesh name. SpawnHumans either draws seeded random positions and cycles through a mesh
 * set cut down to the requested group count, or takes positions and meshes from a stage's items
 * and links each instance back to its item. DestroyAndRespawnHuman replaces a human with a copy at
 * a new random spot. Start must run before any spawn, since it creates the object every group is
 * attached under.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class HumanSpawn : MonoBehaviour
{
    [SerializeField]
    [Range(1, 100)]
    private int humanNumbers;

    [SerializeField]
    private GameObject human;

    [SerializeField]
    [Tooltip("One of these meshes will get applied to the mesh filter.")]
    private Mesh[] meshes;

    private GameObject humanParent;
    /// <summary>
    /// Groups created so far, searched by name in GetParentFromHumanMeshGroup.
    /// </summary>
    private List<GameObject> humanMeshGroups = new List<GameObject>();
    /// <summary>
    /// Never reset, so instance names stay unique across respawns.
    /// </summary>
    private int currentCountOfHumans;

    public void SpawnHumans(int humanGroups, int seed)
    {
        // Seeding Unity's shared random state makes mesh removal and positions repeat for the same
        // seed.
        UnityEngine.Random.InitState(seed);
        SetMeshes(humanGroups);

        for (int i = 0; i < humanNumbers; i++)
        {
            // Integer Range excludes +20, so coordinates run from -20 to 19.
            int randomX = UnityEngine.Random.Range(-20, +20);
            int randomZ = UnityEngine.Random.Range(-20, +20);
            Vector3 randomCityPosition = new Vector3(randomX, 0.5f, randomZ);

            // Apply meshes for current iteration.
            Mesh currentHumanMesh = meshes[i % meshes.Length];

            // Meshes are used round-robin: with 3 meshes, human 4 gets mesh 4 % 3 = 1.
            SpawnHumanAtPosition(randomCityPosition, currentHumanMesh);
        }
    }

    public void SpawnHumans(UfoStage2D stage)
    {
        SetMeshes(stage.HumanColors);
        // Each item supplies its own position and mesh and is passed along so the new object is
        // linked to it.
        stage.Items.ForEach((aHuman) => SpawnHumanAtPosition(aHuman.SpawnPosition, aHuman.Mesh, aHuman));
    }

    public GameObject DestroyAndRespawnHuman(GameObject humanSpawn)
    {
        Vector3 newRandomSpawnPosition;
        AdaptivityHuman spawnedAdaptivityHuman = null;
        // Palce human physically further away.
        AdaptivityHumanRef aHumanRef = humanSpawn.GetComponent<AdaptivityHumanRef>();
        newRandomSpawnPosition = new Vector3(UnityEngine.Random.Range(-20, 20), 0.5f, UnityEngine.Random.Range(-20, 20));
        if (aHumanRef != null)
        {
            spawnedAdaptivityHuman = aHumanRef.AdaptivityHuman;
            // The item's stored spawn position is updated to match the respawned object.
            aHumanRef.AdaptivityHuman.SpawnPosition = newRandomSpawnPosition;
        }

        // The mesh is taken from the old object's child filter before that object is destroyed;
        // SpawnHumanAtPosition points the linked item at the new transform.
        GameObject newHuman = SpawnHumanAtPosition(newRandomSpawnPosition, humanSpawn.GetComponentInChildren<MeshFilter>().mesh, spawnedAdaptivityHuman);

        Destroy(humanSpawn);

        return newHuman;
    }

    private void Start()
    {
        humanParent = new GameObject("humans");
    }

    private void SetMeshes(int humanGroups)
    {
        if (meshes == null || meshes.Length == 0)
        {
            // If there is no mesh we cannot continue.
            throw new System.Exception("Mesh list is empty!");
        }

        List<Mesh> tempMeshList = meshes.ToList();
        // Drops random entries until at most humanGroups remain: 5 meshes and 3 groups lose two,
        // and as many groups as meshes or more lose none. The result overwrites the serialized
        // array, so a later call starts from the reduced set.
        while (tempMeshList.Count - humanGroups > 0)
        {
            tempMeshList.Remove(tempMeshList[UnityEngine.Random.Range(0, tempMeshList.Count)]);
        }

        meshes = tempMeshList.ToArray();
    }

    private GameObject SpawnHumanAtPosition(Vector3 position, Mesh mesh, AdaptivityHuman adaptivityHuman = null)
    {
        // Try to use position on nav mesh.
        NavMesh.SamplePosition(position, out NavMeshHit hit, 20.0f, 1);

        // The instance is placed at the point sampled within 20 units on area mask 1.
        GameObject humanInstance = Instantiate(human, hit.position, Quaternion.identity);
        if (adaptivityHuman != null)
        {
            humanInstance.AddComponent<AdaptivityHumanRef>().AdaptivityHuman = adaptivityHuman;
            adaptivityHuman.Reference = humanInstance.transform;
            // With a linked item, the item's mesh is used and the mesh argument is ignored.
            humanInstance.GetComponentInChildren<MeshFilter>().mesh = adaptivityHuman.Mesh;
            humanInstance.transform.SetParent(GetParentFromHumanMeshGroup(adaptivityHuman.Mesh.name));
        }
        else
        {
            humanInstance.GetComponentInChildren<MeshFilter>().mesh = mesh;
            humanInstance.transform.SetParent(GetParentFromHumanMeshGroup(mesh.name));
        }

        humanInstance.name = "human" + currentCountOfHumans;
        // UfoGameManager gathers all humans by this tag.
        humanInstance.tag = "Human";
        currentCountOfHumans++;

        return humanInstance;
    }

    private Transform GetParentFromHumanMeshGroup(string meshName)
    {
        // A group matches when the mesh name contains the group's name, so a mesh name with added
        // text still finds its group. Otherwise a new group named after the mesh is made under the
        // parent.
        GameObject parent = humanMeshGroups.Find(o => meshName.Contains(o.name));
        if (parent == null)
        {
            GameObject newHumanMeshGroup = new GameObject(meshName);
            newHumanMeshGroup.transform.SetParent(humanParent.transform);
            humanMeshGroups.Add(newHumanMeshGroup);

            parent = newHumanMeshGroup;
        }

        return parent.transform;
    }
}
