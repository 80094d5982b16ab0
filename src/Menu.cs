/*
 * Base class for menu screens. It forwards navigation to whichever menu manager singleton exists
 * and provides popup builders and a confirmation-dialog routine. The coroutine field is shared
 * state: while a dialog runs, going back is blocked and further dialogs are refused, and the field
 * is cleared when the dialog closes.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{

    private Coroutine coroutine;

    /// <summary>
    /// Does nothing while a confirmation dialog is open; otherwise the main-menu manager is used in
    /// preference to the in-game one.
    /// </summary>
    public virtual void BackToPreviousMenu()
    {
        if (coroutine != null) return;
        if (MainMenuManager.Instance != null)
            MainMenuManager.Instance.BackToPreviousMenu(this);
        else if (IngameMenuManager.Instance != null)
            IngameMenuManager.Instance.BackToPreviousMenu(this);
    }

    public Menu GetPreviousMenu()
    {
        if (MainMenuManager.Instance != null)
            return MainMenuManager.Instance.GetPreviousMenu();
        else if (IngameMenuManager.Instance != null)
            return IngameMenuManager.Instance.GetPreviousMenu();
        else
            return null;
    }

    public GameObject ChangeMenu(MenuType menuType)
    {
        if (MainMenuManager.Instance != null)
            return MainMenuManager.Instance.ChangeMenu(this, menuType);
        else if (IngameMenuManager.Instance != null)
            return IngameMenuManager.Instance.ChangeMenu(this, menuType);
        return null;
    }

    /// <summary>
    /// The int is cast to MenuType without a range check, so a value with no matching case reaches
    /// the manager's default branch.
    /// </summary>
    public void ChangeMenu(int menuType)
    {
        if (MainMenuManager.Instance != null)
            MainMenuManager.Instance.ChangeMenu(this, (MenuType)menuType);
        else if (IngameMenuManager.Instance != null)
            IngameMenuManager.Instance.ChangeMenu(this, (MenuType)menuType);
    }

    protected GameObject CreateBaseCanvas()
    {
        return Instantiate((GameObject)Resources.Load(System.IO.Path.Combine("Prefabs", "UI", "Popups", "BaseCanvas")));
    }

    /// <summary>
    /// Texts are indexed in the prefab's hierarchy order: index 0 is left as it is, 1 and 2 get the
    /// upper and lower text, and 3 gets the button label. A null confirm falls back to the
    /// localized standard text.
    /// </summary>
    protected GameObject CreateOneOptionPopup(GameObject parent, string upperText, string lowerText, string confirm = null)
    {
        if (confirm == null)
            confirm = LanguageHelper.GetText("standard_Confirm");
        GameObject popupInstance = Instantiate((GameObject)Resources.Load(System.IO.Path.Combine("Prefabs", "UI", "Popups", "OneOptionPopup")), parent.transform);
        TextMeshProUGUI[] texts = popupInstance.GetComponentsInChildren<TextMeshProUGUI>();
        texts[1].text = upperText;
        texts[2].text = lowerText;
        texts[3].text = confirm;
        LayoutRebuilder.ForceRebuildLayoutImmediate(texts[1].transform.parent.GetComponent<RectTransform>());
        return popupInstance;
    }

    protected GameObject CreateTwoOptionsPopup(GameObject parent, string upperText, string lowerText, string cancel = null, string confirm = null)
    {
        if (cancel == null)
            cancel = LanguageHelper.GetText("standard_Cancel");
        if (confirm == null)
            confirm = LanguageHelper.GetText("standard_Confirm");
        GameObject popupInstance = Instantiate((GameObject)Resources.Load(System.IO.Path.Combine("Prefabs", "UI", "Popups", "TwoOptionsPopup")), parent.transform);
        TextMeshProUGUI[] texts = popupInstance.GetComponentsInChildren<TextMeshProUGUI>();
        texts[1].text = upperText;
        texts[2].text = lowerText;
        texts[3].text = cancel;
        texts[4].text = confirm;
        LayoutRebuilder.ForceRebuildLayoutImmediate(texts[1].transform.parent.GetComponent<RectTransform>());
        return popupInstance;
    }

    /// <summary>
    /// Only one dialog runs at a time. A canvas offered while another dialog is open is destroyed
    /// at once, and neither of its callbacks runs.
    /// </summary>
    protected void ShowConfirmationDialog(GameObject canvas, System.Action yesCase, System.Action noCase)
    {
        if (coroutine == null)
            coroutine = StartCoroutine(InternalShowConfirmationDialog(canvas, yesCase, noCase));
        else 
            Destroy(canvas);

    }

    private IEnumerator InternalShowConfirmationDialog(GameObject canvas, System.Action yesCase, System.Action noCase)
    {
        ConfirmationDialog dialog = canvas.GetComponentInChildren<ConfirmationDialog>();
        EventSystem eventSystem = EventSystem.current;
        // Input is cut off by disabling the EventSystem and every currently interactable
        // Selectable under this menu. Only those Selectables are recorded, so controls that were
        // already disabled stay disabled afterwards.
        eventSystem.gameObject.SetActive(false);
        var affectedItems = (from x in this.gameObject.GetComponentsInChildren<Selectable>() where x.interactable select x).ToList();
        foreach (var item in affectedItems)
        {
            item.interactable = false;
        }
        // Polls once per frame until the dialog reports a result other than NONE.
        while (dialog.Result == PopupResult.NONE)
            yield return null;

        // The controls come back before the callback runs, so what the callback sets stays.
        foreach (var item in affectedItems)
        {
            item.interactable = true;
        }
        // A result other than NO or YES runs neither callback.
        if (dialog.Result == PopupResult.NO)
            noCase.Invoke();
        else if(dialog.Result == PopupResult.YES)
            yesCase.Invoke();

        Destroy(canvas);
        // Cleared so a new dialog can start right after this one ends.
        coroutine = null;
        eventSystem.gameObject.SetActive(true);
    }

    protected virtual void OnEnable()
    {
        // Each time a menu is enabled, this clears the sprite of the first Image found on or under
        // the parent object.
        transform.parent.GetComponentInChildren<Image>().sprite = null;
    }

    protected virtual void Update()
    {
        // Cancel is handled only while an EventSystem is current, which excludes the time when a
        // dialog has disabled it.
        if (EventSystem.current && hInput.GetButtonDown("Cancel"))
        {
            BackToPreviousMenu();
        }
    }
}
