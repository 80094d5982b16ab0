/*
 * Lets an arrow button send "back" to the outermost Menu above it in the hierarchy.
 */
using UnityEngine;

public class ArrowBackButton : MonoBehaviour
{
    public void InvokeBackButton()
    {
        var menuScripts = gameObject.GetComponentsInParent<Menu>();

        if ((menuScripts == null) || (menuScripts.Length == 0))
            return;

        // GetComponentsInParent lists this object first and then its ancestors, so the last entry
        // is the outermost Menu.
        var parentMenu = menuScripts[menuScripts.Length - 1];

        if (parentMenu != null)
            parentMenu.BackToPreviousMenu();
    }
}
