using UnityEngine;
using UnityEngine.UI;

namespace Jigsaw
{
    // An ON/OFF switch: shows its "on" or "off" graphic, and a tap on its Button flips it
    [RequireComponent(typeof(Button))]
    public class Toggle : MonoBehaviour
    {
        [SerializeField] private GameObject onGraphic;
        [SerializeField] private GameObject offGraphic;

        private bool isOn;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => SetState(!isOn));
        }

        public void SetState(bool on)
        {
            isOn = on;
            onGraphic.SetActive(on);
            offGraphic.SetActive(!on);
        }
    }
}
