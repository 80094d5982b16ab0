using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Serializable so Unity can store and show this float event's listeners in the Inspector.
/// </summary>
[Serializable]
/// <summary>
/// Event to pass floating value.
/// </summary>
public class UnityFloatEvent : UnityEvent<float>
{
}
