/*
 * UnityEvent with one int argument, serializable for Inspector wiring.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UnityIntEvent : UnityEvent<int>
{
}
