using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

/// <summary>
/// Debug view of the adaptivity process on the Graph prefab: it lists the difficulties of the
/// current item pool as text.
/// </summary>
public class GraphWindow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI valuesText;

    /// <summary>
    /// Shows the given difficulties, in pool order.
    /// </summary>
    public void UpdateGraph(List<float> values)
    {
        valuesText.text = "Difficulties (" + values.Count + "): "
            + string.Join(" ", values.ConvertAll(v => v.ToString("0.##", CultureInfo.InvariantCulture)));
    }
}
