using System;
using UnityEngine;

namespace AdaptivityCore
{
    /// <summary>
    /// The last answered records and the last estimate of one ability of a profile, saved between
    /// sessions. The record array stays null until PersistenceAdaptivityManager or
    /// VallelioAdaptivityManager gives it its slots.
    /// </summary>
    [Serializable]
    public class ItemWindow
    {
        [SerializeField] private ChangeItemRecord[] changeItemRecords;
        [SerializeField] private AbilityType abilityType;
        [SerializeField] private float currentAbility;

        public ChangeItemRecord[] ChangeItemRecords { get => changeItemRecords; set => changeItemRecords = value; }
        public AbilityType AbilityType { get => abilityType; set => abilityType = value; }
        public float CurrentAbility { get => currentAbility; set => currentAbility = value; }
    }
}
