// Stand-in for the Unity engine's UnityEvent and the UI components: Canvas, CanvasGroup, Graphic,
// Image, RawImage, Text (with a preferredWidth that grows with the text), Selectable, Button
// (onClick), Toggle and ScrollRect. They keep their values; nothing is drawn or laid out, and the
// host presses buttons with EngineHost.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        // Listeners wired when the scene or prefab is built (the engine saves these with the object,
        // so Instantiate copies them and RemoveAllListeners leaves them), then those added by the game.
        private readonly List<UnityAction> persistent = new List<UnityAction>();
        private readonly List<UnityAction> runtime = new List<UnityAction>();

        // While the host builds a scene or prefab, AddListener wires a saved (persistent) listener.
        public void AddListener(UnityAction call)
        {
            if (Runtime.Suspend > 0 || Runtime.AssetDepth > 0)
            {
                persistent.Add(call);
            }
            else
            {
                runtime.Add(call);
            }
        }

        // Removes the listeners the game added; the saved ones stay, as in the engine.
        public void RemoveAllListeners()
        {
            runtime.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in persistent.ToArray())
            {
                call();
            }
            foreach (UnityAction call in runtime.ToArray())
            {
                call();
            }
        }

        internal void AddPersistentListener(UnityAction call)
        {
            persistent.Add(call);
        }

        // The copy for Instantiate: the saved listeners, re-bound to copied objects where they point inside the copy.
        internal UnityEvent CopyFor(Cloner cloner)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (UnityAction call in persistent)
            {
                copy.persistent.Add((UnityAction)cloner.Remap(call));
            }
            return copy;
        }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        internal override bool NeedsRectTransform
        {
            get { return true; }
        }
    }

    // blocksRaycasts false or interactable false stops EngineHost.Click on everything below it.
    public sealed class CanvasGroup : Behaviour
    {
        public bool interactable = true;
        public bool blocksRaycasts = true;

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            CanvasGroup g = (CanvasGroup)source;
            interactable = g.interactable;
            blocksRaycasts = g.blocksRaycasts;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        internal override bool NeedsRectTransform
        {
            get { return true; }
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            color = ((Graphic)source).color;
        }
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled,
        }

        private float fill = 1f;

        public Sprite sprite;
        public Type type;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            Image i = (Image)source;
            sprite = i.sprite;
            type = i.type;
            fill = i.fill;
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            texture = ((RawImage)source).texture;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;

        // No fonts here: each character counts half the font size.
        public float preferredWidth
        {
            get { return (text ?? "").Length * fontSize * 0.5f; }
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            Text t = (Text)source;
            text = t.text;
            fontSize = t.fontSize;
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        internal override bool NeedsRectTransform
        {
            get { return true; }
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            interactable = ((Selectable)source).interactable;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            onClick = (ButtonClickedEvent)((Button)source).onClick.CopyFor(cloner);
        }
    }

    public class Toggle : Selectable
    {
        public bool isOn;

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            isOn = ((Toggle)source).isOn;
        }
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition;

        internal override bool NeedsRectTransform
        {
            get { return true; }
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            ScrollRect s = (ScrollRect)source;
            verticalNormalizedPosition = s.verticalNormalizedPosition;
        }
    }
}
