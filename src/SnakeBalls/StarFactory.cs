using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Pool of the stars shown on fury blocks.
    /// </summary>
    [AddComponentMenu("SnakeBalls/StarFactory")]
    public class StarFactory : UniPool.Pool<Star>
    {
        private static StarFactory instance;
        public static StarFactory Instance
        {
            get { return instance; }
        }

        public Star CreateStar()
        {
            return CreatePoolInstance();
        }

        /// <summary>
        /// Only the first instance keeps itself and builds the pool.
        /// </summary>
        protected override void Awake()
        {
            if (instance == null)
            {
                instance = this;
                base.Awake();
            }
            else
            {
                Debug.LogWarning("A singleton can only be instantiated once!");
                Object.Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
