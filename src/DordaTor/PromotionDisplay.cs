/*
 * Shows a downloaded promotion as a full-screen image on a canvas, with invisible buttons laid
 * over regions of the image. Show sizes the canvas and container to the texture, builds one
 * transparent Button per promotion event, and scales the container for the device orientation.
 * Each button sends its click string to HandleClick, which closes the ad, opens a URL through
 * OpenURL, or only reports the click, and listeners hear of these through the two events.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DordaTor
{
    /// <summary>
    /// <c>PromotionDisplay</c> is  a simple and sample example of how a promotion can be displayed on Unity Canvas.
    /// It HAS to be displayed above all other UI elements so one of the options is to put it in its own canvas sorted above others
    /// e.g. when calculating and applying promotional ad height and width, the true width depends on the device height
    /// NOTE: This class + associated prefab files are only examples. It is perfectly fine to add your own logic to show/hide
    /// promotions
    /// as long the naming pattern is followed
    /// </summary>
    public class PromotionDisplay : MonoBehaviour, IPromotionDisplay
    {
        [SerializeField]
        protected CanvasScaler AdsCanvas;

        [SerializeField]
        protected RectTransform AdsContainer;

        [SerializeField]
        protected RectTransform AdsTint;
        [SerializeField]
        protected CrossPromoAgeGate ageGate = null;//dont forget to add the component in the inspector panel.

        public event System.Action<string> OnAdClosedDone;
        public event System.Action<string> OnBtnClickedEvent;
        /// <summary>
        /// Set by Show and cleared only by a close click, so a second Show while an ad is up is
        /// ignored with a warning.
        /// </summary>
        private bool Shown = false;

        private Promotion currentPromotion;
        private void Awake()
        {
            if (!AdsCanvas)
            {
                Debug.LogError("AdsCanvas not found!");
            }

            if (!AdsContainer)
            {
                Debug.LogError("AdsContainer not found!");
            }

            if (!AdsTint)
            {
                Debug.LogError("AdsTint not found!");
            }
        }

        public void Show(Promotion promotion,DeviceSpecs deviceSpecs)
        {
            if (Shown)
            {
                Debug.LogWarning("Show: Promotion is already visible");
                return;
            }

            currentPromotion = promotion;
            var texture = currentPromotion.texture;

            Shown = true;
            AdsContainer.gameObject.SetActive(true);
            AdsTint.gameObject.SetActive(true);
            // Using the texture size as the reference resolution, with matchWidthOrHeight set to 1
            // below, makes the canvas scale by screen height, so the image keeps its pixel layout
            // relative to the button rectangles.
            AdsCanvas.referenceResolution = new Vector2(texture.width, texture.height);
            AdsContainer.sizeDelta = new Vector2(texture.width, texture.height);
            AdsContainer.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
            AdsContainer.GetComponent<Image>().preserveAspect = true;
            AdsCanvas.matchWidthOrHeight = 1;

            foreach (var btn in promotion.events)
            {
                // Each button GameObject is named after its click string, and its Image serves as
                // the Button's raycast target.
                GameObject go = new GameObject(btn.Click);
                go.transform.parent = AdsContainer.transform;
                go.transform.localScale = Vector3.one;
                Image btnImg = go.AddComponent<Image>();
                RectTransform rtr = btnImg.GetComponent<RectTransform>();
                // Anchors and pivot at the bottom-left make anchoredPosition count from the
                // image's lower-left corner in texture pixels.
                rtr.anchorMax = new Vector2(0, 0);
                rtr.anchorMin = new Vector2(0, 0);
                rtr.pivot = new Vector2(0, 0);
                // BtnRect is read as x,y,width,height with y counted from the top of the image;
                // fewer than four parts or a non-integer field throws here.
                var parts = btn.BtnRect.Split(',');
                rtr.sizeDelta = new Vector2(int.Parse(parts[2]), int.Parse(parts[3]));
                // Flips y to bottom-up: with a 1000-pixel-high texture and rect 100,200,300,50 the
                // button sits at (100, 750).
                rtr.anchoredPosition = new Vector2(int.Parse(parts[0]), texture.height - int.Parse(parts[1])- int.Parse(parts[3]));

                Color color = Color.white;
                // Fully transparent white keeps the button clickable while the artwork underneath
                // shows through.
                color.a = 0;
                btnImg.color = color;
                Button button = go.AddComponent<Button>();
                // The lambda captures this iteration's btn, so each button reports its own click
                // string.
                button.onClick.AddListener(() => { HandleClick(btn.Click); });


            }

            if (deviceSpecs.IsLandscape)
            {
                // Landscape ignores both aspect ratios and only shrinks the image to 95 percent.
                AdsContainer.localScale = new Vector3(1f - 0.05f, 1f - 0.05f, AdsContainer.localScale.z);
            }
            else
            {
                // Portrait scales by texture aspect over device aspect: a 1000x500 texture (2.0)
                // on a device whose AspectRatio is 1.0 gives 1.95 on x and y, while z stays 2.0.
                var aspectRatio = (float)texture.width / texture.height;
                var scale = aspectRatio / deviceSpecs.AspectRatio;
                AdsContainer.localScale = new Vector3(scale - 0.05f, scale - 0.05f, scale);
            }

        }
        private void HandleClick(string type)
        {
            // Any click string containing close hides the ad; Unity destroys objects at the end of
            // the frame, so the indexed loop visits every button before the child count changes.
            if (type.Contains("close"))
            {
                Shown = false;
                for (int i = 0; i < AdsContainer.transform.childCount; i++)
                {
                    Destroy(AdsContainer.transform.GetChild(i).gameObject);
                }
                OnAdClosedDone?.Invoke("InHouse");
                AdsContainer.gameObject.SetActive(false);
                AdsTint.gameObject.SetActive(false);
                currentPromotion = null;
            }
            else if (type.Contains("http") || type.Contains("itms") || type.Contains("itms-app"))
            {
                OpenURL(type);
                OnBtnClickedEvent?.Invoke("InHouse");
                Debug.LogFormat("Clicked URL: {0}", type);
            }
            else if (type.StartsWith("market://"))
            {
                if (currentPromotion != null)
                {
                    type += currentPromotion.ReferralURLParams;
                }

                OpenURL(type);
                OnBtnClickedEvent?.Invoke("InHouse");
                Debug.LogFormat("Clicked URL: {0}", type);
            }
            else
            {
                // Unrecognised click strings still count as a click for listeners but open
                // nothing.
                OnBtnClickedEvent?.Invoke("InHouse");
                Debug.Log("click type : "+ type);
            }

        }
        /// <summary>
        /// When an age gate is assigned it takes over opening the URL; otherwise Unity opens it
        /// directly.
        /// </summary>
        public void OpenURL(string url)
        {
            if (ageGate)
            {
                ageGate.VerifyAndOpenURL(url);
            }
            else
            {
                Application.OpenURL(url);
            }
        }
    }
}
