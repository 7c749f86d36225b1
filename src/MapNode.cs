/*
 * Holds one map cell's block, wall and food, keyed by an integer. DestoryNode releases each
 * occupant through its own call only if its Code matches this number and its pool instance
 * survives, then clears every reference.
 */
using UnityEngine;
using DG.Tweening;
using SnakeBalls;

public class MapNode
{
    public Block _block;
    public Bar _wall;
    public BallItem _food;
    public int nodeName;
    public MapNode(int name)
    {
        nodeName = name;
    }
    public void DestoryNode()
    {
        // The block's running sequence is killed without completing, before the block itself is
        // killed.
        if (_block!=null&& _block.CurrentSeq != null)
        {
            _block.CurrentSeq.Kill(false);
        }
        // An occupant whose Code names another node is only dropped from this node, not released.
        if ((_block != null) && (_block.Code == nodeName) && (!this._block.PoolInstanceIsDestroyed))
        {
            _block.Kill(true);
        }
        _block = null;
        if ((_wall != null) && (_wall.Code == nodeName) && (!this._wall.PoolInstanceIsDestroyed))
        {
            _wall.ReStore();
        }
        _wall = null;
        if ((_food != null) && (_food.Code == nodeName) && (!this._food.PoolInstanceIsDestroyed))
        {
            _food.Hit();
        }
        _food = null;
    }
}
