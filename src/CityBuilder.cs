/*
 * Builds the city map from prefabs: a 3x3 grid of randomly ordered blocks at cityBlockPositions
 * and a ring of sixteen water and grass tiles at cityEnvironmentPositions, all parented under a
 * new blocks object. Either BuildCity overload seeds UnityEngine.Random first, so the same seed
 * reproduces the same block order, then spawns blocks, then environment, and bakes the
 * NavMeshSurface last. The stage overload first swaps in the stage's own position tables.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class CityBuilder : MonoBehaviour
{
    [SerializeField]
    NavMeshSurface surface;

    [SerializeField]
    List<GameObject> cityBlocks;

    [SerializeField]
    GameObject cityEnvironmentWater;
    [SerializeField]
    GameObject cityEnvironmentWaterEdge;
    [SerializeField]
    GameObject cityEnvironmentGrass;
    [SerializeField]
    GameObject cityEnvironmentGrassEdge;

    /// <summary>
    /// Indices 0 to 4 run along z = -20, 5 to 7 along x = 20, 8 to 12 along z = 20 and 13 to 15
    /// along x = -20; the float is the Y rotation in degrees. SpawnEnvironment reads exactly these
    /// 16 slots by index.
    /// </summary>
    [SerializeField]
    (Vector3, float)[] cityEnvironmentPositions =
    {
        (new Vector3(-20.0f, 0f, -20.0f),-90f),
        (new Vector3(-10.0f, 0f, -20.0f),-90f),
        (new Vector3(0.0f, 0f, -20.0f),-90f),
        (new Vector3(10.0f, 0f, -20.0f),-90f),
        (new Vector3(20.0f, 0f, -20.0f),-90f),

        (new Vector3(20.0f, 0f, -10.0f),180f),
        (new Vector3(20.0f, 0f, 0.0f),180f),
        (new Vector3(20.0f, 0f, 10.0f),180f),

        (new Vector3(20.0f, 0f, 20.0f),-90f),
        (new Vector3(10.0f, 0f, 20.0f),-90f),
        (new Vector3(0.0f, 0f, 20.0f),-90f),
        (new Vector3(-10.0f, 0f, 20.0f),-90f),
        (new Vector3(-20.0f, 0f, 20.0f),-90f),

        (new Vector3(-20.0f, 0f, -10.0f),180f),
        (new Vector3(-20.0f, 0f,0.0f),180f),
        (new Vector3(-20.0f, 0f,10.0f),180f),
    };

    /// <summary>
    /// Block centres 10 units apart; SpawnBlocks needs at least as many entries as cityBlocks has
    /// prefabs.
    /// </summary>
    [SerializeField]
    Vector3[] cityBlockPositions = {
        new Vector3(0.0f, 0f, 0.0f),
        new Vector3(10.0f, 0f, 0.0f),
        new Vector3(-10.0f, 0f, 0.0f),
        new Vector3(0.0f, 0f, 10.0f),
        new Vector3(0.0f, 0f, -10.0f),
        new Vector3(10.0f, 0f, 10.0f),
        new Vector3(10.0f, 0f, -10.0f),
        new Vector3(-10.0f, 0f, 10.0f),
        new Vector3(-10.0f, 0f, -10.0f),

    };

    GameObject blocks;

    [SerializeField]
    int stringSeed;

    [SerializeField]
    bool useStringSeed;


    /// <summary>
    /// Generates a city from a seed.
    /// </summary>
    /// <param name="seed">seed</param>
    internal void BuildCity(int seed)
    {
        blocks = new GameObject("blocks");
        if (useStringSeed)
        {
            // Int32.GetHashCode returns the value itself, so the seed becomes stringSeed
            // unchanged.
            seed = stringSeed.GetHashCode();
        }

        UnityEngine.Random.InitState(seed);
        SpawnBlocks();
        SpawnEnvironment();


        // Baked after both spawn steps so the nav mesh includes the placed blocks and tiles.
        surface.BuildNavMesh();
    }

    /// <summary>
    /// Generates a city from the positions and the seed of a stage.
    /// </summary>
    /// <param name="stage">Takes some arguments from stage</param>
    internal void BuildCity(UfoStage2D stage)
    {
        blocks = new GameObject("blocks");

        // These replace the serialized tables, so the stage must give 16 environment entries and
        // enough block positions.
        this.cityEnvironmentPositions = stage.CityEnvironmentPositions;
        this.cityBlockPositions = stage.CityBlockPositions;

        UnityEngine.Random.InitState(stage.Seed);
        SpawnBlocks();
        SpawnEnvironment();

        surface.BuildNavMesh();
    }


     void Awake()
     {

     }


    /// <summary>
    /// Places the city blocks in random order. Each block is used once.
    /// </summary>
    void SpawnBlocks()
    { 
        // Count is read once before the loop because RemoveAt shrinks the list on each pass; e.g.
        // 9 prefabs give 9 iterations drawing from 9, 8, down to 1 remaining.
        int cityBlocksSize = cityBlocks.Count;
        for (int i = 0; i < cityBlocksSize; i++)
        {
            int rnd = UnityEngine.Random.Range(0, cityBlocks.Count);
            GameObject block = Instantiate(cityBlocks[rnd], cityBlockPositions[i], Quaternion.identity);
            block.transform.SetParent(blocks.transform);
            block.name = "Block" + i;
            cityBlocks.RemoveAt(rnd);
        }
    }


    /// <summary>
    /// SpawnEnvironment (Water, Water-Edge, Grass, Grass-Edge)
    /// </summary>
    void SpawnEnvironment()
    {                                                   
        // Corners 0, 4 and 8 get water edges and corner 12 a grass edge; the rest are water for 1
        // to 3 and 5 to 7 (sides z = -20 and x = 20) and grass for 9 to 11 and 13 to 15 (sides z =
        // 20 and x = -20).
        for (int i = 0; i < 16; i++)
        {
            switch (i)
            {
                case 0:
                case 4:
                case 8:
                    GameObject wEdge = Instantiate(cityEnvironmentWaterEdge, cityEnvironmentPositions[i].Item1, Quaternion.identity);
                    wEdge.transform.SetParent(blocks.transform);
                    wEdge.transform.eulerAngles = new Vector3(0, cityEnvironmentPositions[i].Item2, 0);
                    wEdge.name = "Environment" + i;
                    break;
                case 12:
                    GameObject gEdge = Instantiate(cityEnvironmentGrassEdge, cityEnvironmentPositions[i].Item1
                        , Quaternion.identity);
                    gEdge.transform.SetParent(blocks.transform);
                    gEdge.transform.eulerAngles = new Vector3(0, cityEnvironmentPositions[i].Item2, 0);
                    gEdge.name = "Environment" + i;
                    break;
                default:
                    if (i < 8)
                    {
                        GameObject water = Instantiate(cityEnvironmentWater, cityEnvironmentPositions[i].Item1, Quaternion.identity);
                        water.transform.SetParent(blocks.transform);
                        water.transform.eulerAngles = new Vector3(0, cityEnvironmentPositions[i].Item2, 0);
                        water.name = "Environment" + i;
                    }
                    else
                    {
                        GameObject grass = Instantiate(cityEnvironmentGrass, cityEnvironmentPositions[i].Item1,
                            Quaternion.identity);
                        grass.transform.SetParent(blocks.transform);
                        grass.transform.eulerAngles = new Vector3(0, cityEnvironmentPositions[i].Item2, 0);
                        grass.name = "Environment" + i;
                    }
                    break;
            }
        }
    }
}
