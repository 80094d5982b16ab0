using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Debug view of the adaptivity process on the Graph prefab: the difficulties of the current item
/// pool as a text histogram, the number of items in each tenth of their range.
/// </summary>
public class GraphWindow : MonoBehaviour
{
    private const int Bars = 10;

    [SerializeField] private TextMeshProUGUI valuesText;

    /// <summary>
    /// Shows the given difficulties.
    /// </summary>
    public void UpdateGraph(List<float> values)
    {
        float min = values.Min(), max = values.Max();
        int[] counts = new int[Bars];
        foreach (float value in values)
        {
            counts[max > min ? Math.Min(Bars - 1, (int)((value - min) / (max - min) * Bars)) : 0]++;
        }
        valuesText.text = "Difficulties (" + values.Count + ") " + min.ToString("0.##", CultureInfo.InvariantCulture)
            + ".." + max.ToString("0.##", CultureInfo.InvariantCulture) + ": " + string.Join(" ", counts);
    }
}
