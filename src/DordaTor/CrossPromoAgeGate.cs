using System;
using UnityEngine;
using UnityEngine.UI;

namespace DordaTor
{
    /// <summary>
    /// Asks for a birth year before a promotion's link opens.
    /// </summary>
    public class CrossPromoAgeGate : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private InputField birthYearInput;
        [SerializeField] private Button confirmButton;
        [SerializeField] private int minimumAge = 13;

        private string pendingURL;

        private void Awake()
        {
            confirmButton.onClick.AddListener(OnConfirm);
        }

        public void VerifyAndOpenURL(string url)
        {
            pendingURL = url;
            panel.SetActive(true);
        }

        // Opens the kept link only for someone old enough; an empty or unreadable year opens nothing
        private void OnConfirm()
        {
            int birthYear;
            if (int.TryParse(birthYearInput.text, out birthYear) && DateTime.Now.Year - birthYear >= minimumAge)
            {
                Application.OpenURL(pendingURL);
            }
            panel.SetActive(false);
        }
    }
}
