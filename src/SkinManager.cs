/*
 * Loads the skin catalog from two space-separated text tables. It then restores from PlayerPrefs
 * the owned skins, the skins already viewed, the selected skin and the video count for each skin.
 * Init must run first, since every later query scans the catalog, and LoadSkinConfigs loads the
 * catalog before anything that looks ids up in it. A skin becomes owned through AddSkin, either
 * directly or when its watched-video count reaches its required total, and each change is saved at
 * once. GetRandomSkin draws an unowned skin in two steps: first a weighted choice of type, then an
 * even choice within that type.
 */
using Scripts.Core.Message;
using Scripts.Utils;
using System.Collections.Generic;
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class SkinManager : MonoBehaviour
{
    private static SkinManager _instance = null;

    public Texture[] skins;

    private int _currentSkin;
    private int _currentLotterySkin;
    private int _currentVideoSkinId = -1;

    /// <summary>
    /// Owned skins, holding catalog objects from GetSkinById. A saved id that is not in the table
    /// adds a null entry.
    /// </summary>
    private List<Skin> _currentSkins = new List<Skin>();
    /// <summary>
    /// Ids the player has viewed. IsNewSkin is true for any id not in this list.
    /// </summary>
    private List<int> _clickedSkins = new List<int>();
    /// <summary>
    /// One entry per catalog skin, built by LoadWatchVideoTime.
    /// </summary>
    private List<SkinWatchVideoInfo> _skinWatchInfo = new List<SkinWatchVideoInfo>();

    private int _selectedSkinId = 1;

    /// <summary>
    /// Catalog size, compared against the owned count by HasAvaliableSkin.
    /// </summary>
    private int _totalSkinCount;
    private int _newSkinId;

    public bool IsSpeedUp;

    public int CurrentVideoSkinId
    {
        get => _currentVideoSkinId;
        set => _currentVideoSkinId = value;
    }

    public int CurrentLotterySkin
    {
        get => _currentLotterySkin;
        set => _currentLotterySkin = value;
    }

    public int CurrentSkin
    {
        get => _currentSkin;
        set => _currentSkin = value;
    }

    public int NewSkinId
    {
        get => _newSkinId;
        set => _newSkinId = value;
    }

    // Use this for initialization
    void Start()
    {
        // Paired with the removal in OnDestroy, so the handler is unregistered when the component
        // goes away.
        MessageHandler.Instance.addListener(Messages.SKIN_CHANGED, SkinChanged);
    }

    private void OnDestroy()
    {
        MessageHandler.Instance.removeListener(Messages.SKIN_CHANGED, SkinChanged);
    }


    #region Singleton

    private void Awake()
    {
        _instance = this;
    }

    public static SkinManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("SkinManager").AddComponent<SkinManager>();
            }

            return _instance;
        }
    }

    #endregion

    private List<SkinType> _skinTypes = new List<SkinType>();
    private List<Skin> _skins = new List<Skin>();

    private SkinManager()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public List<SkinType> SkinTypes
    {
        get => _skinTypes;
        set => _skinTypes = value;
    }

    public List<Skin> Skins
    {
        get => _skins;
        set => _skins = value;
    }

    public int SelectedSkinId
    {
        get => _selectedSkinId;
        set => _selectedSkinId = value;
    }


    public void Init()
    {
        LoadSkinConfigs();
    }

    public void LoadSkinConfigs()
    {
        // Types and skins load first because LoadCurrentSkins and LoadWatchVideoTime resolve ids
        // against _skins.
        LoadSkinTypes();
        LoadSkins();
        LoadCurrentSkins();
        LoadClickedSkins();
        LoadWatchVideoTime();

    }

    public void SaveSkins()
    {
        // Ids are written in list order, joined by commas with no trailing comma. Skins 1, 4 and 7
        // become "1,4,7".
        string skinIds = "";
        for (int i = 0; i < _currentSkins.Count; i++)
        {
            skinIds += _currentSkins[i].id;
            if (i != _currentSkins.Count - 1)
                skinIds += ",";
        }

        PlayerPrefs.SetString("CurrentSkins", skinIds);
    }

    public void SaveClickedSkins()
    {
        string skinIds = "";
        for (int i = 0; i < _clickedSkins.Count; i++)
        {
            skinIds += _clickedSkins[i];
            if (i != _clickedSkins.Count - 1)
                skinIds += ",";
        }

        PlayerPrefs.SetString("ClickedSkins", skinIds);
    }

    public List<Skin> GetSkinsByType(int skinType)
    {
        List<Skin> skins = new List<Skin>();
        for (int i = 0; i < _skins.Count; i++)
        {
            if (_skins[i].typeid == skinType)
            {
                skins.Add(_skins[i]);
            }
        }

        return skins;
    }

    private void LoadCurrentSkins()
    {
        // The default "1" means a new player owns skin 1. int.Parse throws on any token that is
        // not a number.
        string skinIds = PlayerPrefs.GetString("CurrentSkins", "1");
        string[] idArray = skinIds.Split(',');
        for (int i = 0; i < idArray.Length; i++)
        {
            Skin skin = GetSkinById(int.Parse(idArray[i]));
            _currentSkins.Add(skin);
        }

        _selectedSkinId = PlayerPrefs.GetInt("SelectedSkin", 1);
    }

    private void LoadClickedSkins()
    {
        // The default "1" marks skin 1 as already viewed, so it does not count as new.
        string skinIds = PlayerPrefs.GetString("ClickedSkins", "1");
        string[] idArray = skinIds.Split(',');
        for (int i = 0; i < idArray.Length; i++)
        {
            int skinId = int.Parse(idArray[i]);
            _clickedSkins.Add(skinId);
        }
    }

    public bool HasThisSkin(int skinId)
    {
        for (int i = 0; i < _currentSkins.Count; i++)
        {
            if (_currentSkins[i].id == skinId)
            {
                return true;
            }
        }

        return false;
    }

    private void LoadSkinTypes()
    {
        _skinTypes.Clear();
        string[] lines = null;
        try
        {
            string content = FileReader.ReadFile("/Tables/skin_level.txt");
            lines = content.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
        catch (Exception)
        {
            Debug.LogWarning("Read file fail" + "/Tables/skin_level.txt");
        }

        // Each line holds "id name" separated by a single space.
        for (int i = 0; i < lines.Length; i++)
        {
            string[] words = lines[i].Split(' ');
            SkinType type = new SkinType();
            type.id = int.Parse(words[0]);
            type.name = words[1];
            _skinTypes.Add(type);
        }
    }

    private void LoadSkins()
    {
        _skins.Clear();
        string[] lines = null;
        try
        {
            string content = FileReader.ReadFile("/Tables/skin.txt");
            lines = content.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
        catch (Exception)
        {
            Debug.LogWarning("Read file fail" + "/Tables/skin.txt");
        }

        for (int i = 0; i < lines.Length; i++)
        {
            // Row layout: id, name, typeId, skinClass, textureIndex, videoTime, then the start RGB
            // for PURE and GRADUAL skins and the end RGB for GRADUAL skins.
            string[] words = lines[i].Split(' ');
            Skin skin = new Skin();
            skin.id = int.Parse(words[0]);
            skin.name = words[1];
            skin.typeid = int.Parse(words[2]);
            skin.skinClass = (SkinClass) int.Parse(words[3]);
            skin.textureIndex = int.Parse(words[4]);
            skin.videoTime = int.Parse(words[5]);
            if (skin.skinClass == SkinClass.PURE || skin.skinClass == SkinClass.GRADUAL)
            {
                // Each 0–255 component is divided by 255f, so 0, 128 and 255 become 0, about 0.502
                // and 1. Only r, g and b are set, so alpha keeps the default of 0.
                skin.startColor.r = int.Parse(words[6]) / 255f;
                skin.startColor.g = int.Parse(words[7]) / 255f;
                skin.startColor.b = int.Parse(words[8]) / 255f;
            }

            if (skin.skinClass == SkinClass.GRADUAL)
            {
                skin.endColor.r = int.Parse(words[9]) / 255f;
                skin.endColor.g = int.Parse(words[10]) / 255f;
                skin.endColor.b = int.Parse(words[11]) / 255f;
            }

            _skins.Add(skin);
        }

        _totalSkinCount = _skins.Count;
    }

    private void SkinChanged(params object[] objs)
    {
        // Expects exactly one argument, the new skin id. Any other argument count is ignored.
        if (objs == null || objs.Length != 1)
        {
            return;
        }

        // Going through ToString lets an int or a numeric string both parse.
        int skinId = int.Parse(objs[0].ToString());
        Instance.SelectedSkinId = skinId;
        PlayerPrefs.SetInt("SelectedSkin", Instance.SelectedSkinId);
    }

    public Skin GetSkinById(int id)
    {
        // Linear search that returns null when the id is not in the catalog.
        for (int i = 0; i < _skins.Count; i++)
        {
            if (_skins[i].id == id)
            {
                return _skins[i];
            }
        }

        return null;
    }

    public void SetCurrentSkins(List<Skin> skins)
    {
        // Replaces the list reference without saving. SaveSkins must be called to keep the change.
        _currentSkins = skins;
    }

    public List<Skin> GetCurrentSkins()
    {
        return _currentSkins;
    }
    
    public List<Skin> GetAllSkins()
    {
        return _skins;
    }

    public void AddSkin(int id)
    {
        // A repeated id is ignored, so each id is owned and saved once.
        if (HasThisSkin(id))
        {
            return;
        }

        Skin skin = GetSkinById(id);
        _currentSkins.Add(skin);
        SaveSkins();

        // SKIN_UPDATED is sent only after the new list has been saved.
        MessageHandler.Instance.notify(Messages.SKIN_UPDATED);
    }

    public void AddClickedSkin(int skinId)
    {
        // Only unseen ids are added, but the list is saved either way.
        if (Instance.IsNewSkin(skinId))
        {
            _clickedSkins.Add(skinId);
        }

        SaveClickedSkins();
    }

    public bool IsSkinNew(int skinId)
    {
        return false;
    }

    public void SetSkinNew(int skinId)
    {
    }

    public bool IsSkinLocked()
    {
        return false;
    }

    public bool IsSkinSecleted(int skinId)
    {
        return skinId == Instance.SelectedSkinId;
    }

    public int GetActiveSkinByType(int typeId)
    {
        List<Skin> skins = GetSkinsByType(typeId);
        int count = 0;
        for (int i = 0; i < skins.Count; i++)
        {
            if (HasThisSkin(skins[i].id))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Unowned skins of the type, in catalog order. GetSkinIdByRandomIndex indexes this same order.
    /// </summary>
    public List<Skin> GetAvaliableSkinByType(int typeId)
    {
        List<Skin> skins = GetSkinsByType(typeId);
        List<Skin> availableSkins = new List<Skin>();

        for (int i = 0; i < skins.Count; i++)
        {
            if (!HasThisSkin(skins[i].id))
            {
                availableSkins.Add(skins[i]);
            }
        }

        return availableSkins;
    }

    public int GetAvaliableSkinCountByType(int typeId)
    {
        List<Skin> skins = GetSkinsByType(typeId);
        int count = 0;
        for (int i = 0; i < skins.Count; i++)
        {
            if (!HasThisSkin(skins[i].id))
            {
                count++;
            }
        }

        return count;
    }

    public bool IsNewSkin(int skinId)
    {
        for (int i = 0; i < _clickedSkins.Count; i++)
        {
            if (_clickedSkins[i] == skinId)
            {
                return false;
            }
        }

        return true;
    }

    public bool HasAvaliableSkin()
    {
        // Compares counts only. With 12 catalog skins and 12 owned it returns false, meaning
        // nothing is left to draw.
        if (_currentSkins.Count >= _totalSkinCount)
        {
            return false;
        }

        return true;
    }

    public int GetSkinIdByRandomIndex(int type, int index)
    {
        List<Skin> availableSkins = GetAvaliableSkinByType(type);
        // index must be below GetAvaliableSkinCountByType(type); a larger index throws
        // ArgumentOutOfRangeException.
        return availableSkins[index].id;
    }

    /// <summary>
    /// 当观看一次视频后，增加所看视频的次数
    /// </summary>
    /// <param name="id"></param>
    public void AddWatchVideoTime(int id)
    {
        // For the matching id, the count goes up by one, and the skin is granted and marked viewed
        // once the count equals the total. A videoTime of 3 unlocks on the third call. The loop
        // saves the count of every entry under "SkinWatchTime_<id>", not only the matched one.
        for (int i = 0; i < _skinWatchInfo.Count; i++)
        {
            if (_skinWatchInfo[i].id == id)
            {
                _skinWatchInfo[i].watchVideoTime++;
                // The test is equality, so calls past the total grant nothing more, and AddSkin
                // would ignore a repeat anyway.
                if (_skinWatchInfo[i].watchVideoTime == _skinWatchInfo[i].totalVideoTime)
                {
                    Instance.AddSkin(_skinWatchInfo[i].id);
                    Instance.AddClickedSkin(_skinWatchInfo[i].id);
                    Network.Instance.UploadUserSkin();
                }
            }

            PlayerPrefs.SetInt(string.Format("SkinWatchTime_{0}", _skinWatchInfo[i].id),
                _skinWatchInfo[i].watchVideoTime);
        }
    }

    public int GetNeedWatchVideoTime(int skinId)
    {
        for (int i = 0; i < _skinWatchInfo.Count; i++)
        {
            if (_skinWatchInfo[i].id == skinId)
            {
                // Views still needed: a total of 3 with 1 watched returns 2. An unknown id returns
                // 0.
                return _skinWatchInfo[i].totalVideoTime - _skinWatchInfo[i].watchVideoTime;
            }
        }

        return 0;
    }

    public int GetWatchVideo(int skinId)
    {
        return PlayerPrefs.GetInt(string.Format("SkinWatchTime_{0}", skinId), 0);
    }

    public void LoadWatchVideoTime()
    {
        for (int i = 0; i < _skins.Count; i++)
        {
            SkinWatchVideoInfo info = new SkinWatchVideoInfo();
            info.id = _skins[i].id;
            info.totalVideoTime = _skins[i].videoTime;
            // A skin that was never watched starts at 0.
            info.watchVideoTime = GetWatchVideo(_skins[i].id);
            _skinWatchInfo.Add(info);
        }
    }

    /// <summary>
    /// 随机抽取皮肤
    /// </summary>
    /// <returns></returns>
    public int GetRandomSkin(int type = -1)
    {
        //算出总权重  
        int proAll = 0;
        // Returns -1 once every catalog skin is owned.
        if (!HasAvaliableSkin())
        {
            return -1;
        }

        List<SkinRandomIndex> skinRandomIndexs = new List<SkinRandomIndex>();

        // Only types that still have unowned skins take part. The weight is read from
        // SKIN_PROBABILITY at the type's position in _skinTypes, and the stored type is that
        // position plus one, not the id from the table.
        for (int i = 0; i < _skinTypes.Count; i++)
        {
            if (GetAvaliableSkinCountByType(_skinTypes[i].id) > 0)
            {
                SkinRandomIndex index = new SkinRandomIndex();
                index.type = i + 1;
                index.proWeight = Constant.SKIN_PROBABILITY[i];
                skinRandomIndexs.Add(index);
            }
        }

        for (int i = 0; i < skinRandomIndexs.Count; i++)
        {
            proAll += skinRandomIndexs[i].proWeight;
        }

        // Random.Range with int arguments returns an int in [0, proAll). Weights 60, 30 and 10
        // give proAll 100, and a roll of 75 passes the first entry (total 60) and stops at the
        // second (total 90).
        float randomNum = Random.Range(0, proAll);
        float total = 0;
        int skinType = 0;
        for (int i = 0; i < skinRandomIndexs.Count; i++)
        {
            total += skinRandomIndexs[i].proWeight;
            if (randomNum < total)
            {
                skinType = skinRandomIndexs[i].type;
                break;
            }
        }

        int availableSkinCount = GetAvaliableSkinCountByType(skinType);

        // The upper bound is excluded, so the index is always valid for the available list of that
        // type.
        int randomIndex = Random.Range(0, availableSkinCount);

        int randomSkinId = GetSkinIdByRandomIndex(skinType, randomIndex);

        return randomSkinId;
    }
}
