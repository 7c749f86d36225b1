/*
 * Maps each challenge type to a creator that builds the matching ChallengeBase subclass and
 * initialises it from config and saved info. CreateChallenge looks up the config by id, casts its
 * integer type to ChallengeType and invokes the registered creator.
 */
using System;
using System.Collections.Generic;

public static class ChallengeFactory
{
    /// <summary>
    /// This is filled once in the static constructor and only read afterwards; ten types are
    /// registered.
    /// </summary>
    private static readonly Dictionary<ChallengeType, Func<ChallengeConfigProto, ChallengePersistentInfo, ChallengeBase>> challengeCreatorDictionary;

    static ChallengeFactory()
    {
        var dict = new Dictionary<ChallengeType, Func<ChallengeConfigProto, ChallengePersistentInfo, ChallengeBase>>();

        // Dictionary.Add throws on a duplicate key, so a type registered twice fails the static
        // constructor.
        dict.Add(ChallengeType.CompleteGame, CreateChallenge<CompleteGameChallenge>);
        dict.Add(ChallengeType.BreakCube, CreateChallenge<BreakCubeChallenge>);
        dict.Add(ChallengeType.ReachSnakeLength, CreateChallenge<ReachSnakeLengthChallenge>);
        dict.Add(ChallengeType.EatFood, CreateChallenge<EatFoodChallenge>);
        dict.Add(ChallengeType.LiveTime, CreateChallenge<LiveTimeChallenge>);
        dict.Add(ChallengeType.GetScore, CreateChallenge<GetScoreChallenge>);
        dict.Add(ChallengeType.GetScoreInInvincible, CreateChallenge<GetScoreInInvincibleChallenge>);
        dict.Add(ChallengeType.DieInStarCube, CreateChallenge<DieInStarCubeChallenge>);
        dict.Add(ChallengeType.GetScoreNoStarCubeBroken, CreateChallenge<GetScoreNoStarCubeBrokenChallenge>);
        dict.Add(ChallengeType.GetInvincible, CreateChallenge<GetInvincibleChallenge>);

        challengeCreatorDictionary = dict;
    }

    public static ChallengeBase CreateChallenge(int challengeId, ChallengePersistentInfo challengePersistentInfo)
    {
        // An unknown id gives null, as an unregistered type does.
        ChallengeConfigProto challengeConfig = ChallengeConfigHelper.GetConfigById(challengeId);
        if (challengeConfig == null)
        {
            return null;
        }
        // A config type value with no registered creator, including an int not defined in the
        // enum, falls to the null branch.
        ChallengeType challengeType = (ChallengeType)(challengeConfig.challengeType);
        if (challengeCreatorDictionary.ContainsKey(challengeType))
        {
            var challengeCreator = challengeCreatorDictionary[challengeType];
            ChallengeBase challenge = challengeCreator.Invoke(challengeConfig, challengePersistentInfo);
            return challenge;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// A generic creator bound per type above. The new() constraint needs a parameterless
    /// constructor, and Init runs before the object is returned, so callers get it already
    /// restored.
    /// </summary>
    private static ChallengeBase CreateChallenge<T>(ChallengeConfigProto challengeConfig, ChallengePersistentInfo challengePersistentInfo) where T : ChallengeBase, new()
    {
        T challenge = new T();
        challenge.Init(challengeConfig, challengePersistentInfo);
        return challenge;
    }
}
