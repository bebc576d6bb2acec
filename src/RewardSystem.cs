/*
 * Decides which reward offers to show and keeps their progress in PlayerPrefs. GetRewards gathers
 * up to three offers (video, timed, character); GetUpdatedRewards gathers only the timed and
 * character ones. Each builder returns null when it has nothing to offer, and Add drops those
 * nulls. The timed builders share the reward and timedRewData fields. NextTimeReward reads
 * timedRewData.y, so a timed lookup must run first to load the row whose wait it schedules.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;
using Random = System.Random;
using UnityEngine.UI;

public class RewardSystem : MonoBehaviour
{
    [Header("Video Reward"), Tooltip("Number of games the unser has to complete in order to get a video reward")]
    public int videoRewardFrequency;
    [Tooltip("Number of coins won by the user when he finishes watching a video")]
    public int videoRewardCoins;
    [Space(10), Header("Timed Reward")]
    [Tooltip("X: Reward index, Y: Wait time (minutes), Z: Coin bottom limit, W: Coin top limit")]
    public List<Quaternion> timedRewardTable;
    /// <summary>
    /// Filled in Start from timedRewardTable. A later row with the same x replaces an earlier one,
    /// and looking up a key that no row supplies throws KeyNotFoundException.
    /// </summary>
    Dictionary<int, Quaternion> timedRewardDict;
    [Space(10), Header("Character Reward")]
    [Tooltip("If the player has less coins than this threshold, a message will appear showing how many more coins are needed to buy a character")]
    public int charThreshold;
    [Tooltip("Coin price for buying a character")]
    public int charPrice;
    [Space(10), Header("General")]
    public EconomySystem _economySystem;
    public bool showLogs;

    /// <summary>
    /// The timed row picked by the last successful lookup; NextTimeReward reads its y to set the
    /// next wait.
    /// </summary>
    Quaternion timedRewData;
    /// <summary>
    /// Loaded from TIMED_REWARD_COUNTER (default 1) on each timed lookup, and incremented and saved
    /// by NextTimeReward.
    /// </summary>
    int timedRewCount;
    Rewards reward;
    DateTime timedRewDate;
    void Start()
    {
        // With showLogs on, the counters are also overwritten: the video counter is set to 5 and
        // the next timed reward is set to now, so it is due at once.
        if (showLogs)
        {
            PlayerPrefs.SetInt("VIDEO_REWARD_COUNTER", 5);
            PlayerPrefs.SetString("TIMED_REWARD_NEXT_UPDATE", DateTime.Now.ToString("yyyyMMddHHmm"));
            PlayerPrefs.SetInt("ACTIVE_ADS", 1);
            Debug.Log("[RewardSystem] VIDEO_REWARD_COUNTER: " + PlayerPrefs.GetInt("VIDEO_REWARD_COUNTER"));
            Debug.Log("[RewardSystem] TIMED_REWARD_COUNTER: " + PlayerPrefs.GetInt("TIMED_REWARD_COUNTER", 1));
            Debug.Log("[RewardSystem] TIMED_REWARD_NEXT_UPDATE: " + PlayerPrefs.GetString("TIMED_REWARD_NEXT_UPDATE"));
        }

        timedRewardDict = new Dictionary<int, Quaternion>();
        foreach (Quaternion q in timedRewardTable)
        {
            Debug.Log("[RewardSystem] Row: " + q);
            timedRewardDict[(int)q.x] = q;
        }
    }

    /// <summary>
    /// The video counter is advanced once per call, because GetVideoReward persists its increment.
    /// </summary>
    public List<Rewards> GetRewards()
    {
        List<Rewards> rewardList = new List<Rewards>();
        Add(rewardList, GetVideoReward());
        Add(rewardList, GetTimedReward());
        Add(rewardList, GetCharacterReward());
        return rewardList;
    }

    /// <summary>
    /// Leaves out the video offer, so calling this does not advance the games-played counter.
    /// </summary>
    public List<Rewards> GetUpdatedRewards()
    {
        List<Rewards> rewardList = new List<Rewards>();
        Add(rewardList, GetTimedReward());
        Add(rewardList, GetCharacterReward());
        return rewardList;
    }

    /// <summary>
    /// Sets the next time a timed reward will be awarded
    /// </summary>
    public void NextTimeReward()
    {
        DateTime tempDate = DateTime.Now;
        // Minutes become seconds, e.g. y = 30 gives 1800. The date is saved with seconds, the
        // format GetTimedReward tries first.
        float toSec = timedRewData.y * 60;
        tempDate = tempDate.AddSeconds(toSec);
        timedRewCount++;

        PlayerPrefs.SetInt("TIMED_REWARD_COUNTER", timedRewCount);
        PlayerPrefs.SetString("TIMED_REWARD_NEXT_UPDATE", tempDate.ToString("yyyyMMddHHmmss"));
    }

    Rewards GetVideoReward()
    {
        Rewards reward = null;
        var _adsActivated = PlayerPrefs.GetInt("ACTIVE_ADS", 1);
        int _gamesPlayed = PlayerPrefs.GetInt("VIDEO_REWARD_COUNTER");
        // Example: with videoRewardFrequency = 3 and a stored count of 3, the count becomes 4 > 3,
        // so a video reward is given and the count resets to 0.
        _gamesPlayed++;
        if (_gamesPlayed > videoRewardFrequency)
        {
            reward = new Rewards();
            reward.type = Rewards.TYPE.VIDEO;
            reward.coins = videoRewardCoins;
            _gamesPlayed = 0;
        }
        else if(_adsActivated == 1)
        {
            reward = new Rewards();
            reward.type = Rewards.TYPE.PURCHASE;
            reward.coins = 0;
        }
        // Written back on every call, so each call counts as one finished game.
        PlayerPrefs.SetInt("VIDEO_REWARD_COUNTER", _gamesPlayed);
        return reward;
    }

    Rewards GetTimedReward()
    {
        reward = null;
        timedRewCount = PlayerPrefs.GetInt("TIMED_REWARD_COUNTER",1);
        var _timedRewardDate = PlayerPrefs.GetString("TIMED_REWARD_NEXT_UPDATE");
        // Two formats are accepted: NextTimeReward writes the one with seconds, and Start's
        // showLogs block writes the one without.
        if (DateTime.TryParseExact(_timedRewardDate, "yyyyMMddHHmmss",CultureInfo.InvariantCulture, DateTimeStyles.None, out timedRewDate))
        {
            SetTimeReward();
        }
        else if (DateTime.TryParseExact(_timedRewardDate, "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out timedRewDate))
        {
            SetTimeReward();
        }
        else if (timedRewCount == 1)
        {
            reward = new Rewards();
            reward.type = Rewards.TYPE.TIMED;
            timedRewData = timedRewardDict[1];
            // Random.Range with int bounds excludes the max, so the +1 makes w reachable. For
            // example, z = 10 and w = 20 gives 10 to 20 inclusive.
            reward.coins = UnityEngine.Random.Range((int)timedRewData.z, (int)timedRewData.w + 1);
        }
        
        return reward;
    }

    void SetTimeReward()
    {
        if (DateTime.Now >= timedRewDate)
        {
            reward = new Rewards();
            reward.type = Rewards.TYPE.TIMED;
            // Counts past the table length keep using the key equal to the table's count. For
            // example, with 3 rows, a count of 5 reads key 3.
            if(timedRewCount <= timedRewardTable.Count)
            {
                timedRewData = timedRewardDict[timedRewCount];
            }
            else
            {
                timedRewData = timedRewardDict[timedRewardTable.Count];
            }
            reward.coins = UnityEngine.Random.Range((int)timedRewData.z, (int)timedRewData.w + 1);
        }
        else
        {
            reward = new Rewards();
            reward.type = Rewards.TYPE.TIMED;
            // A coin value of -1 marks a timed offer whose time has not come yet.
            reward.coins = -1;
        }
    }

    Rewards GetCharacterReward()
    {
        RewardCharacter reward = null;
        int _totalCoins = _economySystem.GetTotalCoins();
        // Example: charPrice = 500, charThreshold = 200 and 120 coins give coins = -380, the
        // shortfall as a negative. A total above the threshold but below the price gives null. If
        // the threshold is at or above the price, this branch takes precedence.
        if (_totalCoins <= charThreshold)
        {
            reward = new RewardCharacter();
            reward.type = Rewards.TYPE.CHARACTER;
            reward.coins = (charPrice - _totalCoins) * -1;
            reward.charPrice = charPrice;

        }
        else if (_totalCoins >= charPrice)
        {
            reward = new RewardCharacter();
            reward.type = Rewards.TYPE.CHARACTER;
            // Here coins carries the player's full balance, which is at least charPrice.
            reward.coins = _totalCoins;
            reward.charPrice = charPrice;
        }
        return reward;
    }

    void Add(List<Rewards> rewardList, Rewards reward)
    {
        if (reward != null)
        {
            rewardList.Add(reward);
        }
    }
}
