/*
 * Keeps the element selected by the EventSystem visible in a ScrollRect by moving the content
 * vertically. This happens once per change of selection and only for elements under the content.
 * It compares the world corners of the viewport with those of the element, or of its parent
 * ShowGameOptionsMenu when the element is tagged SpecialAutoScroll.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AutoScroll : MonoBehaviour
{
    private RectTransform scrollRectTransform;
    private RectTransform content;
    private Vector3[] viewportCorners = new Vector3[4];
    private Vector3[] selectedElementCorners = new Vector3[4];
    private GameObject lastSelected;

    void Start()
    {
        scrollRectTransform = GetComponent<RectTransform>();
        content = GetComponent<ScrollRect>().content;
    }

    void Update()
    {
        if (!EventSystem.current)
            return;

        GameObject selected = EventSystem.current.currentSelectedGameObject;

        if (selected == null || selected == lastSelected)
            return;

        if (!selected.transform.IsChildOf(content.transform))
            return;


        if (TMPDropDownItemChecker.Check(selected) && !hInput.GetButton("Depth"))
        {
            return;
        }

        scrollRectTransform.GetWorldCorners(viewportCorners);
        if (selected.CompareTag("SpecialAutoScroll"))
        {
            selected.GetComponentInParent<ShowGameOptionsMenu>().GetComponent<RectTransform>().GetWorldCorners(selectedElementCorners);
        }
        else
        {
            selected.GetComponent<RectTransform>().GetWorldCorners(selectedElementCorners);
        }

        // Corner 1 is top-left: a negative gap means the element pokes above the viewport, so the
        // content moves down by that amount.
        float deltaBottom = viewportCorners[1].y - selectedElementCorners[1].y;
        if (deltaBottom < 0)
        {
            content.position += Vector3.up * deltaBottom;
        }

        // Corner 0 is bottom-left: a positive gap means the element extends below the viewport, so
        // the content moves up by that amount.
        float deltaTop = viewportCorners[0].y - selectedElementCorners[0].y;
        if (deltaTop > 0)
        {
            content.position += Vector3.up * deltaTop;
        }

        lastSelected = selected;
    }
}
