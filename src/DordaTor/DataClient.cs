/*
 * Downloads an XML settings file when Initialize is called, copies its root attributes and child
 * elements into the public properties, and raises InitDone, or logs the reason and raises
 * InitFail. The download runs as a coroutine, so either event fires only after it has finished.
 * Afterwards, the promotion folders and the chosen image size give absolute URLs for each
 * promotion's info file and image, resolved against the settings URL. The promotion getters need a
 * successful read first.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace DordaTor
{
    /// <summary>
    /// Downloads the cross promotion server's settings and gives the URLs of its promotions.
    /// </summary>
    public class DataClient : MonoBehaviour
    {
        [SerializeField] private string settingsURL;

        public event Action InitDone;
        public event Action InitFail;

        public bool ShowPromo { get; private set; }
        public int Frequency { get; private set; }
        public float Delay { get; private set; }
        public bool ShouldForceUpdate { get; private set; }
        public string UpdateThreshold { get; private set; }
        public string UtmSource { get; private set; }
        public string UtmMedium { get; private set; }
        public string UtmTerm { get; private set; }
        public string UtmCampaign { get; private set; }
        // The image size ("WxH") whose aspect ratio is nearest the device's
        public string Resolution { get; private set; }
        public string AppVersion { get { return Application.version; } }
        public string BundleID { get { return Application.identifier; } }

        private string[] promotionDirs;

        public void Initialize(DeviceSpecs deviceSpecs)
        {
            StartCoroutine(DownloadSettings(deviceSpecs));
        }

        public int GetNumPromotions()
        {
            return promotionDirs.Length;
        }

        public string GetAdInfoURLForDirIndex(int index)
        {
            return URLFor(promotionDirs[index] + "/info.xml");
        }

        public string GetAdImageURLForDirIndex(int index)
        {
            return URLFor(promotionDirs[index] + "/" + Resolution + ".png");
        }

        // Relative to the settings file, so the files serve from any address or folder
        private string URLFor(string path)
        {
            // Resolved like a link in a page: a settings file at .../cp/settings.xml and the path
            // promo1/info.xml give .../cp/promo1/info.xml.
            return new Uri(new Uri(settingsURL), path).AbsoluteUri;
        }

        private IEnumerator DownloadSettings(DeviceSpecs deviceSpecs)
        {
            using WWW www = new WWW(settingsURL);
            yield return www;

            // A download error comes first; otherwise ReadSettings decides, with null meaning the
            // settings were read.
            string error = www.error ?? ReadSettings(www.text, deviceSpecs);
            if (error == null)
            {
                if (InitDone != null) InitDone();
            }
            else
            {
                Debug.LogError("Cross promotion settings not read: " + error);
                if (InitFail != null) InitFail();
            }
        }

        // Returns why the settings can't be read, or null
        private string ReadSettings(string rawXML, DeviceSpecs deviceSpecs)
        {
            try
            {
                var settings = XDocument.Parse(rawXML).Root;
                // A missing bool, int or float attribute throws and fails the read, while a
                // missing string attribute gives null; properties set before a failure keep their
                // new values.
                ShowPromo = (bool)settings.Attribute("showPromo");
                Frequency = (int)settings.Attribute("frequency");
                Delay = (float)settings.Attribute("delay");
                ShouldForceUpdate = (bool)settings.Attribute("shouldForceUpdate");
                UpdateThreshold = (string)settings.Attribute("updateThreshold");
                UtmSource = (string)settings.Attribute("utmSource");
                UtmMedium = (string)settings.Attribute("utmMedium");
                UtmTerm = (string)settings.Attribute("utmTerm");
                UtmCampaign = (string)settings.Attribute("utmCampaign");
                promotionDirs = settings.Elements("promotion").Select(p => p.Value).ToArray();
                // For example, sizes 1080x1920 (0.5625) and 768x1024 (0.75) on a 0.5625 screen
                // differ by 0 and 0.1875, so 1080x1920 wins; ties keep document order, and having
                // no size element makes First throw.
                Resolution = settings.Elements("size").Select(s => s.Value)
                    .OrderBy(s => Math.Abs(AspectRatioOf(s) - deviceSpecs.AspectRatio)).First();
                return null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        private static float AspectRatioOf(string size)
        {
            var parts = size.Split('x');
            // A value without an x, or with a non-number, throws, which fails the whole read.
            return float.Parse(parts[0]) / float.Parse(parts[1]);
        }
    }
}
