using AdaptivityCore;
using System;
using UnityEngine;

namespace Game_Modes.SubmarineGame.Adaptivity
{
    /// <summary>
    /// <para>This class is a subclass of <c>AdaptivityItem</c>.</para>
    /// <para>It represents the <c>Item</c> or <c>SubItem</c> in the CPT formulation.
    /// This class instance will be placed in the ADK regardless of being <c>Item</c> or <c>SubItem</c>.
    /// Will store information of the checkpoint item and reward value and its <c>PlayerPreferences</c> will be stored.</para>
    /// </summary>
    /// <seealso cref="AdaptivityCore.AdaptivityItem" />
    [Serializable]
    public class AdaptivityCheckpoint: AdaptivityItem
    {
        /// <summary>
        /// Serialized so position and radius persist with the item. From outside, they can only be
        /// read.
        /// </summary>
        [SerializeField]
        private float itemXCoord, itemYCoord, itemZCoord, sizeOfRadius;


        /// <summary>
        /// Initializes a new instance of <c>AdaptivityCheckpoint</c>.
        /// </summary>
        /// <param name="xCoord">The X coordinate.</param>
        /// <param name="yCoord">The Y coordinate.</param>
        /// <param name="zCoord">The Z coordinate.</param>
        /// <param name="radiusSize">Size of the radius of the checkpoint.</param>
        public AdaptivityCheckpoint(float xCoord, float yCoord, float zCoord, float radiusSize)
        {
            // Values are stored as given, with no range checks on coordinates or radius.
            this.itemXCoord = xCoord;
            this.itemYCoord = yCoord;
            this.itemZCoord = zCoord;
            this.sizeOfRadius = radiusSize;
        }

        /// <summary>
        /// There are no setters, so after construction only serialization can change the position
        /// and radius.
        /// </summary>
        public float ItemXCoord
        {
            get
            {
                return itemXCoord;
            }
        }
        public float ItemYCoord
        {
            get
            {
                return itemYCoord;
            }
        }
        public float ItemZCoord
        {
            get
            {
                return itemZCoord;
            }
        }
        public float SizeOfRadius
        {
            get
            {
                return sizeOfRadius;
            }
        }

    }
}
