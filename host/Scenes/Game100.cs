/*
 * Registers the UFO scene builder and one resource per human mesh. When the engine builds the
 * scene, BuildScene assembles its objects top to bottom, so each component exists before it is
 * handed to another. The city, the spawners, the UFO parts and the overlay texts are all made
 * before UfoGameManager, which receives them by member name. The one backward link, from the
 * beam's UfoLight to the manager, is filled in after the manager exists. Meshes and prefabs come
 * through Assets.Get under keys made from a prefix and a name, such as "mesh:Human_001" or
 * "ufo:BlockA".
 */
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The UFO game (mode 100): the city builder with its block and tile prefabs and nav mesh
    /// surface, the human and car spawners, the map walls, the UFO (player, beam, notification
    /// light, camera), the overlay and UfoGameManager. HumanSpawn comes before UfoGameManager, so
    /// its Start runs first, as the game's execution order has it.
    /// </summary>
    public static class Game100
    {
        /// <summary>The human meshes, in the order UfoStage2D maps names to colours.</summary>
        public static readonly string[] HumanMeshes = { "Human_001", "Human_002", "Human_003", "Human_004", "Human_005" };

        public static void Register()
        {
            // The scene is registered by name with BuildScene as its builder, so nothing is
            // created until the engine calls it.
            Engine.RegisterScene("Game100", BuildScene);
            // Each human mesh is also registered as "Meshes/" plus its name. The foreach variable
            // is fresh on each iteration, so each lambda keeps its own name.
            foreach (string name in HumanMeshes) Engine.RegisterResource("Meshes/" + name, () => HumanMesh(name));
        }

        private static Mesh HumanMesh(string name) => Assets.Get("mesh:" + name, () => Mesh(name));

        private static Mesh Ground => Assets.Get("mesh:Ground", () =>
        {
            Mesh mesh = Mesh("Ground");
            // These bounds span y -0.1 to 0 and x and z -5 to 5, so the ground's top face lies at
            // y 0 across a 10 by 10 square.
            mesh.bounds = new Bounds(new Vector3(0, -0.05f, 0), new Vector3(10, 0.1f, 10));
            return mesh;
        });

        /// <summary>A city block: walkable ground with a renderer.</summary>
        private static GameObject Block(string name) => Assets.Get("ufo:" + name, () => Prefab(() =>
        {
            GameObject block = Go(name);
            Add<MeshFilter>(block, "sharedMesh", Ground);
            Add<MeshRenderer>(block, "sharedMaterials", new object[] { Material(name) });
            return block;
        }));

        /// <summary>A border tile: rendered only, not walkable.</summary>
        private static GameObject Tile(string name) => Assets.Get("ufo:" + name, () => Prefab(() =>
        {
            GameObject tile = Go(name);
            Add<MeshRenderer>(tile, "sharedMaterials", new object[] { Material(name) });
            return tile;
        }));

        private static GameObject Human => Assets.Get("ufo:Human", () => Prefab(() =>
        {
            GameObject human = Go("Human");
            GameObject model = Go("Model", human.transform);
            // Idle and Walk are joined both ways by the isWalking flag: true moves Idle to Walk,
            // and false moves Walk back to Idle.
            Animator animator = Animator(model, new[] { ("Idle", 1f), ("Walk", 1f) }, ("Idle", "Walk", "isWalking", true), ("Walk", "Idle", "isWalking", false));
            GameObject body = Go("Body", model.transform);
            body.tag = "HumanCollider";
            // The prefab is built with the first mesh, while the full list of meshes reaches
            // HumanSpawn separately through its meshes member.
            Add<MeshFilter>(body, "sharedMesh", HumanMesh(HumanMeshes[0]));
            Add<MeshRenderer>(body, "sharedMaterials", new object[] { Material("Human") });
            // The trigger capsule is 1.8 high with its centre at 0.9, so it spans y 0 to 1.8 above
            // the body's origin with a radius of 0.3.
            Add<CapsuleCollider>(body, "isTrigger", true, "center", new Vector3(0, 0.9f, 0), "radius", 0.3f, "height", 1.8f);
            // The NavMeshAgent sits on the root rather than on Body, so the agent moves the whole
            // human while the model, collider and mesh follow as children.
            Add<NavMeshAgent>(human, "speed", 1.2f);
            Add<HumanMovement>(human, "humanAnimator", animator);
            return human;
        }));

        private static GameObject Car(string name) => Assets.Get("ufo:" + name, () => Prefab(() =>
        {
            GameObject car = Go(name);
            Add<NavMeshAgent>(car);
            Add<CarMovement>(car);
            Add<MeshRenderer>(Go("Body", car.transform), "sharedMaterials", new object[] { Material(name) });
            return car;
        }));

        private static TextMeshProUGUI Label(Transform parent, string name, string text)
        {
            // Two texts go under the same parent: a label named name plus "Label" showing the
            // given text, then an empty value named name, which is the one returned. For example,
            // Label(stats, "Distance", ...) yields DistanceLabel and Distance.
            Text(parent, text, name + "Label");
            return Text(parent, "", name);
        }

        private static void BuildScene()
        {
            IngameMenu.Build();

            // The sound box holds the walled 30 x 30 area turned by -30 degrees (UfoGameManager.Update).
            GameObject reference = Go("Reference");
            reference.tag = "Reference";
            reference.transform.localScale = new Vector3(44, 10, 44);

            GameObject bounds = Go("MapBounds");
            bounds.transform.localScale = new Vector3(30, 1, 30);
            GameObject walls = Go("MapLimiter");
            for (int i = 0; i < 4; i++)
            {
                GameObject wall = Go("Wall" + i, walls.transform);
                // Walls 0 and 1 keep rotation 0, while walls 2 and 3 turn 90 degrees about y,
                // giving two pairs at right angles.
                wall.transform.localRotation = Quaternion.Euler(0, i < 2 ? 0 : 90, 0);
                Add<BoxCollider>(wall);
            }
            // MapLimiter gets the 30 by 30 MapBounds transform as its reference, not the walls
            // themselves, plus a stop band prefab that is a bare object.
            Add<MapLimiter>(walls, "reference", bounds.transform, "stopBand", Assets.Get("ufo:StopBand", () => Prefab(() => Go("StopBand"))));

            GameObject city = Go("City");
            // The NavMeshSurface is added to the City object itself and passed in, together with
            // nine block prefabs and the four water and grass tiles.
            CityBuilder cityBuilder = Add<CityBuilder>(city,
                "surface", Add<NavMeshSurface>(city),
                "cityBlocks", new object[] { Block("BlockA"), Block("BlockB"), Block("BlockC"), Block("BlockD"), Block("BlockE"), Block("BlockF"), Block("BlockG"), Block("BlockH"), Block("BlockI") },
                "cityEnvironmentWater", Tile("Water"),
                "cityEnvironmentWaterEdge", Tile("WaterEdge"),
                "cityEnvironmentGrass", Tile("Grass"),
                "cityEnvironmentGrassEdge", Tile("GrassEdge"));
            // Array.ConvertAll turns the five mesh names into an object[] of meshes, the element
            // type the member-value pairs take.
            HumanSpawn humanSpawn = Add<HumanSpawn>(Go("HumanSpawn"), "humanNumbers", 30, "human", Human,
                "meshes", System.Array.ConvertAll(HumanMeshes, n => (object)HumanMesh(n)));
            CarSpawn carSpawn = Add<CarSpawn>(Go("CarSpawn"), "carL", Car("CarL"), "carR", Car("CarR"));

            GameObject ufo = Go("Ufo");
            ufo.tag = "Player";
            // The UFO hovers at y 4 with gravity off, and the children below are placed relative
            // to this height.
            ufo.transform.position = new Vector3(0, 4, 0);
            Add<Rigidbody>(ufo, "useGravity", false);
            Add<BoxCollider>(ufo, "size", new Vector3(2, 0.6f, 2));
            GameObject camera = Go("Main Camera", ufo.transform);
            camera.tag = "MainCamera";
            // As a child, the camera follows the UFO at an offset of (-6, 10, -10.4), pitched 45
            // degrees down and turned 30 degrees about y.
            camera.transform.localPosition = new Vector3(-6, 10, -10.4f);
            camera.transform.localRotation = Quaternion.Euler(45, 30, 0);
            Add<Camera>(camera);
            GameObject mesh = Go("UfoMesh", ufo.transform);
            Add<MeshRenderer>(mesh, "sharedMaterials", new object[] { Material("UfoBody"), Material("UfoLight") });
            UfoNotification notification = Add<UfoNotification>(mesh, "materialRightHuman", Material("RightHuman"), "materialWrongHuman", Material("WrongHuman"));
            Animator ufoAnimator = Animator(mesh, new[] { ("Spin", 1f) });
            GameObject ground = Go("GroundPoint", ufo.transform);
            // At local y -4, GroundPoint sits at world y 0 while the UFO is at y 4; this is the
            // transform UfoGameManager receives as groundPoint.
            ground.transform.localPosition = new Vector3(0, -4, 0);
            GameObject beam = Go("UfoLight", ufo.transform);
            beam.transform.localPosition = new Vector3(0, -2, 0);
            // Centred 2 below the UFO and 4 tall, the beam's trigger box spans local y -4 to 0,
            // from GroundPoint up to the UFO's origin, and is 2.5 wide in x and z.
            Add<BoxCollider>(beam, "isTrigger", true, "size", new Vector3(2.5f, 4, 2.5f));
            Add<MeshRenderer>(beam, "sharedMaterials", new object[] { Material("Beam") });
            // UfoLight gets the UFO mesh and its Spin animator here, but its manager does not
            // exist yet and is set at the end of BuildScene.
            UfoLight light = Add<UfoLight>(beam, "absorbSpeed", 2f, "absorbMaterial", Material("Absorb"), "ufoMesh", mesh, "ufoAnimator", ufoAnimator);
            Add<UfoMovement>(ufo, "ufoCam", camera.transform, "meshTransform", mesh.transform);

            GameObject overlay = Ui("UfoOverlay");
            Add<Canvas>(overlay);
            GameObject poster = Ui("WantedPoster", overlay.transform);
            Text(poster.transform, "##ufoOverlay_Wanted", "Title");
            RawImage wanted = Add<RawImage>(Ui("WantedImage", poster.transform));
            Transform stats = Ui("Stats", overlay.transform).transform;
            TextMeshProUGUI distance = Label(stats, "Distance", "##ufoOverlay_Distance");
            TextMeshProUGUI caught = Label(stats, "Caught", "##ufoOverlay_Caught");
            // The caught count starts as the text 0, while the distance and timer values start
            // empty.
            caught.text = "0";
            Image timerImage = Image(stats, "TimerImage");
            TextMeshProUGUI timer = Label(stats, "Timer", "##hud_Time");
            TextMeshProUGUI reward = Text(stats, "", "TimeReward");
            // The reward text gets a fixed green (148, 238, 66) at full opacity.
            reward.color = new Color32(148, 238, 66, 255);
            FadeOutText wrong = Add<FadeOutText>(Text(overlay.transform, "##ufoOverlay_WrongHuman", "WrongHuman").gameObject);

            // Every component the manager needs already exists at this point, so all of them are
            // passed at creation as member-value pairs.
            UfoGameManager manager = Add<UfoGameManager>(Go("UfoGameManager"),
                "ufoNotificationMaterial", notification,
                "wantedImage", wanted,
                "groundPoint", ground.transform,
                "distanceValue", distance,
                "caughtHumanValue", caught,
                "fadeOutText", wrong,
                "timerImage", timerImage,
                "timerText", timer,
                "additionalTimerText", reward,
                "humanSpawn", humanSpawn,
                "cityBuilder", cityBuilder,
                "carSpawn", carSpawn);
            // The light was built before the manager, so its ufoGameManager member can only be set
            // now; without this step the beam's UfoLight has no manager.
            Set(light, "ufoGameManager", manager);
        }
    }
}
