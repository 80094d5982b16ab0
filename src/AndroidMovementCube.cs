/*
 * Removes this component from its GameObject as soon as it wakes, so none of its serialized
 * settings take effect.
 */
using UnityEngine;

public class AndroidMovementCube : MonoBehaviour
{
    [SerializeField]
    private float speed;
    [SerializeField]
    private GameObject player;
    [SerializeField]
    private bool movementAllowed;
    [SerializeField]
    private IngameMenuManager menu;
    [SerializeField]
    private GameObject androidUICanvas;

    void Awake()
    {
        Destroy(this);
    }
}
