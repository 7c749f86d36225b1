/*
 * Singleton component, created on first access, that broadcasts BOMB_BLOCK_TRIGGERED through
 * MessageHandler when BombBlockTriggered is called. Init and Start do nothing.
 */
using Scripts.Core.Message;
using UnityEngine;

public class SkillManager : MonoBehaviour
{
    private static SkillManager _instance = null;

    private SkillManager()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    public void Init()
    {
    }

    #region Singleton

    private void Awake()
    {
        _instance = this;
    }

    public static SkillManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Creating the host GameObject runs Awake, which stores this same component in
                // _instance.
                _instance = new GameObject("SkillManager").AddComponent<SkillManager>();
            }

            return _instance;
        }
    }

    #endregion

    public void BombBlockTriggered()
    {
        MessageHandler.Instance.notify(Messages.BOMB_BLOCK_TRIGGERED);
    }
}
