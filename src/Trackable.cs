/*
 * Marks a numbered target the player must reach. Awake hides its sprite and mesh renderers and may
 * take its number from the object name. A player entering its trigger reports that number to
 * SubmarineGameManager, and the "win" sound plays when it is accepted as the next target. 2D
 * triggers count only when the axis type is not XYZ, and 3D triggers only when it is.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class Trackable : MonoBehaviour
{
    /// <summary>
    /// Keeps values saved under the old field name "_number".
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("_number")]
    private int number;
    public int Number
    {
        get
        {
            return number;
        }
        set
        {
            number = value;
        }
    }

    void Awake()
    {
		var srenderer = gameObject.GetComponent<SpriteRenderer>();
        if (srenderer != null)
            srenderer.enabled = false;
        var meshRender = gameObject.GetComponent<MeshRenderer>();
        if (meshRender != null)
            meshRender.enabled = false;

        AutoParseNumber();
    }

    private void AutoParseNumber()
    {
        // A Number of 999 returns at once; only a Number of 0 is replaced from the name.
        if (Number == 999)
            return;

        if (Number == 0)
        {
            // "Target (3)" splits into "Target " and "3)", then into "3" and "", giving 3. "Target
            // (Clone)" and "Target (3) (Clone)" stay 0. A non-numeric part such as "(a)" makes
            // int.Parse throw FormatException.
            int num = 0;
            var nameSplit = gameObject.name.Split('(');
            if (nameSplit.Length == 2)
            {
                var nameSplit2 = nameSplit[1].Split(')');
                if (nameSplit2.Length == 2 && !nameSplit2[0].Equals("Clone"))
                {
                    num = int.Parse(nameSplit2[0]);
                }
            }
            Number = num;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Player"))
        {
            if (SubmarineGameManager.Instance != null)
            {
                if (SubmarineGameManager.Instance.AxisType != AxisType.XYZ)
                {
                    // The result of CheckIfNextTarget only decides whether the sound plays.
                    if (SubmarineGameManager.Instance.CheckIfNextTarget(number))
                    {
                        AudioManager.Instance.PlaySound("win");
                    }
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Player"))
        {
            if (SubmarineGameManager.Instance != null)
            {
                if (SubmarineGameManager.Instance.AxisType == AxisType.XYZ)
                {
                    if (SubmarineGameManager.Instance.CheckIfNextTarget(number))
                    {
                        AudioManager.Instance.PlaySound("win");
                    }
                }
            }
        }
    }
}
