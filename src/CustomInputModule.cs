using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Input module of the menus' event systems that makes the object under the pointer readable.
/// </summary>
public class CustomInputModule : StandaloneInputModule
{
    public new GameObject GetCurrentFocusedGameObject()
    {
        return base.GetCurrentFocusedGameObject();
    }
}
