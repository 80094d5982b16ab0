/*
 * Builds the play-area bounds in Awake. Four child walls are sized and placed around a square
 * whose side is the reference's X scale, and a fixed ring of stop-band prefabs is spawned under a
 * new "StopBands" object.
 */
using UnityEngine;

public class MapLimiter : MonoBehaviour
{
    [SerializeField]
    private Transform reference;

    [SerializeField]
    private GameObject stopBand;

    [SerializeField]
    private int bandNum = 12;

    /// <summary>
    /// Three bands per side of a square at ±15 and height 3.5, turned 90 degrees on the Z sides and
    /// 0 on the X sides; these coordinates ignore the reference scale.
    /// </summary>
    private (Vector3 pos, float rotateY)[] stopBandTrans =
    {
        (new Vector3(-10f, 3.5f, -15f), 90f),
        (new Vector3(0, 3.5f, -15f), 90f),
        (new Vector3(10f, 3.5f, -15f), 90f),
        (new Vector3(15f, 3.5f, -10f), 0f),
        (new Vector3(15f, 3.5f, 0f), 0f),
        (new Vector3(15f, 3.5f, 10f), 0f),
        (new Vector3(10f, 3.5f, 15f), 90f),
        (new Vector3(0, 3.5f, 15f), 90f),
        (new Vector3(-10f, 3.5f, 15f), 90f),
        (new Vector3(-15f, 3.5f, 10f), 0f),
        (new Vector3(-15f, 3.5f, 0f), 0f),
        (new Vector3(-15f, 3.5f, -10f), 0f)
    };

    private GameObject stopBands;

    private void Awake()
    {
        // Each wall spans the side plus 5, 100 high and 1 deep; with a side of 30, walls are 35
        // wide and sit 15.5 from the centre, just outside the edge.
        transform.GetChild(0).localScale = new Vector3(reference.localScale.x + 5, 100, 1);
        transform.GetChild(1).localScale = new Vector3(reference.localScale.x + 5, 100, 1);
        transform.GetChild(2).localScale = new Vector3(reference.localScale.x + 5, 100, 1);
        transform.GetChild(3).localScale = new Vector3(reference.localScale.x + 5, 100, 1);

        transform.GetChild(0).localPosition = new Vector3(0, 0, reference.localScale.x / 2f + 0.5f);
        transform.GetChild(1).localPosition = new Vector3(0, 0, -reference.localScale.x / 2f - 0.5f);
        transform.GetChild(2).localPosition = new Vector3(reference.localScale.x / 2f + 0.5f, 0, 0);
        transform.GetChild(3).localPosition = new Vector3(-reference.localScale.x / 2f - 0.5f, 0, 0);

        stopBands = new GameObject("StopBands");

        // bandNum indexes the table above, so it must not exceed its 12 entries.
        for (int i = 0; i < bandNum; i++)
        {
            GameObject band = Instantiate(stopBand, stopBandTrans[i].pos, Quaternion.identity);
            band.transform.SetParent(stopBands.transform);
            band.transform.eulerAngles = new Vector3(0, stopBandTrans[i].rotateY, 0);
            band.name = "Stopband" + i;
        }
    }
}
