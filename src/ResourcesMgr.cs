using UnityEngine;

/// <summary>
/// Loads prefabs and sprites from Resources, and holds the asset bundles LoadingUI opens.
/// </summary>
public class ResourcesMgr
{
    private static ResourcesMgr instance;

    public AssetBundle MusicAb;
    public AssetBundle LiHuiBig;

    public static ResourcesMgr GetInstance()
    {
        if (instance == null)
            instance = new ResourcesMgr();
        return instance;
    }

    public static GameObject Get_Prefab(string path)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
            Debug.Log("ResourcesMgr: no prefab " + path);
        return prefab;
    }

    public static Sprite Get_UI_NoAtlasSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// A portrait from the lihuibig bundle, or null before the bundle is loaded.
    /// </summary>
    public Sprite getLiHuiBigSpriteByAb(string name)
    {
        if (LiHuiBig == null)
            return null;
        return LiHuiBig.LoadAsset<Sprite>(name);
    }
}
