/*
 * Slides this object's main texture along X at a set rate per second, wrapping the offset with
 * modulo 1.
 */
using UnityEngine;

public class ScrollLevelLimitTexture : MonoBehaviour
{
    [SerializeField]
    private float moveTextureSpeedOnX = 0.1f;

    private float moveX;

    private void Update()
    {
        moveX = (moveTextureSpeedOnX * Time.deltaTime) + moveX;
        moveX %= 1f;
        GetComponent<Renderer>().material.mainTextureOffset = new Vector2(moveX, 0);
    }
}
