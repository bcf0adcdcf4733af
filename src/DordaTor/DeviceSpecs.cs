using UnityEngine;

namespace DordaTor
{
    /// <summary>
    /// The screen's shape, read when created.
    /// </summary>
    public class DeviceSpecs
    {
        public bool IsLandscape { get; } = Screen.width > Screen.height;

        // Width over height, e.g. 1080x1920 gives 0.5625
        public float AspectRatio { get; } = (float)Screen.width / Screen.height;
    }
}
