/*
 * Maps asset names to Resources paths from a serialized array of name/path pairs, so that
 * EditorObjectAsset instances can be loaded by name, by array position, or by position among names
 * sharing a prefix. OnEnable rebuilds the name lookup from the array, and GetAsset reads only that
 * lookup, while both index lookups read the array directly.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "EditorAssets", menuName = "Create Editor Assets File")]
public class AssetsDictionary : ScriptableObject
{
    [System.Serializable]
    public struct AssetPath 
    {
        [SerializeField]
        private string path;
        [SerializeField]
        private string name;

        public AssetPath(string assetName, string assetPath)
        {
            path = assetPath;
            name = assetName;
        }

        public string Path
        {
            get { return path; }
        }

        public string Name
        {
            get { return name; }
        }
    }

    public AssetPath[] assetsNames;
    
    /// <summary>
    /// Built from assetsNames in OnEnable, so GetAsset does not see later edits to the array until
    /// the asset is enabled again.
    /// </summary>
    private Dictionary<string, string> assetsNameMap;

    public int totalAssetsCount
    {
        get
        {
            return assetsNames != null ? assetsNames.Length : 0;
        }
    }
    
    void OnEnable()
    {
        GenerateFromSerializedValues();
    }

    void GenerateFromSerializedValues()
    {
        assetsNameMap = new Dictionary<string, string>();

        for (int i = 0; i < assetsNames.Length; i++)
        {
            // Dictionary.Add throws on a repeated key, so every Name in the array must be unique.
            assetsNameMap.Add(assetsNames[i].Name, assetsNames[i].Path);
        }
    }


    public EditorObjectAsset GetAsset(string assetName)
    {
        string assetPath;
        // An unknown name logs an error and returns null instead of throwing.
        if (assetsNameMap.TryGetValue(assetName, out assetPath))
        {
            return Resources.Load<EditorObjectAsset>(assetPath);
        }
        else
        {
            Debug.LogError(string.Format("Asset '{0}' not present in asset map", assetName));
            return null;
        }
    }

    public EditorObjectAsset GetAssetByIndex(int index)
    {
        if (assetsNames != null && index >= 0 && index < assetsNames.Length)
        {
            return Resources.Load<EditorObjectAsset>(assetsNames[index].Path);
        }
        return null;
    }

    // Search asset by index where the name has a certain location
    public EditorObjectAsset GetAssetByIndex(int index, string location)
    {
        int found = 0;
        for (int i = 0; i < assetsNames.Length; i++)
        {
            // The location is the text before the first underscore, compared ignoring case, and
            // names with no underscore are skipped. For example, with "forest_tree",
            // "desert_cactus" and "Forest_rock", the call (1, "forest") skips the cactus, counts
            // the tree as 0 and loads the rock's path.
            int location_end = assetsNames[i].Name.IndexOf('_');
            if (location_end < 0)
            {
                continue;
            }
            if (assetsNames[i].Name.Substring(0, location_end).Equals(
                location,
                System.StringComparison.OrdinalIgnoreCase))
            {
                if (found == index)
                {
                    return Resources.Load<EditorObjectAsset>(assetsNames[i].Path);
                }
                found++;
            }
        }
        return null;
    }
}
