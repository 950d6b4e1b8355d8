/*
 * Stand-in for the engine's UI classes: texts, images and buttons keep their state for the host to read and
 * click; layout is not computed (no layout pass, no rendering).
 */
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; }

        // A plain estimate for one line: half the font size per character.
        public float preferredWidth => (text ?? "").Length * fontSize * 0.5f;
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        public float alphaHitTestMinimumThreshold { get; set; }

        // Placeholder sprites have no pixel size, so the rect keeps its size.
        public void SetNativeSize()
        {
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Runtime only: a copy made by Instantiate gets its own event without listeners.
        [System.NonSerialized]
        private ButtonClickedEvent _onClick;

        public ButtonClickedEvent onClick => _onClick ?? (_onClick = new ButtonClickedEvent());
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
