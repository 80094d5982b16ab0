using System;
using System.Globalization;
using UnityEngine;

namespace AdaptivityCore.AdaptivityCore.Persistence
{
    /// <summary>
    /// An event a game logs into its estimation session (e.g. "lifeLost", "dartShot"), with the
    /// player's and the target's position. Its time is when it was created, or when its positions
    /// were logged with updateTime.
    /// </summary>
    [Serializable]
    public class AdditionalDataRecord
    {
        [SerializeField] private string createdAt = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        [SerializeField] private string specialDataDescriptor;
        [SerializeField] private int specialData;
        [SerializeField] private float playerPositionX;
        [SerializeField] private float playerPositionY;
        [SerializeField] private float playerPositionZ;
        [SerializeField] private float targetPositionX;
        [SerializeField] private float targetPositionY;
        [SerializeField] private float targetPositionZ;

        public string SpecialDataDescriptor { get => specialDataDescriptor; set => specialDataDescriptor = value; }
        public int SpecialData { get => specialData; set => specialData = value; }
        public float PlayerPositionX { get => playerPositionX; set => playerPositionX = value; }
        public float PlayerPositionY { get => playerPositionY; set => playerPositionY = value; }
        public float PlayerPositionZ { get => playerPositionZ; set => playerPositionZ = value; }
        public float TargetPositionX { get => targetPositionX; set => targetPositionX = value; }
        public float TargetPositionY { get => targetPositionY; set => targetPositionY = value; }
        public float TargetPositionZ { get => targetPositionZ; set => targetPositionZ = value; }

        /// <summary>
        /// Stores both positions and returns this record, so it can be logged at once.
        /// </summary>
        /// <param name="updateTime">true stamps the record with the time of this call</param>
        public AdditionalDataRecord LogPositions(Vector3 playerPosition, Vector3 targetPosition, bool updateTime = false)
        {
            playerPositionX = playerPosition.x;
            playerPositionY = playerPosition.y;
            playerPositionZ = playerPosition.z;
            targetPositionX = targetPosition.x;
            targetPositionY = targetPosition.y;
            targetPositionZ = targetPosition.z;
            if (updateTime)
            {
                createdAt = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            }
            return this;
        }
    }
}
