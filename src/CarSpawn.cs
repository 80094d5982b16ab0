/*
 * Places cars on fixed lanes: SpawnCars puts one car on each of the ten entries of
 * carSpawnPoints3x3, and Update then adds up to carSpawnIterations more at random entries on a
 * timer. Each entry holds the side flag that picks the carR or carL prefab, then the start point
 * and end point handed to CarMovement. Cars are parented under the cars object that SpawnCars
 * creates, so SpawnCars has to run before the timer first fires.
 */
using UnityEngine;


public class CarSpawn : MonoBehaviour
{
    [SerializeField]
    GameObject carL;
    [SerializeField]
    GameObject carR;

    [SerializeField]
    float waitingTimeCarSpawn = 8f;
    [SerializeField]
    int carSpawnIterations = 12;

    float time;
    int carSpawnIterationsCount;
    int carSpawnCounter;

    /// <summary>
    /// Parent for every spawned car; each SpawnCars call makes a new one.
    /// </summary>
    GameObject cars;


    (bool, Vector3, Vector3)[] carSpawnPoints3x3 =
   {
        (false, new Vector3(-0.25f, 0.55f, 14.5f), new Vector3(-0.25f, 0.5f, -14.5f)),
        (true, new Vector3(0.25f, 0.55f, -14.5f), new Vector3(0.25f, 0.5f, 14.5f)),

        (false, new Vector3(9.75f, 0.55f, 14.5f), new Vector3(9.75f, 0.55f, -14.5f)),
        (true, new Vector3(10.25f, 0.55f, -14.5f), new Vector3(10.25f, 0.55f, 14.5f)),

        (false, new Vector3(-10.25f, 0.55f, 14.5f), new Vector3(-10.25f, 0.55f, -14.5f)),
        (true, new Vector3(-9.75f, 0.55f, -14.5f), new Vector3(-9.75f, 0.55f, 14.5f)),

        (false, new Vector3(14.75f, 0.55f, 10.25f), new Vector3(-14.75f, 0.55f, 10.25f)),
        (true, new Vector3(-14.75f, 0.55f, 9.75f), new Vector3(14.75f, 0.55f, 9.75f)),

        (false, new Vector3(14.75f, 0.55f, -9.75f), new Vector3(-14.75f, 0.55f, -9.75f)),
        (true, new Vector3(-14.75f, 0.55f, -10.25f), new Vector3(14.75f, 0.55f, -10.25f))

    };

    /// <summary>
    /// Spawns one car at every spawn point.
    /// </summary>
    public void SpawnCars()
    {
        cars = new GameObject("cars");

        for (int i = 0; i < this.carSpawnPoints3x3.Length; i++) {
            SpawnCar(carSpawnPoints3x3[i].Item1, carSpawnPoints3x3[i].Item2, carSpawnPoints3x3[i].Item3);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (carSpawnIterationsCount < carSpawnIterations)
        {
            time += Time.deltaTime;
            // The first timed car waits for the serialized waitingTimeCarSpawn, 8 by default;
            // later ones wait for the value drawn below.
            if (time > waitingTimeCarSpawn)
            {
                // Integer Range excludes its maximum, so rnd is 0 to 9, one of the ten table
                // entries.
                int rnd = UnityEngine.Random.Range(0, 10);
                SpawnCar(carSpawnPoints3x3[rnd].Item1, carSpawnPoints3x3[rnd].Item2, carSpawnPoints3x3[rnd].Item3);
                time = 0;
                // Integer overload again: the next wait is 2 or 3 seconds, never 4.
                waitingTimeCarSpawn = UnityEngine.Random.Range(2, 4);
                carSpawnIterationsCount += 1;
            }
        }
    }

    /// <summary>
    /// Spawnes cars with Side, Start-Waypoint, End-Waypoint.
    /// </summary>
    /// <param name="rightSide"></param>
    /// <param name="carStart"></param>
    /// <param name="carEnd"></param>
    private void SpawnCar(bool rightSide, Vector3 carStart, Vector3 carEnd)
    {
        GameObject carInstance;
        if (rightSide)
        {
            carInstance = Instantiate(carR, carStart, Quaternion.identity);
            carInstance.name = "carR" + carSpawnCounter;
        }
        else
        {
            carInstance = Instantiate(carL, carStart, Quaternion.identity);
            carInstance.name = "carL" + carSpawnCounter;
        }
        carInstance.transform.SetParent(cars.transform);
        // A prefab without CarMovement is still placed but gets no route.
        if (carInstance.GetComponent<CarMovement>())
        {
            carInstance.GetComponent<CarMovement>().EndPoint = carEnd;
            carInstance.GetComponent<CarMovement>().StartPoint = carStart;
        }

        // One counter serves both prefabs, so names run carL0, carR1 and so on without repeats.
        carSpawnCounter++;
    }
}
