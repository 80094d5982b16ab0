/*
 * Forwards mouse enter and exit on a shell's collider to ShellGameManager as select and unselect,
 * and mirrors them into the shell's IsHovering flag, ignoring both while the game is not playing.
 */
using UnityEngine;


/// <summary>
/// Behavior controller for a shell's mouse inputs.
/// </summary>
[RequireComponent(typeof(MeshCollider))]
public class ShellMouseBehaviour : MonoBehaviour
{
    [SerializeField] private ShellBehaviour behaviourParent;


    private void OnMouseEnter()
    {
        if(IngameMenuManager.Instance.IsGamePlaying())
        {
            ShellGameManager.Instance.ShellSelect(behaviourParent);
            behaviourParent.IsHovering = true;
        }
    }

    private void OnMouseExit()
    {
        if (IngameMenuManager.Instance.IsGamePlaying())
        {
            ShellGameManager.Instance.ShellUnSelect(behaviourParent);
            behaviourParent.IsHovering = false;
        }
    }
}
