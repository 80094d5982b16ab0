/*
 * Registers the shell game scene and builds it from the HUD inward. The score and lives components
 * come first, so ShellGameManager can receive them. Table builds each of the six tables, with its
 * camera and spawner pose as children, and returns its ShellTable for ShellSpawner. The shell
 * prefab and the life icons come through Assets.Get, and the in-game menu is built last.
 */
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The shell game (mode 42): ShellGameManager, the spawner with its shuffler, the six tables with
    /// their cameras, the shell and nut prefabs, a passing car, the HUD (score, lives, axes) and the
    /// shared in-game menu. The sounds are AudioManager's (Start scene).
    /// </summary>
    public static class Game42
    {
        public static void Register() => Engine.RegisterScene("Game42", BuildScene);

        private static void BuildScene()
        {
            GameObject cameraStart = Go("CameraStart");
            // From (0, 40, -40), pitched 45 degrees down, the start camera looks along about (0,
            // -0.71, 0.71), a line that meets the origin where TableXZ stands.
            cameraStart.transform.SetPositionAndRotation(new Vector3(0, 40, -40), Quaternion.Euler(45, 0, 0));

            GameObject hud = Ui("HUD");
            Add<Canvas>(hud);
            GameObject score = Ui("Score", hud.transform);
            IntDeltaText scoreText = Add<IntDeltaText>(score, "tmp", Text(score.transform, "0", "Total"), "tmpDelta", Text(score.transform, "", "Delta"),
                "curveDelta", AnimationCurve.Linear(0, 1, 1, 0), "startPositionDelta", new Vector2(0, 40));
            GameObject lives = Ui("Lives", hud.transform);
            Ui("Icons", lives.transform);
            // The two icon prefabs use separate keys: the stationary one has a label, and the
            // falling one a FallingLifeIcon.
            LivesDisplay livesDisplay = Add<LivesDisplay>(lives, "stationaryLifeIcon", LifeIcon(false), "fallingLifeIcon", LifeIcon(true));
            TextMeshProUGUI axes = Text(hud.transform, "", "Axes");

            // Tables: the up of each is the shells' spawn and lift direction, facing its camera.
            GameObject spawner = Go("ShellSpawner");
            // Small tables stand at z 0 and large ones at z 100, spaced 100 apart in x. The large
            // tables use a spawn scale of 20 instead of 10, so their cameras rest twice as far
            // away.
            Add<ShellSpawner>(spawner, "cameraStartTransform", cameraStart.transform, "shellPrefab", ShellPrefab(),
                "tableXY", Table("TableXY", new Vector3(100, 0, 0), new Vector3(-90, 0, 0), Vector3.zero, 10f),
                "tableXZ", Table("TableXZ", Vector3.zero, Vector3.zero, new Vector3(90, 0, 0), 10f),
                "tableYZ", Table("TableYZ", new Vector3(200, 0, 0), new Vector3(0, 0, 90), new Vector3(0, 90, 0), 10f),
                "tableLargeXY", Table("TableLargeXY", new Vector3(100, 0, 100), new Vector3(-90, 0, 0), Vector3.zero, 20f),
                "tableLargeXZ", Table("TableLargeXZ", new Vector3(0, 0, 100), Vector3.zero, new Vector3(90, 0, 0), 20f),
                "tableLargeYZ", Table("TableLargeYZ", new Vector3(200, 0, 100), new Vector3(0, 0, 90), new Vector3(0, 90, 0), 20f));
            // The swap speed curve rises linearly from 1 at time 0 to 3 at time 20.
            Add<ShellShuffler>(spawner, "swapSpeedCurve", AnimationCurve.Linear(0, 1, 20, 3));
            Add<ShellGameManager>(Go("ShellGameManager"), "scoreText", scoreText, "livesDisplay", livesDisplay, "axisUIName", axes);

            GameObject car = Go("ShellGameCar");
            car.transform.position = new Vector3(-40, 0, 60);
            MeshFilter carMesh = Add<MeshFilter>(car);
            Add<MeshRenderer>(car);
            // MeshRandomizer is added inline, given the three car meshes and the car's own
            // MeshFilter, and passed straight to ShellGameCar.
            Add<ShellGameCar>(car, "meshRandomizer", Add<MeshRandomizer>(car, "meshes", new object[] { Mesh("CarRed"), Mesh("CarBlue"), Mesh("CarYellow") }, "meshFilter", carMesh));

            IngameMenu.Build();
        }

        /// <summary>A table, the spawner's pose on it and its camera (inactive) resting at a pose at spawnScale from the table.</summary>
        private static ShellTable Table(string name, Vector3 position, Vector3 euler, Vector3 cameraEuler, float spawnScale)
        {
            GameObject table = Go(name);
            table.transform.SetPositionAndRotation(position, Quaternion.Euler(euler));
            GameObject spawnerPose = Go("SpawnerPose", table.transform);
            // The spawner pose takes the table's world position but identity rotation, so it does
            // not turn with the table.
            spawnerPose.transform.SetPositionAndRotation(position, Quaternion.identity);
            GameObject pose = Go("CameraPose", table.transform);
            // The camera pose lies spawnScale along the table's up. TableXY's -90 degree x turn
            // makes up (0, 0, -1), so its camera waits 10 in front facing +z. TableYZ's 90 degree
            // z turn makes up (-1, 0, 0), and its 90 degree y camera faces +x.
            pose.transform.SetPositionAndRotation(position + table.transform.up * spawnScale, Quaternion.Euler(cameraEuler));
            GameObject cam = Go("TableCamera", pose.transform, false);
            cam.tag = "MainCamera";
            // The camera's move curve rises linearly from 0 to 1 over 1.5.
            TableCamera tableCamera = Add<TableCamera>(cam, "cam", Add<Camera>(cam), "moveFromCurve", AnimationCurve.Linear(0, 0, 1.5f, 1));
            return Add<ShellTable>(table, "spawnScale", spawnScale, "tableCamera", tableCamera, "spawnerTransform", spawnerPose.transform);
        }

        /// <summary>The shell: ShellBehaviour with its Animator and nut root, and a child with the MeshCollider the mouse picks.</summary>
        private static GameObject ShellPrefab() => Assets.Get("ShellPrefab", () =>
        {
            GameObject nut = Go("Nut");
            Add<NutBehaviour>(nut);
            Add<MeshFilter>(nut, "sharedMesh", Mesh("Nut"));
            Add<MeshRenderer>(nut);

            GameObject shell = Go("Shell");
            Animator animator = Animator(shell, new[] { ("Idle", 1f), ("Selected", 1f) }, ("Idle", "Selected", "isSelected", true), ("Selected", "Idle", "isSelected", false));
            // The lift curve climbs to 1 at 0.5 and falls back to 0 at 1, so a lift ends where it
            // began, while swapCurve runs linearly over the same span.
            ShellBehaviour behaviour = Add<ShellBehaviour>(shell, "prefabNut", nut, "nutRoot", Go("NutRoot", shell.transform).transform, "shellAnimator", animator,
                "swapCurve", AnimationCurve.Linear(0, 0, 1, 1), "swapLiftCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)),
                "spawnCurve", AnimationCurve.Linear(0, 0, 0.5f, 1));
            GameObject body = Go("Body", shell.transform);
            Mesh mesh = Mesh("Shell");
            // The bounds are set to a 0.8 cube around the origin, and the same mesh serves both
            // the MeshFilter and the MeshCollider.
            mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 0.8f);
            Add<MeshFilter>(body, "sharedMesh", mesh);
            Add<MeshRenderer>(body);
            Add<MeshCollider>(body, "sharedMesh", mesh);
            // ShellMouseBehaviour goes on Body with the collider and points back to the
            // ShellBehaviour on the parent shell.
            Add<ShellMouseBehaviour>(body, "behaviourParent", behaviour);
            return shell;
        });

        private static GameObject LifeIcon(bool falling) => Assets.Get(falling ? "FallingLifeIcon" : "LifeIcon", () =>
        {
            GameObject icon = Ui(falling ? "FallingLifeIcon" : "LifeIcon");
            Add<Image>(icon);
            if (falling) Add<FallingLifeIcon>(icon);
            else Text(icon.transform, "(life)", "Label");
            return icon;
        });
    }
}
