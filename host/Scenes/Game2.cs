/*
 * Registers two scenes, and both builders follow the same order: the shared menu, a camera, the
 * player, then a manager object that receives its components. Hud creates the HUD objects and
 * returns them as member-value pairs. Each builder concatenates those pairs with its own into one
 * argument array for Mode2Manager or Mode2Manager3D. The 3D scene also passes the menu manager
 * returned by IngameMenu.Build to MovementCube, and Arena lays out the cells for each arena size.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The dart game: Game2 (the board drawn by DrawMeshes, the dart, and the player aimed with the
    /// keys or the mouse) and 3D-Game2 (the player cube moving through a 2x2x2 or 3x3x3 arena of
    /// cells). Both share the in-game menu and a HUD with the round, lives, timer and replay.
    /// </summary>
    public static class Game2
    {
        public static void Register()
        {
            Engine.RegisterScene("Game2", Build2D);
            Engine.RegisterScene("3D-Game2", Build3D);
        }

        private static void Build2D()
        {
            IngameMenu.Build();
            // 11 units in front of the board at z = 0, as Mode2Manager's mouse projection expects.
            MainCamera(new Vector3(0, 0, -11));
            GameObject player = Go("Player");
            player.tag = "Player";
            // At z -0.1 the crosshair sits 0.1 in front of the board plane at z 0, on the camera's
            // side.
            player.transform.position = new Vector3(0, 0, -0.1f);
            Add<SpriteRenderer>(player, "sprite", Sprite("Crosshair"));

            GameObject dart = Go("Dart");
            Add<MouseToPosition>(dart);
            // Both curves rise linearly from 0 to 1 by time 0.5, the same value as maxAirTime
            // below, and the scale ends at (0.5, 0.5, 1).
            Add<AnimationHelper>(dart,
                "positionCurve", AnimationCurve.Linear(0, 0, 0.5f, 1),
                "scaleCurve", AnimationCurve.Linear(0, 0, 0.5f, 1),
                "scaleEnd", new Vector3(0.5f, 0.5f, 1));
            // Unlike the other transitions in these scenes, the one from dartWobble back to Idle
            // names no parameter.
            Animator(dart, new[] { ("Idle", 1f), ("dartWobble", 0.5f) }, ("dartWobble", "Idle", null, true));
            Add<SpriteRenderer>(dart, "sprite", Sprite("Dart"));
            Add<DartController>(dart, "maxAirTime", 0.5f);

            GameObject manager = Go("Mode2Manager");
            Add<DrawMeshes>(manager,
                "goalCorner", Prefab(() => Add<SpriteRenderer>(Go("GoalCorner"), "sprite", Sprite("GoalCorner")).gameObject),
                "materials", new object[] { Material("Goal"), Material("Board") });
            Add<DartPlayerMovement>(manager, "speed", 3f, "player", player.transform);
            // Calling Hud() builds the HUD objects and returns their pairs; Concat appends the
            // reference size and the dart, and ToArray makes the single argument list.
            Add<Mode2Manager>(manager, Hud().Concat(new object[] { "referenceSize", new Vector3(10, 10, 10), "dart", dart }).ToArray());
        }

        private static void Build3D()
        {
            IngameMenuManager menu = IngameMenu.Build();
            MainCamera(new Vector3(0, 0, -10));
            // The three materials are shared: entered goes on the player, rest on every arena
            // cell, and all three, in this order, go to the manager.
            Material entered = Material("CubeEntered"), rest = Material("CubeRest"), result = Material("CubeResult");

            GameObject player = Go("PlayerCube");
            player.tag = "Player";
            player.transform.localScale = Vector3.one * 0.5f;
            Add<MeshRenderer>(player, "sharedMaterial", entered);
            Add<BoxCollider>(player, "isTrigger", true);
            GameObject detector = Go("PlayerCubes", player.transform);
            // At local scale 0.2 under a player scaled 0.5, the detector is 0.1 wide in world
            // units, far smaller than a cell of 3 or 2.
            detector.transform.localScale = Vector3.one * 0.2f;
            Add<BoxCollider>(detector, "isTrigger", true);
            // Unity reports trigger contacts only when a Rigidbody takes part. This kinematic one,
            // without gravity, lets the detector register the cell triggers while it moves only
            // with the player.
            Add<Rigidbody>(detector, "isKinematic", true, "useGravity", false);
            Add<PlayerCubes>(detector);

            GameObject manager = Go("Mode2Manager3D");
            // MovementCube gets the player GameObject to move and the menu manager that
            // IngameMenu.Build returned.
            Add<MovementCube>(manager, "speed", 3f, "player", player, "menu", menu);
            Add<Mode2Manager3D>(manager, Hud().Concat(new object[]
            {
                "referenceSize", new Vector3(6, 6, 6),
                "materials", new object[] { entered, rest, result },
                "cubeFor2Times2Times2", Arena("Arena2x2x2", 2, rest),
                "cubeFor3Times3Times3", Arena("Arena3x3x3", 3, rest),
            }).ToArray());
        }

        private static void MainCamera(Vector3 position)
        {
            GameObject camera = Go("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = position;
            Add<Camera>(camera);
        }

        /// <summary>The HUD as Mode2Manager's fields: round text, lives, timer (an Image with a text) and replay text.</summary>
        private static object[] Hud()
        {
            GameObject hud = Ui("Hud");
            Add<Canvas>(hud);
            TMPro.TextMeshProUGUI rounds = Text(hud.transform, "", "Rounds");
            GameObject lives = Ui("Lives", hud.transform);
            Ui("Icons", lives.transform);
            Add<LivesDisplay>(lives,
                "stationaryLifeIcon", Prefab(() =>
                {
                    GameObject icon = Ui("LifeIcon");
                    Add<Image>(icon);
                    Text(icon.transform, "(life)", "Label");
                    return icon;
                }),
                "fallingLifeIcon", Prefab(() =>
                {
                    GameObject icon = Ui("FallingLifeIcon");
                    Add<Image>(icon);
                    Add<FallingLifeIcon>(icon);
                    return icon;
                }));
            GameObject timer = Ui("Timer", hud.transform);
            // The Filled image type lets the timer image be drawn partly, by its fill amount; its
            // Time text is a child.
            Add<Image>(timer, "type", UnityEngine.UI.Image.Type.Filled);
            Text(timer.transform, "", "Time");
            GameObject replay = Text(hud.transform, "##hud_Replay", "Replay").gameObject;
            // Rounds is passed as its text component, while lives, timer and replay are passed as
            // their GameObjects.
            return new object[] { "roundsText", rounds, "livesDisplay", lives, "timer", timer, "replayText", replay };
        }

        /// <summary>An arena of n x n x n cells spanning -3..3, children in x, y, z order.</summary>
        private static GameObject Arena(string name, int n, Material material)
        {
            GameObject arena = Go(name);
            // Each cell is 6 / n wide, so n = 2 gives cells of 3 and n = 3 gives cells of 2, both
            // filling the 6-unit span.
            float size = 6f / n;
            for (int x = 0; x < n; x++)
            {
                for (int y = 0; y < n; y++)
                {
                    for (int z = 0; z < n; z++)
                    {
                        // childCount is read before the new child is added, so names run upward
                        // from Cube (0). Since z changes fastest, the cell at x 1, y 2, z 0 with n
                        // = 3 is Cube (15).
                        GameObject cell = Go("Cube (" + arena.transform.childCount + ")", arena.transform);
                        // Subtracting (n - 1) / 2 centres the grid: for n = 2 the indices 0 and 1
                        // become -0.5 and 0.5, which times 3 gives -1.5 and 1.5. For n = 3 the
                        // positions are -2, 0 and 2.
                        cell.transform.localPosition = (new Vector3(x, y, z) - Vector3.one * ((n - 1) / 2f)) * size;
                        cell.transform.localScale = Vector3.one * size;
                        Add<MeshRenderer>(cell, "sharedMaterial", material);
                        Add<BoxCollider>(cell, "isTrigger", true);
                    }
                }
            }
            return arena;
        }
    }
}
