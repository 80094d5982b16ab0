/*
 * Keeps one IconBarManager per scene. At start it spawns the mute icon under the icon bar, and
 * each frame it shows that icon only while AudioManager reports that the player muted sound.
 * Spawned icons are tracked in a list and found by their clone name, so UpdateFontColor can switch
 * the mute icon's Image between white and black.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class IconBarManager : MonoBehaviour
{
    public static IconBarManager Instance { get; private set; }

    [SerializeField]
    [FormerlySerializedAs("IconBar")]
    private GameObject iconBar;

    [SerializeField]
    private GameObject muteIcon;

    private List<GameObject> icons = new List<GameObject>();

    public void UpdateFontColor(bool needsWhiteColor)
    {
        foreach (GameObject icon in icons)
        {
            // Instantiate names a copy after its prefab with "(Clone)" appended, so this matches
            // only when the muteIcon prefab is named MuteIcon.
            if (icon.name == "MuteIcon(Clone)")
            {
                icon.GetComponent<Image>().color = needsWhiteColor ? Color.white : Color.black;
            }
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(this);
        }
    }

    private void Start()
    {
        GameObject muteIconObject = Instantiate(muteIcon, iconBar.transform);
        icons.Add(muteIconObject);
    }

    private void Update()
    {
        foreach (GameObject icon in icons)
        {
            if (icon.name == "MuteIcon(Clone)")
            {
                icon.SetActive(AudioManager.Instance.PlayerMutedSound);
            }
        }
    }
}
