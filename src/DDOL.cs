/*
 * Keeps the first instance's object alive across scene loads and destroys any later duplicate
 * together with its GameObject.
 */
using UnityEngine;

public class DDOL : MonoBehaviour
{
    private static DDOL instance;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else if (instance != this)
        {
            Destroy(this);
            Destroy(gameObject);
        }
    }
}
