// Stand-in for UnityEngine's Sprite, Font, Canvas, CanvasGroup, TextMesh and the immediate-mode GUI:
// no renderer, so they keep their values; fonts record the characters requested, GUI.Button records
// its labels and reports clicks the host queued. Own code, no Unity source.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        /// <summary>Sprites are art assets: the host makes distinct ones with this. // host hook</summary>
        public Sprite() // host hook
        {
        }
    }

    public sealed class Font : Object
    {
        readonly HashSet<char> requested = new HashSet<char>();

        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        /// <summary>Every character ever requested with RequestCharactersInTexture. // host hook</summary>
        public IReadOnlySet<char> RequestedCharacters // host hook
        {
            get { return requested; }
        }

        public void RequestCharactersInTexture(string characters)
        {
            if (characters != null)
            {
                requested.UnionWith(characters);
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
        int order;

        internal override bool WantsRectTransform
        {
            get { return true; }
        }

        /// <summary>Canvases with a higher order draw on top (and are hit first by UI raycasts).</summary>
        public int sortingOrder
        {
            get { return order; }
            set { order = value; }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float groupAlpha = 1f;
        bool blocks = true;
        bool isInteractable = true;

        public float alpha
        {
            get { return groupAlpha; }
            set { groupAlpha = Mathf.Clamp01(value); }
        }

        /// <summary>When false, UI raycasts pass through the graphics under this group.</summary>
        public bool blocksRaycasts
        {
            get { return blocks; }
            set { blocks = value; }
        }

        public bool interactable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }
    }

    public sealed class TextMesh : Component
    {
        string textValue = "";

        public string text
        {
            get { return textValue; }
            set { textValue = value; }
        }
    }

    public static class GUI
    {
        static readonly List<string> queuedClicks = new List<string>();
        static readonly List<string> labels = new List<string>();
        static int labelsFrame = -1;

        static GUI()
        {
            EngineLoop.OnReset(() =>
            {
                queuedClicks.Clear();
                labels.Clear();
                labelsFrame = -1;
            });
        }

        /// <summary>The button labels drawn during the last frame that drew any. // host hook</summary>
        public static IReadOnlyList<string> LastLabels // host hook
        {
            get { return labels; }
        }

        /// <summary>Queues a click on the button with this exact label; the next GUI.Button drawn with it returns true once. // host hook</summary>
        public static void Click(string text) // host hook
        {
            queuedClicks.Add(text);
        }

        /// <summary>No renderer: records the label and returns true when the host clicked it.</summary>
        public static bool Button(Rect position, string text)
        {
            if (labelsFrame != Time.frameCount)
            {
                labelsFrame = Time.frameCount;
                labels.Clear();
            }
            labels.Add(text);
            return queuedClicks.Remove(text);
        }
    }
}
