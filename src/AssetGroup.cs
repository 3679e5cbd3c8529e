/*
 * Loads named assets from an asset bundle behind an abstract AssetGroup, whose typed helpers cast
 * the loaded object or fetch a component from a loaded prefab. CreateStreamed returns a
 * StreamedAssetGroup, which opens its bundle file once in its constructor.
 */
using System;
using UnityEngine;

public abstract class AssetGroup
{
    public Ty LoadAsset<Ty>(string assetName) where Ty : UnityEngine.Object
    {
        return (Ty)this.LoadAsset(assetName);
    }

    public ComponentTy LoadPrefab<ComponentTy>(string assetName) where ComponentTy : Component
    {
        return this.LoadAsset<GameObject>(assetName).GetComponent<ComponentTy>();
    }

    public static AssetGroup CreateStreamed(string path)
    {
        return new StreamedAssetGroup(path);
    }

    protected abstract UnityEngine.Object LoadAsset(string assetName);
    public abstract UnityEngine.Object[] LoadAssets(string assetName);
}

public class StreamedAssetGroup : AssetGroup
{
    private AssetBundle assetBundle;

    public StreamedAssetGroup(string path)
    {
        string dataPath = Application.dataPath;

        // The path is the data path with "!assets" appended, then "/" and the group path, so
        // "shopdex" becomes dataPath + "!assets/shopdex".
        dataPath = dataPath + "!assets";

        this.assetBundle = AssetBundle.LoadFromFile(dataPath + "/" + path);
    }

    protected override UnityEngine.Object LoadAsset(string assetName)
    {
        return this.assetBundle.LoadAsset(assetName);
    }

    public override UnityEngine.Object[] LoadAssets(string assetName)
    {
        return this.assetBundle.LoadAssetWithSubAssets(assetName);
    }
}
