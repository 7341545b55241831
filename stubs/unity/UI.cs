// Stand-in for Unity's UI, TextMeshPro and UnityEvent: plain state that the text renderer shows.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class ContentSizeFitter : Behaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace TMPro
{
    /// <summary>
    /// Each change of a shown text to a new, non-empty text prints as "object name: text"; a text
    /// that comes into view prints at the end of that frame.
    /// </summary>
    public class TMP_Text : Graphic
    {
        string _text = "";

        public string text
        {
            get => _text;
            set
            {
                if (value == _text) return;
                _text = value;
                if (Engine.suppress == 0 && value != "" && gameObject.activeInHierarchy && !Engine.appeared.Contains(this)) Engine.Print(name, value);
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
