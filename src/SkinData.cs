/*
 * Data holders for the skin tables: skin types, weighted type entries used for random draws,
 * video-watch progress per skin, and one parsed skin row with its optional colors.
 */
using UnityEngine;

public class SkinType
{
    public int id;
    public string name;
}

public class SkinRandomIndex
{
    public int type;
    public int proWeight;
}

public class SkinWatchVideoInfo
{
    public int id;
    public int watchVideoTime;
    public int totalVideoTime;
}

public class Skin
{
    public int id;
    public string name;
    public int typeid;
    public SkinClass skinClass;
    public int textureIndex;
    /// <summary>
    /// Filled only for PURE and GRADUAL skins. Other skins keep default(Color).
    /// </summary>
    public Color startColor;
    /// <summary>
    /// Filled only for GRADUAL skins.
    /// </summary>
    public Color endColor;
    public int videoTime;
}
