/*
 * Shows lives as icons under the first child. Setting DefaultLives destroys the old icons, creates
 * that many new ones and refills current lives. Setting CurrentLives hides each icon at or above
 * the new count and drops a falling copy for each icon that was still visible. DefaultLives must
 * be set first, because the icon array is created there.
 */
using System;
using UnityEngine;

public class LivesDisplay : MonoBehaviour
{
    [SerializeField] private GameObject stationaryLifeIcon;

    [SerializeField] private GameObject fallingLifeIcon;

    private GameObject[] liveIcons;

    private int defaultLives;
    private int currentLives;

    public int DefaultLives
    {
        get => defaultLives;
        set {
            defaultLives = value;
            currentLives = value;

            Transform parent = transform.GetChild(0);

            for (int i = 0; i < parent.childCount; i++) 
            {
                // Destroy waits until the end of the frame, so childCount stays the same while
                // this loop runs.
                Destroy(parent.GetChild(i).gameObject);
            }

            liveIcons = new GameObject[defaultLives];
            for (int i = 0; i < defaultLives; i++)
            {
                liveIcons[i] = Instantiate(stationaryLifeIcon, parent).gameObject; 
            }
        }
    }

    public int CurrentLives
    {
        get => currentLives;
        set
        {
            if (value > defaultLives) throw new Exception("current lives cannot be higher than max lives");

            currentLives = value;

            for (int i = 0; i < defaultLives; i++)
            {
                // Checking activeSelf means an icon that is already hidden never spawns a second
                // falling copy.
                if(liveIcons[i].activeSelf && i >= currentLives)
                {
                    var missingLife = Instantiate(fallingLifeIcon, transform.GetChild(0));
                    // Moving the copy out of the icon parent keeps it outside that parent's
                    // layout. It starts from the lost icon's position.
                    missingLife.transform.SetParent(this.transform);
                    missingLife.transform.position = liveIcons[i].transform.position;
                }
                
                liveIcons[i].SetActive((i < currentLives));
            }
        }
    }
}
