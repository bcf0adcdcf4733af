// Stands in for the Unity engine's UI: canvas scaler, image, button and input field.
using System;

namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution;
        public float matchWidthOrHeight;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public bool preserveAspect;
        public Color color = Color.white;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent
        {
            private Action listeners;
            /// <summary>
            /// Only adding is offered here; Unity's click event also has RemoveListener and
            /// RemoveAllListeners.
            /// </summary>
            public void AddListener(Action listener) { listeners += listener; }
            public void Invoke() { if (listeners != null) listeners(); }
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }
}
