/*
 * On Awake, replaces the referenced MeshFilter's mesh with one chosen at random from the
 * serialized list. It logs a warning and changes nothing when the list or filter is missing or the
 * list is empty.
 */
using System;
using UnityEngine;

#pragma warning disable 649
public class MeshRandomizer : MonoBehaviour
#pragma warning restore 649
{
    [SerializeField, Tooltip("One of these meshes will randomly get applied to the mesh filter.")]
    private Mesh[] meshes;

    [SerializeField, Tooltip("Reference to the mesh filter to randomize.")]
    private MeshFilter meshFilter;

    /// <summary>
    /// Randomize mesh filter, if there is any error, nothing will happen.
    /// </summary>
    public void Randomize()
    {
        if (meshes == null || meshFilter == null || meshes.Length == 0)
        {
            Debug.LogWarning("Mesh randomization failed!");
            return;
        }
        // The integer overload of Range excludes its maximum, so the index stays within 0 to
        // Length-1.
        int randomInt = UnityEngine.Random.Range(0, meshes.Length);
        meshFilter.mesh = meshes[randomInt];
    }

    private void Awake()
    {
        Randomize();
    }
}
