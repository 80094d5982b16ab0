using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The MainMenu scene: MainMenuManager (with the background image the menus set) and one
    /// prefab per screen, an EventSystem with CustomInputModule, background effects under a
    /// QualityEnabler and a TransitionManager.
    /// </summary>
    public static class MainMenuScene
    {
        public static void Register() => Engine.RegisterScene("MainMenu", BuildScene);

        private static void BuildScene()
        {
            GameObject canvas = Ui("Canvas");
            Add<Canvas>(canvas);
            GameObject manager = Ui("MainMenuManager", canvas.transform);
            Add<Image>(manager);
            MainMenuManager mainMenuManager = Add<MainMenuManager>(manager);
            foreach (FieldInfo field in typeof(MainMenuManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => f.FieldType == typeof(GameObject)))
            {
                field.SetValue(mainMenuManager, Views.Make(char.ToUpperInvariant(field.Name[0]) + field.Name.Substring(1)));
            }
            EventSystemObject("EventSystem");
            GameObject effects = Go("BackgroundEffects");
            Add<ParticleSystem>(Go("Particles", effects.transform));
            Add<Utility.QualityEnabler>(effects, "minQuality", 3);
            Add<TransitionManager>(Go("TransitionManager"), "loadingObject", Views.Make("LoadingScreen"));
        }

        /// <summary>An EventSystem with the menus' input module.</summary>
        public static EventSystem EventSystemObject(string name, Transform parent = null)
        {
            GameObject go = Go(name, parent);
            EventSystem eventSystem = Add<EventSystem>(go);
            Add<CustomInputModule>(go);
            return eventSystem;
        }
    }
}
