/*
 * Stores challenge progress in PlayerPrefs as JSON, converts it to and from a Hashtable with fixed
 * keys, builds group sequences, draws rewards and merges server-sent config. On save, Pack builds
 * the table, Serialize encodes it and SaveChallengeSystemStateInfoString writes it. On load, the
 * string is read, Deserialize decodes it and Unpack rebuilds the object, falling back to a fresh
 * state for group 1 whenever decoding or reading any field fails. Challenge parameters and reward
 * limits live in config helpers, and their anyChange flags decide whether
 * SyncServerChallengeConfig saves them.
 */
using System.Collections;
using System.Linq;
using UnityEngine;


public static class ChallengeHelper
{
    public static string LoadChallengeSystemStateInfoString()
    {
        // The key matches the save method below, and an empty string comes back when nothing was
        // stored yet.
        string challengeSystemStateInfoString = PlayerPrefs.GetString("ChallengeSystemStateInfo", string.Empty);
        return challengeSystemStateInfoString;
    }

    public static void SaveChallengeSystemStateInfoString(string challengeSystemStateInfoString)
    {
        PlayerPrefs.SetString("ChallengeSystemStateInfo", challengeSystemStateInfoString);
    }

    public static string SerializeChallengeSystemPersistentInfo(ChallengeSystemPersistentInfo challengeSystemPersistentInfo)
    {
        var localStateHashTable = PackChallengeSystemPersistentInfo(challengeSystemPersistentInfo);

        string localStateStr = JSON.JsonEncode(localStateHashTable);
        return localStateStr;
    }

    public static Hashtable PackChallengeSystemPersistentInfo(ChallengeSystemPersistentInfo challengeSystemPersistentInfo)
    {
        Hashtable packHashTable = new Hashtable();

        // These keys must match the ones read in UnpackChallengeSystemPersistentInfo; renaming one
        // on either side makes loading fall back to the default state.
        packHashTable.Add("id", challengeSystemPersistentInfo.currentGroupId);

        var challengeSequenceArrayList = new ArrayList();
        // The int sequence is copied into an ArrayList, the type Unpack reads back under
        // "sequence".
        challengeSequenceArrayList.AddRange(challengeSystemPersistentInfo.currentChallengeSequence);
        packHashTable.Add("sequence", challengeSequenceArrayList);

        packHashTable.Add("sequence_idx", challengeSystemPersistentInfo.currentChallengeIndex);

        packHashTable.Add("order_id", challengeSystemPersistentInfo.currentChallengePersistentInfo.orderId);
        packHashTable.Add("progress", challengeSystemPersistentInfo.currentChallengePersistentInfo.progress);
        // The enum is stored as its int value and cast back on load.
        packHashTable.Add("state", (int)(challengeSystemPersistentInfo.currentChallengePersistentInfo.challengeState));

        var customInfoHashTable = new Hashtable();
        // customInfo stays a single string nested under "_custom_field" rather than being merged
        // into this table.
        customInfoHashTable.Add("_custom_field", challengeSystemPersistentInfo.currentChallengePersistentInfo.customInfo);
        packHashTable.Add("custom_info", customInfoHashTable);

        return packHashTable;
    }

    public static ChallengeSystemPersistentInfo DeserializeChallengeSystemPersistentInfo(string json)
    {
        Hashtable packHashTable = null;
        // A decode error is logged and leaves the table null, which Unpack turns into the default
        // state.
        try
        {
            packHashTable = JSON.JsonDecode(json) as Hashtable;
        }
        catch (System.Exception ex)
        {
            Debug.LogError("解析json出错");
            Debug.LogException(ex);
        }

        var challengeSystemPersistentInfo = UnpackChallengeSystemPersistentInfo(packHashTable);
        return challengeSystemPersistentInfo;
    }

    public static ChallengeSystemPersistentInfo UnpackChallengeSystemPersistentInfo(Hashtable challengeStateHashTable)
    {
        if (challengeStateHashTable == null)
        {
            return GetDefaultChallengeSystemPersistentInfo();
        }

        try
        {
            var challengeSystemPersistentInfo = new ChallengeSystemPersistentInfo();

            // Each (int) unboxing needs the decoder to yield boxed ints; any other boxed type
            // throws InvalidCastException and lands in the catch below.
            challengeSystemPersistentInfo.currentGroupId = (int)(challengeStateHashTable["id"]);
            var challengeSequenceArrayList = challengeStateHashTable["sequence"] as ArrayList;
            // Cast<int> also throws if an element is not a boxed int, and a missing "sequence"
            // gives a null list, which throws too; both are caught.
            challengeSystemPersistentInfo.currentChallengeSequence = challengeSequenceArrayList.Cast<int>().ToArray();
            challengeSystemPersistentInfo.currentChallengeIndex = (int)(challengeStateHashTable["sequence_idx"]);

            var customInfoHashTable = challengeStateHashTable["custom_info"] as Hashtable;
            challengeSystemPersistentInfo.currentChallengePersistentInfo = new ChallengePersistentInfo()
            {
                orderId = (int)(challengeStateHashTable["order_id"]),
                progress = (int)(challengeStateHashTable["progress"]),
                challengeState = (ChallengeState)((int)(challengeStateHashTable["state"])),
                customInfo = (string)(customInfoHashTable["_custom_field"])
            };

            return challengeSystemPersistentInfo;
        }
        catch (System.Exception ex)
        {
            Debug.LogErrorFormat("格式不正确");
            Debug.LogException(ex);

            return GetDefaultChallengeSystemPersistentInfo();
        }
    }


    private static ChallengeSystemPersistentInfo GetDefaultChallengeSystemPersistentInfo()
    {
        var challengeSystemPersistentInfo = new ChallengeSystemPersistentInfo();

        challengeSystemPersistentInfo.currentGroupId = 1;
        // A fresh state builds a new sequence, so for a random group each reset gives a new order.
        challengeSystemPersistentInfo.currentChallengeSequence = GenerateChallengeSequence(challengeSystemPersistentInfo.currentGroupId);
        challengeSystemPersistentInfo.currentChallengeIndex = 0;
        challengeSystemPersistentInfo.currentChallengePersistentInfo = new ChallengePersistentInfo()
        {
            orderId = 1,
            progress = 0,
            challengeState = ChallengeState.Init,
            customInfo = string.Empty
        };

        return challengeSystemPersistentInfo;
    }

    public static int[] GenerateChallengeSequence(int groupId)
    {
        ChallengeGroupConfigProto challengeGroupConfig = ChallengeGroupConfigHelper.GetConfigById(groupId);

        int[] challengeSequence = ArrayUtils.GetCopy(challengeGroupConfig.challengeSequence); // 一定要复制, 不能直接拿引用用
        // Shuffling works on the copy, so the config's own array keeps its order for later calls.
        if (challengeGroupConfig.isRandom)
        {
            ArrayUtils.Shuffle(challengeSequence);
        }

        return challengeSequence;
    }

    public static int GetNextGroupId(int groupId)
    {
        ChallengeGroupConfigProto[] challengeGroupConfigs = ChallengeGroupConfigHelper.GetConfigs();
        for (int i = 0; i < challengeGroupConfigs.Length; i++)
        {
            if (challengeGroupConfigs[i].groupId == groupId)
            {
                // The last group maps to itself: with groups [1, 2, 3], id 2 gives 3 and id 3
                // gives 3.
                int nextIdx = Mathf.Min(challengeGroupConfigs.Length - 1, i + 1);
                return challengeGroupConfigs[nextIdx].groupId;
            }
        }
        return 0; // 错误情况: 传入错误的groupId
    }

    public static int GetRandomReward()
    {
        ChallengeSettingsConfigProto[] challengeSettingsConfigs = ChallengeSettingsConfigHelper.GetConfigs();
        // Only the first settings entry is used, so the settings list must be non-empty.
        ChallengeSettingsConfigProto challengeSettingConfig = challengeSettingsConfigs[0];

        int lowerLimit = challengeSettingConfig.rewardLowerLimit;
        int upperLimit = challengeSettingConfig.rewardUpperLimit;

        // Random.Next excludes its upper bound, so the +1 makes rewardUpperLimit reachable: limits
        // 10 and 20 give values 10 through 20. Next throws if upperLimit + 1 is below lowerLimit.
        int rewardValue = RandomUtils.random.Next(lowerLimit, upperLimit + 1);
        return rewardValue;
    }

    /// <summary>
    /// Applies the server's "achievement" list and reward limits onto local config objects. Each
    /// changed object and its helper are marked with anyChange, and a helper is saved only when its
    /// flag is set.
    /// </summary>
    public static void SyncServerChallengeConfig(Hashtable config)
    {
        ArrayList achievement = config["achievement"] as ArrayList;
        for (int i = 0; i < achievement.Count; i++)
        {
            Hashtable achieveConfigHashTable = achievement[i] as Hashtable;
            int achieveConfigId = (int)achieveConfigHashTable["id"];
            int achieveConfigType = (int)achieveConfigHashTable["type"];
            ArrayList achieveConfigParams = achieveConfigHashTable["params"] as ArrayList;
            // Missing params become empty strings, so params ["5"] sets param1 to "5" and clears
            // param2 and param3.
            string achieveConfigParam1 = achieveConfigParams.Count > 0 ? (string)achieveConfigParams[0] : string.Empty;
            string achieveConfigParam2 = achieveConfigParams.Count > 1 ? (string)achieveConfigParams[1] : string.Empty;
            string achieveConfigParam3 = achieveConfigParams.Count > 2 ? (string)achieveConfigParams[2] : string.Empty;

            var challengeConfig = ChallengeConfigHelper.GetConfigById(achieveConfigId);
            if (challengeConfig == null)
            {
                // Ids with no local config are skipped, not added.
                continue;
            }

            if (challengeConfig.challengeType != achieveConfigType)
            {
                challengeConfig.challengeType = achieveConfigType;
                challengeConfig.anyChange = true;
            }
            if (challengeConfig.param1 != achieveConfigParam1)
            {
                challengeConfig.param1 = achieveConfigParam1;
                challengeConfig.anyChange = true;
            }
            if (challengeConfig.param2 != achieveConfigParam2)
            {
                challengeConfig.param2 = achieveConfigParam2;
                challengeConfig.anyChange = true;
            }
            if (challengeConfig.param3 != achieveConfigParam3)
            {
                challengeConfig.param3 = achieveConfigParam3;
                challengeConfig.anyChange = true;
            }

            if (challengeConfig.anyChange)
            {
                ChallengeConfigHelper.anyChange = true;
            }
        }
        // The helper's static flag is checked here, so a flag already set before this call also
        // triggers a save.
        if (ChallengeConfigHelper.anyChange)
        {
            ChallengeConfigHelper.SaveConfig();
        }


        // Both limits must be present as boxed ints, or the cast throws out of this method after
        // the challenge configs were already saved.
        int rewardLowerLimit = (int)config["rewardLowerLimit"];
        int rewardUpperLimit = (int)config["rewardUpperLimit"];

        var challengeSettingsConfigs = ChallengeSettingsConfigHelper.GetConfigs();
        var challengeSettingsConfig = challengeSettingsConfigs[0];

        if (challengeSettingsConfig.rewardLowerLimit != rewardLowerLimit)
        {
            challengeSettingsConfig.rewardLowerLimit = rewardLowerLimit;
            challengeSettingsConfig.anyChange = true;
        }
        if (challengeSettingsConfig.rewardUpperLimit != rewardUpperLimit)
        {
            challengeSettingsConfig.rewardUpperLimit = rewardUpperLimit;
            challengeSettingsConfig.anyChange = true;
        }

        if (challengeSettingsConfig.anyChange)
        {
            ChallengeSettingsConfigHelper.anyChange = true;
        }
        if (ChallengeSettingsConfigHelper.anyChange)
        {
            ChallengeSettingsConfigHelper.SaveConfig();
        }
    }
}
