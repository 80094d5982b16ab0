/*
 * Builds the submarine's level select screen and the Level button prefab. That prefab is also
 * registered as the resource Prefabs/UI/Level so it can be loaded by path. Scenes.Register calls
 * LevelSelectResources.Register by reflection, as it does every public static parameterless
 * Register in Host.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>The submarine's level select: the random level button and one Level button per preset level.</summary>
    public static partial class Views
    {
        public static GameObject LevelSelectView() => Prefab(() =>
        {
            var (root, menu) = Screen<LevelSelectMenu>("LevelSelectView", "##levelSelectMenu_Title");
            BackArrow(root.transform);
            // The random level button is made without a target method; LevelSelectMenu receives it
            // and the Levels parent by field name.
            Set(menu, "randomLevelButton", Button(root.transform, "##levelSelectMenu_RandomLevel"));
            Set(menu, "parent", Ui("Levels", root.transform));
            return root;
        });

        /// <summary>A level's button: texts [0] name, [1] description.</summary>
        public static GameObject Level() => Prefab(() =>
        {
            GameObject root = Ui("Level");
            Button button = Add<Button>(root);
            button.targetGraphic = Add<Image>(root);
            Text(root.transform, "", "Name");
            Text(root.transform, "", "Description");
            return root;
        });
    }

    public static class LevelSelectResources
    {
        public static void Register() => Engine.RegisterResource("Prefabs/UI/Level", Views.Level);
    }
}
