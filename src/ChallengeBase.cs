/*
 * Base for a challenge. It holds the config, the saved progress and the state, and gives
 * subclasses hooks for start, per-frame update, end and saving custom data. Init restores the
 * fields from persistent info and hands the decoded custom data to OnInit. Start moves the
 * challenge to Processing and may complete it at once, and UpdateProgress adds to progress and
 * completes the challenge when progress reaches target. PickUpReward reports a random reward and
 * marks the challenge Rewarded. Each state change is announced through MessageHandler with the
 * challenge id.
 */
using Scripts.Core.Message;
using System.Collections;


public abstract class ChallengeBase
{
    public ChallengeConfigProto challengeConfig;

    public int orderId;
    public int progress;
    public int target;
    public string description;

    public ChallengeState challengeState;

    protected abstract void OnInit(ChallengeConfigProto challengeConfig, Hashtable customInfoHashTable);


    public void Init(ChallengeConfigProto challengeConfig, ChallengePersistentInfo challengePersistentInfo)
    {
        this.challengeConfig = challengeConfig;

        orderId = challengePersistentInfo.orderId;
        progress = challengePersistentInfo.progress;
        challengeState = challengePersistentInfo.challengeState;

        // If the decoded value is not a Hashtable, the as-cast gives null and OnInit receives
        // null.
        Hashtable customInfoHashTable = JSON.JsonDecode(challengePersistentInfo.customInfo) as Hashtable;
        try
        {
            OnInit(challengeConfig, customInfoHashTable);
        }
        catch // challengePersistentInfo.customInfo比较弱智,可能会造成强制转换失效反序列化customInfoHashTable失败的情况
        {
            // The retry passes null, so a subclass that throws while reading the table is
            // initialised again without custom data; OnInit must therefore tolerate being called
            // twice.
            OnInit(challengeConfig, null);
        }
    }

    public void Start()
    {
        challengeState = ChallengeState.Processing;
        // OnStart runs before the start message and before the completion check, so a subclass can
        // set up what that check reads.
        OnStart();
        MessageHandler.Instance.notify(Messages.CHALLENGE_START, challengeConfig.challengeId);

        if (progress >= target) // 针对的情境为:挑战开始前就已经满足了挑战完成的条件
        {
            NotifyComplete();
        }
    }

    public void Update(float deltaTime)
    {
        // Only a Processing challenge gets OnUpdate; every other state is skipped.
        if (challengeState == ChallengeState.Processing)
        {
            OnUpdate(deltaTime);
        }
    }

    public void PickUpReward()
    {
        // The value is drawn between the configured limits, and the same value goes to the network
        // report and the reward message.
        int rewardValue = ChallengeHelper.GetRandomReward();
        Network.Instance.ReportAchieveComplete(rewardValue, Network.AchieveCompleteCallback);

        challengeState = ChallengeState.Rewarded;
        MessageHandler.Instance.notify(Messages.CHALLENGE_REWARD, challengeConfig.challengeId, rewardValue);
    }

    public void Release()
    {
        // A completed challenge already had OnEnd called by NotifyComplete, so OnEnd runs here
        // only for one still Processing and is not repeated.
        if (challengeState == ChallengeState.Processing)
        {
            OnEnd();
        }
    }

    public string GetPersistentCustomInfo()
    {
        // Subclasses add keys in FillPersistentCustomInfo, and the encoded string is what Init
        // later decodes for OnInit.
        Hashtable customInfoHashTable = new Hashtable();
        FillPersistentCustomInfo(customInfoHashTable);
        return JSON.JsonEncode(customInfoHashTable);
    }

    protected virtual void FillPersistentCustomInfo(Hashtable customInfoHashTable)
    {
        // 供子类进行多态处理
    }


    protected virtual void OnStart()
    {
        // 供子类进行多态处理
    }

    protected virtual void OnUpdate(float deltaTime)
    {
        // 供子类进行多态处理
    }

    protected virtual void OnEnd()
    {
        // 供子类进行多态处理
    }

    protected void UpdateProgress(int change)
    {
        // The change may be zero or negative. For example, progress 4 with target 5 and a change
        // of 2 gives 6, which reaches target and completes.
        progress += change;
        MessageHandler.Instance.notify(Messages.CHALLENGE_UPDATE, challengeConfig.challengeId);

        if (progress >= target)
        {
            NotifyComplete();
        }
    }

    protected void NotifyComplete()
    {
        // The state is set to Completed before OnEnd, so the hook sees the final state before
        // completion is announced.
        challengeState = ChallengeState.Completed;
        OnEnd();
        MessageHandler.Instance.notify(Messages.CHALLENGE_COMPLETE, challengeConfig.challengeId);
    }
}
