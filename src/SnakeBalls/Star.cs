using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// The star marker on a fury block; the block releases it when it dies.
    /// </summary>
    [AddComponentMenu("SnakeBalls/Star")]
    public class Star : UniPool.PoolInstance
    {
        public void SetPosition(Transform blockTransform)
        {
            transform.position = blockTransform.position;
        }
    }
}
