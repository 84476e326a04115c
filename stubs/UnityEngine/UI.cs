// Stand-in for Unity's UI and events (the host, not rebuilt): the widgets hold what the client sets; a
// button's click is its onClick.Invoke. There is no renderer, so nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { _calls.Add(call); }

        public void Invoke()
        {
            foreach (var call in _calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }

        public TextAnchor alignment { get; set; }
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture { get; set; }
    }

    public class Image : MonoBehaviour { }

    /// <summary>value stays in 0..1, the default range.</summary>
    public class Slider : MonoBehaviour
    {
        float _value;

        public float value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        /// <summary>Listeners added at run time are not copied, as in Unity.</summary>
        internal override Object Copy()
        {
            var copy = (Button)base.Copy();
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
