/*
 * Expandable game panel among sibling panels under the same parent. Highlighting one closes all
 * the others and swaps its preview to the colored sprite. It then waits until every sibling's
 * animator has left the open state before setting its own isHighlighted and scrolling or snapping
 * itself into view. With keyboard or controller navigation, the open panel's button becomes
 * non-interactable and its up and down neighbours are rewired to its start button; closing the
 * panel restores them. Siblings and the original preview sprite are captured in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Animator), typeof(Button))]
public class ShowGameOptionsMenu : MonoBehaviour
{
    /// <summary>
    /// Every other ShowGameOptionsMenu under the same parent, inactive ones included.
    /// animatorSiblings holds their animators in the same order.
    /// </summary>
    private List<ShowGameOptionsMenu> siblings = new List<ShowGameOptionsMenu>();
    private List<Animator> animatorSiblings = new List<Animator>();

    [SerializeField]
    private Button startButton;

    [SerializeField]
    private Scrollbar scrollbar;

    [SerializeField]
    private bool shouldScrollInsteadOfSnapping;

    [SerializeField]
    private Sprite coloredPreview;
    /// <summary>
    /// The preview sprite present at Start, put back when the panel closes.
    /// </summary>
    private Sprite blackWhitePreview;

    private Animator animator;
    private Button button;

    private void Start()
    {
        animator = GetComponent<Animator>();
        button = GetComponent<Button>();
        Transform parentTrans = gameObject.transform.parent;

        blackWhitePreview = transform.GetChild(0).GetComponent<Image>().sprite;

        foreach (ShowGameOptionsMenu script in parentTrans.GetComponentsInChildren<ShowGameOptionsMenu>(true))
        {
            if (script != this)
            {
                siblings.Add(script);
                animatorSiblings.Add(script.GetComponent<Animator>());
            }
        }
    }

    public void HighlightThisPanel()
    {
        transform.GetChild(0).GetComponent<Image>().sprite = coloredPreview;

        // A panel that is already highlighted only refreshes its sprite and leaves siblings and
        // navigation alone.
        if (!animator.GetBool("isHighlighted"))
        {
            foreach (ShowGameOptionsMenu script in siblings)
            {
                script.CloseThisPanel();
            }

            StartCoroutine(WaitForClose());

            if (PersistenceManager.Instance.UseKeyboardControllerNavigation)
            {
                startButton.Select();
                startButton.OnSelect(null);
                ChangeButtonState(false);
            }
        }
    }

    public void CloseThisPanel()
    {
        transform.GetChild(0).GetComponent<Image>().sprite = blackWhitePreview;

        animator.SetBool("isHighlighted", false);
        if (PersistenceManager.Instance.UseKeyboardControllerNavigation)
        {
            ChangeButtonState(true);
        }
    }

    private void ChangeButtonState(bool newInteractableStatus)
    {
        button.interactable = newInteractableStatus;

        // Rewires the neighbours so vertical navigation enters the open panel at its start button.
        // Example: panel B between A and C is disabled, so A's down and C's up point to B's start
        // button; enabling B points them back to B.
        Selectable neighbour = button.navigation.selectOnUp;

        if (neighbour != null)
        {
            Navigation navigation = neighbour.navigation;
            navigation.selectOnDown = newInteractableStatus ? button : startButton;
            neighbour.navigation = navigation;
        }

        neighbour = button.navigation.selectOnDown;

        if (neighbour != null)
        {
            Navigation navigation = neighbour.navigation;
            navigation.selectOnUp = newInteractableStatus ? button : startButton;
            neighbour.navigation = navigation;
        }
    }

    private IEnumerator WaitForClose()
    {
        while (true)
        {
            bool siblingsAreClosed = true;

            foreach (Animator siblingAnimator in animatorSiblings)
            {
                float timeOfAnimation = siblingAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                // A sibling counts as closed when it is in GamePanelClosed, or in any state other
                // than OpenGamePanel with normalized time at least 0.99. The loop rechecks every
                // frame until all siblings qualify.
                bool isAnimating = !siblingAnimator.GetCurrentAnimatorStateInfo(0).IsName("OpenGamePanel");
                bool isClosed = siblingAnimator.GetCurrentAnimatorStateInfo(0).IsName("GamePanelClosed");
                siblingsAreClosed &= isClosed || (isAnimating && timeOfAnimation >= 0.99f);
            }

            if (siblingsAreClosed)
            {
                animator.SetBool("isHighlighted", true);
                // The loop ends only after GetIntoFocus has finished.
                yield return GetIntoFocus();
                break;
            }

            // wait for next frame before checking the siblings
            yield return null;
        }
    }

    private IEnumerator ScrollDown()
    {
        while (true)
        {
            float timeOfAnimation = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            // Set every frame while this panel's state plays. The loop ends once the state is
            // OpenGamePanel with normalized time at least 0.99.
            scrollbar.value = float.Epsilon;

            if (timeOfAnimation >= 0.99f)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).IsName("OpenGamePanel"))
                {
                    break;
                }
            }

            yield return null;
        }
    }

    public IEnumerator GetIntoFocus(bool useAlternativeScrollingIfNeeded = false)
    {
        if (shouldScrollInsteadOfSnapping)
        {
            // PracticeMenu passes true when it restores a node on enable: one frame lets the
            // layout settle, then the scrollbar is set once.
            if (useAlternativeScrollingIfNeeded)
            {
                // need to wait one frame to let the layout group update its positions!
                yield return null;
                scrollbar.value = float.Epsilon;
            }
            else
            {
                yield return ScrollDown();
            }
        }
        else
        {
            RectTransform rectTrans = transform.parent.GetComponent<RectTransform>();

            int soonToBeHighlightedOffset = 50;
            // Vertical offset of this panel from its parent container, measured in the
            // grandparent's space; the container is shifted so the panel lands 50 units off that
            // reference. Example: a panel 300 below the container's pivot gives 300, so anchored y
            // becomes 250.
            Vector2 localPos = rectTrans.transform.parent.InverseTransformPoint(rectTrans.position) - rectTrans.transform.parent.InverseTransformPoint(transform.position);
            rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, localPos.y - soonToBeHighlightedOffset);
        }
    }
}
