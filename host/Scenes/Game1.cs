using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The submarine scenes: Game1 (2D, the axis pair comes from the run data) and 3D-Game1 (XYZ).
    /// The player with its movement, lights, notification and wake; the spawn with its
    /// StartBackground; ZoomCamera2D or CustomizableCamera; the HUD and the in-game menu. Also the
    /// level resources: the random level, checkpoint and target prefabs and one preset level each.
    /// </summary>
    public static class Game1
    {
        /// <summary>The side of the area around the spawn and each checkpoint.</summary>
        private const float ReferenceSize = 11f;

        public static void Register()
        {
            Engine.RegisterScene("Game1", () => BuildScene(false));
            Engine.RegisterScene("3D-Game1", () => BuildScene(true));
            Engine.RegisterResource("Prefabs/Levels/RandomLevel", () => Go("RandomLevel"));
            foreach (bool is3D in new[] { false, true })
            {
                string folder = is3D ? "3D" : "2D";
                Engine.RegisterResource("Prefabs/" + folder + "/Checkpoint", () => Tracked(null, "Checkpoint", 0, Vector3.zero, is3D, true));
                Engine.RegisterResource("Prefabs/" + folder + "/Target", () => Tracked(null, "Target", 999, Vector3.zero, is3D, false));
                Engine.RegisterResource("Prefabs/Levels/" + folder + "/Level1", () => Level(is3D));
            }
        }

        /// <summary>A renderer and a trigger: a circle or sphere of the radius, else a box of side 1.</summary>
        private static void Body(GameObject go, bool is3D, float radius = 0f, bool trigger = true)
        {
            if (is3D)
            {
                Add<MeshRenderer>(go);
                if (radius > 0) Add<SphereCollider>(go, "radius", radius, "isTrigger", trigger);
                else Add<BoxCollider>(go, "isTrigger", trigger);
            }
            else
            {
                Add<SpriteRenderer>(go);
                if (radius > 0) Add<CircleCollider2D>(go, "radius", radius, "isTrigger", trigger);
                else Add<BoxCollider2D>(go, "isTrigger", trigger);
            }
        }

        /// <summary>A checkpoint (with a CheckpointBackground) or the target (a plain Background).</summary>
        private static GameObject Tracked(Transform parent, string name, int number, Vector3 position, bool is3D, bool checkpoint)
        {
            GameObject go = Go(name, parent);
            go.transform.localPosition = position;
            Add<Trackable>(go, "number", number);
            Body(go, is3D, 0.5f);
            GameObject background = Go("Background", go.transform);
            background.transform.localScale = Vector3.one * ReferenceSize;
            if (checkpoint) Add<CheckpointBackground>(background);
            else Add<Background>(background);
            Body(background, is3D);
            return go;
        }

        /// <summary>Level 1: two checkpoints, the target and an obstacle below the spawn.</summary>
        private static GameObject Level(bool is3D)
        {
            GameObject level = Go("Level1");
            Add<LevelInfo>(Go("LevelInfo", level.transform), "levelID", 1, "levelName", "levelInfo_Name", "description", "levelInfo_Description");
            float z = is3D ? 1f : 0f;
            Tracked(level.transform, "Checkpoint (0)", 0, new Vector3(3, 2, z), is3D, true);
            Tracked(level.transform, "Checkpoint (1)", 1, new Vector3(6, -2, 3 * z), is3D, true);
            Tracked(level.transform, "Target", 999, new Vector3(2, -4, -z), is3D, false);
            GameObject obstacle = Go("Obstacle", level.transform);
            obstacle.tag = "Obstacle";
            obstacle.transform.localPosition = new Vector3(0, -4, 0);
            Body(obstacle, is3D, 0f, false);
            return level;
        }

        private static void BuildScene(bool is3D)
        {
            IngameMenu.Build();

            GameObject spawn = Go("Spawn");
            Marker(spawn, is3D);
            GameObject spawnBackground = Go("Background", spawn.transform);
            spawnBackground.transform.localScale = Vector3.one * ReferenceSize;
            Add<StartBackground>(spawnBackground);
            Body(spawnBackground, is3D);

            GameObject player = Go("Player");
            player.tag = "Player";
            Add<SubmarineBasicMovement>(player, "speed", 4f, "player", player.transform);
            Add<Player>(player);
            if (is3D)
            {
                Add<CapsuleCollider>(player, "radius", 0.25f, "height", 0.5f, "isTrigger", true);
                Add<Rigidbody>(player, "isKinematic", true, "useGravity", false);
            }
            else
            {
                Add<CircleCollider2D>(player, "radius", 0.25f, "isTrigger", true);
                Add<Rigidbody2D>(player, "isKinematic", true);
            }
            GameObject submarine = Go("Submarine", player.transform);
            Add<MeshFilter>(submarine, "sharedMesh", Mesh("Submarine"));
            Add<MeshRenderer>(submarine, "sharedMaterials", new object[] { Material("Hull"), Material("Window"), Material("Propeller"), Material("Stop") });
            SubmarineNotification notification = Add<SubmarineNotification>(submarine,
                "materialStop", Material("Stop"), "materialDrive", Material("Drive"),
                "materialReachCheckpoint", Material("Checkpoint"), "materialReachLevelEnd", Material("LevelEnd"));
            GameObject wake = Go("Wake", player.transform);
            Add<SubmarineMoveParticleSystemController>(wake, "moveParSys", Add<ParticleSystem>(wake));
            GameObject headlight = Go("Headlight", player.transform);
            SubmarineLights lights = Add<SubmarineLights>(headlight,
                "lightsToControl", new object[] { Add<Light>(headlight) },
                "lightCurveOn", AnimationCurve.Linear(0, 0, 1, 1),
                "lightCurveOff", AnimationCurve.Linear(0, 0, 1, 1));

            GameObject cameraObject = Go("Camera", is3D ? null : player.transform);
            cameraObject.tag = "MainCamera";
            Camera camera = Add<Camera>(cameraObject);
            ZoomCamera2D zoom = null;
            CustomizableCamera customCamera = null;
            if (is3D)
            {
                customCamera = Add<CustomizableCamera>(cameraObject, "player", player.transform, "pivotOffset", new Vector3(0, 0.5f, 0),
                    "camOffset", new Vector3(0, 0, -3), "turnCameraCurve", AnimationCurve.Linear(0, 0, 1, 1));
            }
            else
            {
                cameraObject.transform.localPosition = new Vector3(0, 0, -5);
                zoom = Add<ZoomCamera2D>(cameraObject, "theCamera", cameraObject.transform, "turnCameraCurve", AnimationCurve.Linear(0, 0, 1, 1));
            }

            GameObject hud = Ui("Hud");
            Add<Canvas>(hud);
            Text(hud.transform, "##hud_Axis", "AxisLabel");
            var axisName = Text(hud.transform, is3D ? "##XYZ" : "", "Axis");
            Text(hud.transform, "##hud_Lives", "LivesLabel");
            GameObject lives = Ui("Lives", hud.transform);
            Ui("Icons", lives.transform);
            Add<LivesDisplay>(lives,
                "stationaryLifeIcon", Assets.Get("SubmarineLifeIcon", () =>
                {
                    GameObject icon = Ui("LifeIcon");
                    Add<Image>(icon);
                    Text(icon.transform, "(life)", "Label");
                    return icon;
                }),
                "fallingLifeIcon", Assets.Get("SubmarineFallingLifeIcon", () =>
                {
                    GameObject icon = Ui("FallingLifeIcon");
                    Add<Image>(icon);
                    Add<FallingLifeIcon>(icon);
                    return icon;
                }));
            Text(hud.transform, "##hud_Light", "LightLabel");
            Slider charge = Slider(hud.transform, "CameraCharge");
            Image chargeBackground = Image(charge.transform, "Background");
            Text(hud.transform, "##hud_Checkpoints", "CheckpointsLabel");
            var counter = Text(hud.transform, "", "Checkpoints");

            Add<SubmarineGameManager>(Go("SubmarineGameManager"),
                "submarineNotification", notification,
                "customCamera", customCamera,
                "submarineLights", lights,
                "greenMat", Material("Green"),
                "player", player,
                "spawn", spawn,
                "playerCamera", camera,
                "zoomCamera", zoom,
                "normalSkyBoxMat", Material("Skybox"),
                "darkerSkyBoxMat", Material("DarkSkybox"),
                "livesDisplay", lives,
                "cameraChargeSlider", charge,
                "sliderBackground", chargeBackground,
                "checkpointUiCounter", counter,
                "axisUIName", axisName,
                "axisType", is3D ? AxisType.XYZ : AxisType.XY);
        }

        /// <summary>The spawn's marker, a renderer that the game hides once checkpoint 0 is reached.</summary>
        private static void Marker(GameObject go, bool is3D)
        {
            if (is3D) Add<MeshRenderer>(go);
            else Add<SpriteRenderer>(go);
        }
    }
}
