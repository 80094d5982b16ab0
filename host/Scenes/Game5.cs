/*
 * Registers the pinata scene and builds, in order, the menu, a HUD EventSystem, the Reference box,
 * the player and cameras, the bat, the HUD widgets and the pinata controller. All the manager
 * components are added last to the PinataGameManager object, so every object they receive already
 * exists. AxisSlider makes the two axis sliders, and Pinata supplies the pinata prefab through
 * Assets.Get under the key Pinata.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The pinata game (mode 5): PinataGameManager with the camera control, the bat and the one-axis
    /// movement on its object, the pinata controller with its prefab, the player (child 2 is the
    /// first-person camera), the Reference box (equal x and z), the HUD and the in-game menu.
    /// </summary>
    public static class Game5
    {
        public static void Register() => Engine.RegisterScene("Game5", BuildScene);

        private static void BuildScene()
        {
            IngameMenu.Build();
            GameObject hudEvents = Go("HudEventSystem");
            // This second EventSystem, separate from the menu's, is handed to PinataGameManager as
            // eventsystem.
            Add<EventSystem>(hudEvents);
            Add<CustomInputModule>(hudEvents);

            GameObject reference = Go("Reference");
            reference.tag = "Reference";
            reference.transform.localScale = Vector3.one * 6f;
            GameObject player = Go("Player");
            player.tag = "Player";
            Go("Body", player.transform);
            Go("Hands", player.transform);
            // Children are created in the order Body, Hands, FirstPersonCamera, which is what puts
            // the camera at child 2; adding a child before it shifts that index.
            GameObject eye = Go("FirstPersonCamera", player.transform);
            eye.transform.localPosition = new Vector3(0, 1.6f, 0);
            Camera firstPerson = Add<Camera>(eye);
            // The third-person camera is a root object rather than a child of the player, so it
            // does not move with the player.
            Camera thirdPerson = Add<Camera>(Go("ThirdPersonCamera"));
            GameObject bat = Go("Bat");
            bat.transform.position = new Vector3(1.5f, 1f, 1f);
            Go("BatMesh", bat.transform);
            Animator(bat, new[] { ("idle", 1f) });
            Add<BoxCollider>(bat, "size", new Vector3(0.2f, 1f, 0.2f));
            // A kinematic Rigidbody is not moved by physics, so the bat's 0.2 by 1 by 0.2 box
            // follows its transform, which BatController receives.
            Add<Rigidbody>(bat, "isKinematic", true);
            // PostProcessing starts inactive and is passed to the manager.
            GameObject postProcessing = Go("PostProcessing", null, false);

            GameObject hud = Ui("HUD");
            Add<Canvas>(hud);
            // The blindfold animator moves from open to blindfolding when blindfold is true, and
            // no transition back is listed.
            Animator blindfold = Animator(Image(hud.transform, "Blindfold").gameObject, new[] { ("open", 0.5f), ("blindfolding", 1.5f) }, ("open", "blindfolding", "blindfold", true));
            Text(hud.transform, "##hud_Axis", "AxisLabel");
            TextMeshProUGUI axis = Text(hud.transform, "", "Axis");
            Text(hud.transform, "##hud_Round", "RoundLabel");
            // The round slider covers 0 to 10, and SmoothDeltaSlider eases its changes over 0.5.
            Slider rounds = Slider(hud.transform, "Rounds", 0f, 10f);
            SmoothDeltaSlider roundSlider = Add<SmoothDeltaSlider>(rounds.gameObject, "slidingCurve", AnimationCurve.EaseInOut(0, 0, 0.5f, 1));
            Text(hud.transform, "##hud_Score", "ScoreLabel");
            GameObject score = Ui("Score", hud.transform);
            IntDeltaText scoreText = Add<IntDeltaText>(score, "tmp", Text(score.transform, "0", "Value"), "tmpDelta", Text(score.transform, "", "Delta"),
                "curveDelta", AnimationCurve.EaseInOut(0, 1, 1, 0), "startPositionDelta", new Vector2(0, 40));
            GameObject board = Ui("ScoreBoard", hud.transform);
            // The scoreboard has its own PinataScoreText, with its delta eased from 0 to 1 over 1
            // and offset by 40.
            Add<PinataScoreText>(board, "scoreText", Text(board.transform, "0", "Value"), "scoreDeltaText", Text(board.transform, "", "Delta"),
                "scoreDeltaCurve", AnimationCurve.EaseInOut(0, 0, 1, 1), "scoreDeltaOffset", 40f);
            Slider horizontal = AxisSlider(hud, "HorizontalSlider", HandleSizer.Axis.X);
            Slider vertical = AxisSlider(hud, "VerticalSlider", HandleSizer.Axis.Y);

            GameObject controllerObject = Go("PinataController");
            Add<DrawMeshes>(controllerObject);
            // The Pinata method itself is passed as the factory for the Pinata key.
            PinataController controller = Add<PinataController>(controllerObject, "pinataPrefab", Assets.Get("Pinata", Pinata), "material", Material("String"));

            GameObject manager = Go("PinataGameManager");
            Add<PinataGameManager>(manager, "blindfoldingAnim", blindfold, "postProcessing", postProcessing, "roundSlider", roundSlider, "eventsystem", hudEvents,
                "scoreText", scoreText, "axisUIName", axis, "bat", bat, "pinataController", controller);
            Add<PinataCameraControl>(manager, "firstPersonCamera", firstPerson, "thirdPersonCamera", thirdPerson,
                "cameraFocusCurve", AnimationCurve.EaseInOut(0, 0, 0.5f, 1), "cameraSwitchCurve", AnimationCurve.EaseInOut(0, 0, 1, 1));
            Add<BatController>(manager, "throwAnimation", AnimationCurve.EaseInOut(0, 0, 0.6f, 1), "bat", bat.transform);
            Add<OneDimensionalMovement>(manager, "speed", 3f, "player", player.transform, "reference", reference.transform, "isPathFinding", true,
                "verticalSlider", vertical, "horizontalSlider", horizontal);
        }

        /// <summary>A 0..1 slider whose handle (child 0 of the handle area) HandleSizer sizes to the tolerance.</summary>
        private static Slider AxisSlider(GameObject hud, string name, HandleSizer.Axis axis)
        {
            Slider slider = Slider(hud.transform, name);
            // The value starts at 0.5, the middle of the 0..1 range.
            slider.value = 0.5f;
            GameObject area = Ui("HandleArea", slider.transform);
            Image(area.transform, "Handle");
            Add<HandleSizer>(slider.gameObject, "handleArea", area, "axis", axis, "colorful", Color.green, "colorless", Color.gray);
            return slider;
        }

        /// <summary>Child 1 is what the camera follows in Y, child 3 is hidden in Y; confetti and a sound when the bat hits it.</summary>
        private static GameObject Pinata()
        {
            GameObject pinata = Go("Pinata");
            Go("Body", pinata.transform);
            // Creation order fixes the indices: Body 0, CameraTarget 1 (placed 0.5 up), Candy 2,
            // Stand 3 and Confetti 4.
            Go("CameraTarget", pinata.transform).transform.localPosition = new Vector3(0, 0.5f, 0);
            Go("Candy", pinata.transform);
            Go("Stand", pinata.transform);
            // Confetti starts inactive, and its ParticleSystem is given to ActionOnCollide.
            GameObject confetti = Go("Confetti", pinata.transform, false);
            Add<BoxCollider>(pinata);
            // With playOnAwake off, the hit sound does not play when the pinata appears.
            Add<AudioSource>(pinata, "clip", Clip("pinataHit"), "playOnAwake", false);
            Add<ActionOnCollide>(pinata, "confettiExplosion", Add<ParticleSystem>(confetti));
            return pinata;
        }
    }
}
