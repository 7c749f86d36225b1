namespace SnakeBalls
{
    /// <summary>
    /// A pooled item spawned on the track: block, bar, food or bullet.
    /// </summary>
    public abstract class SpawnItem : UniPool.PoolInstance
    {
        /// <summary>
        /// How far the item reaches from its centre; zero for a point.
        /// </summary>
        protected virtual float Extent
        {
            get { return 0f; }
        }
    }
}
