/*
 * Pool-backed singleton that hands out snake balls parented under ballsRoot.
 */
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/BallFactory")]
    public class BallFactory : UniPool.Pool<Ball>
    {
        public Transform ballsRoot;

        static BallFactory instance = null;

        public static BallFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Creates the ball.
        /// </summary>
        /// <returns>The ball.</returns>
        public Ball CreateBall()
        {
            Ball ball = CreatePoolInstance();

            // Passing worldPositionStays false keeps the ball's local position, rotation and scale
            // relative to ballsRoot.
            ball.transform.SetParent(ballsRoot, false);

            return ball;
        }

        protected override void Awake()
        {
            // A second factory destroys its own GameObject and skips base.Awake, so only the first
            // one sets up the pool.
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
            // Only the registered instance clears the reference, so destroying a duplicate leaves
            // the first in place.
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
