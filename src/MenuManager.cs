/*
 * Keeps a stack of hidden menus so navigation can return to them. CloseAndSaveMenu hides a menu
 * and pushes it; BackToPreviousMenu pops one, reactivates it and destroys the current menu;
 * GetPreviousMenu peeks without popping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class MenuManager : MonoBehaviour
{
    protected Stack<Menu> ClosedMenus { get; set; } = new Stack<Menu>();

    public abstract GameObject ChangeMenu(Menu toBeClosedMenu, MenuType menuToStart);

    public virtual void BackToPreviousMenu(Menu toBeClosedMenu)
    {
        // If the stack is empty, or the popped entry's object has been destroyed, the current menu
        // stays open. A destroyed entry is still removed from the stack.
        if (ClosedMenus.Count > 0)
        {
            Menu latestClosedMenu = ClosedMenus.Pop();
            if (latestClosedMenu != null)
            {
                latestClosedMenu.gameObject.SetActive(true);
                Destroy(toBeClosedMenu.gameObject);
                LayoutRebuilder.ForceRebuildLayoutImmediate(latestClosedMenu.gameObject.GetComponent<RectTransform>());
            }
        }
    }

    public virtual Menu GetPreviousMenu()
    {
        if (ClosedMenus.Count > 0)
            return ClosedMenus.Peek();
        else
            return null;
    }

    protected void CloseAndSaveMenu(Menu toBeClosedMenu)
    {
        if (toBeClosedMenu != null)
        {
            ClosedMenus.Push(toBeClosedMenu);
            toBeClosedMenu.gameObject.SetActive(false);
        }
    }
}
