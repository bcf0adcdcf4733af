using Jigsaw;
using UnityEngine;

// The code in this class performs migrations necessary to make old game builds compatible with the latest version
public class CompatibilityMigrater : MonoBehaviour
{

    /// <summary>
    /// Each key in this list is written as true every time this component wakes on any platform but iOS, not once.
    /// </summary>
    [SerializeField] private string[] androidKeysToSetTrue;

    [SerializeField] private string[] iOSKeysToSetTrue;

    // Complete the migration
    private void Awake()
    {
        // We loop over each of the keys and set them to be true so that the latest version is compatible with them
        var keysToSetTrue = Application.platform == RuntimePlatform.IPhonePlayer ? iOSKeysToSetTrue : androidKeysToSetTrue;
        foreach (var key in keysToSetTrue) StorageHelper.SetBool(key, true);
    }
}
