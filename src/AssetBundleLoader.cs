/*
 * Activates a target object only if an asset bundle file under the process working directory
 * exists and loads. The bundle is unloaded right away, so it works as a presence check and not as
 * a source of assets.
 */
using UnityEngine;
using System.IO;


public class AssetBundleLoader : MonoBehaviour
{
    public GameObject targetGameObject;
    public string assetBundleFileName = "mybundle";

    public void CheckAndLoadAssetBundle()
    {
        // Resolved against Directory.GetCurrentDirectory(), so the result depends on where the
        // process was started from.
        string bundlePath = Path.Combine(Directory.GetCurrentDirectory(), assetBundleFileName);

        if (File.Exists(bundlePath))
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(bundlePath);

            if (bundle != null)
            {
                Debug.Log("Asset bundle loaded successfully.");
                // Activate the specified GameObject
                targetGameObject.SetActive(true);
                // Passing false releases the bundle's data but leaves any objects already taken
                // from it in place.
                bundle.Unload(unloadAllLoadedObjects: false);
            }
            else
            {
                Debug.LogError("Failed to load the asset bundle.");
            }
        }
        else
        {
            Debug.LogWarning("Asset bundle file does not exist at: " + bundlePath);
        }
    }
}
