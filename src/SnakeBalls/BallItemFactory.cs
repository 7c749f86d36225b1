/*
 * Pool-backed singleton that hands out food items named Food(Clone), parented under ballItemsRoot.
 */
using Scripts.Utils;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/BallItemFactory")]
    public class BallItemFactory : UniPool.Pool<BallItem>
    {
        public Transform ballItemsRoot;
        public Mesh[] meshes;
        public Material[] materials;
        static BallItemFactory instance = null;

        public static BallItemFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Creates the ball item.
        /// </summary>
        /// <returns>The ball item.</returns>
        public BallItem CreateBallItem()
        {
            BallItem ballItem = CreatePoolInstance();

            int ra = Random.Range(1, 6);

            ballItem.name = "Food(Clone)";

            // Passing worldPositionStays false keeps the local transform values relative to
            // ballItemsRoot.
            ballItem.transform.SetParent(ballItemsRoot, false);


            return ballItem;
        }


        protected override void Awake()
        {
            // A duplicate factory destroys its GameObject without running base.Awake, leaving the
            // first instance and its pool in charge.
            if (instance == null)
            {
                instance = this;
                base.Awake();
            }
            else
            {
                Debug.LogWarning("A singleton can only be instantiated once!");
                Destroy(this.gameObject);
            }
        }

        void OnDestroy()
        {
            // Only the registered instance clears the static reference.
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
