using UnityEngine;
using UnityEngine.StandIn;
using static Host.Build;

namespace Host
{
    /// <summary>The debug graph of the adaptivity process that Alt+G shows in a development build.</summary>
    public static class GraphResources
    {
        public static void Register() => Engine.RegisterResource("Prefabs/UI/Graph", Views.Graph);
    }

    public static partial class Views
    {
        /// <summary>The Graph prefab: a Canvas with the GraphWindow and its text.</summary>
        public static GameObject Graph() => Prefab(() =>
        {
            GameObject root = Ui("Graph");
            GameObject window = Ui("GraphWindow", root.transform);
            Add<Canvas>(window);
            Add<GraphWindow>(window, "valuesText", Text(window.transform, "", "Values"));
            return root;
        });
    }
}
