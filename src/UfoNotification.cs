/*
 * Briefly shows a right-human or wrong-human material in the renderer's second material slot, then
 * restores that slot to originalMaterial after materialChangeWaitingTime seconds. Each call
 * restarts the timer. The renderer needs at least two materials, and Start must run before either
 * method is called.
 */
using UnityEngine;

public class UfoNotification : MonoBehaviour
{
    [SerializeField]
    private Material materialRightHuman = default;
    [SerializeField]
    private Material materialWrongHuman = default;
    [SerializeField]
    private float materialChangeWaitingTime = 2f;
    MeshRenderer meshRendererUfo;
    Material[] matArray;
    Material originalMaterial;
    bool changeMaterial;
    float timeUntilMaterialChange = 0f;

    internal void ChangeUfoMaterialToCorrectHumanLight()
    {
        matArray[1] = materialRightHuman;
        meshRendererUfo.materials = matArray;
        changeMaterial = true;
        timeUntilMaterialChange = 0f;
    }

    internal void ChangeUfoMaterialToWrongHumanLight()
    {
        matArray[1] = materialWrongHuman;
        meshRendererUfo.materials = matArray;
        changeMaterial = true;
        timeUntilMaterialChange = 0f;
    }

    private void Start()
    {
        meshRendererUfo = GetComponent<MeshRenderer>();
        originalMaterial = meshRendererUfo.materials[0];
        // The materials property returns an array; edits to it reach the renderer only after it is
        // assigned back, as each method does.
        matArray = meshRendererUfo.materials;
        changeMaterial = false;
    }

    private void Update()
    {
        if (changeMaterial == true)
        {
            timeUntilMaterialChange += Time.deltaTime;
            // The timer uses scaled time, so it does not advance while the time scale is 0.
            if (timeUntilMaterialChange > materialChangeWaitingTime)
            {
                matArray[1] = originalMaterial;
                meshRendererUfo.materials = matArray;
                changeMaterial = false;
            }
        }
    }
}
