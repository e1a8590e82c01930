// Stand-in for the engine's UI Toolkit: a tree of elements cloned from UXML, with inline styles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements {
    public enum DisplayStyle { Flex, None }

    public struct StyleBackground {
        public Sprite sprite;

        public StyleBackground(Sprite sprite) {
            this.sprite = sprite;
        }
    }

    public class Style {
        public DisplayStyle display;
        public Color backgroundColor;
        public StyleBackground backgroundImage;
    }

    public class VisualElement {
        public string name;
        public readonly Style style = new Style();
        readonly List<string> classes = new List<string>();
        readonly List<VisualElement> children = new List<VisualElement>();
        public VisualElement parent { get; private set; }
        internal bool displayed => style.display != DisplayStyle.None && (parent == null || parent.displayed);

        public void Add(VisualElement child) {
            child.parent = this;
            children.Add(child);
        }

        public void AddToClassList(string className) {
            classes.Add(className);
        }

        public IEnumerable<VisualElement> Children() => children;

        public T Q<T>(string name = null, string className = null) where T : VisualElement =>
            Descendants().OfType<T>().FirstOrDefault(e => (name == null || e.name == name) && (className == null || e.classes.Contains(className)));

        public VisualElement Q(string name = null, string className = null) => Q<VisualElement>(name, className);

        IEnumerable<VisualElement> Descendants() => children.SelectMany(c => c.Descendants()).Prepend(this);
    }

    public class TextElement : VisualElement {
        public string text;
    }

    public class Label : TextElement { }

    public class Button : TextElement {
        public event Action clicked;

        internal void Click() {
            clicked?.Invoke();
        }
    }

    public class ProgressBar : VisualElement {
        public float value;

        public ProgressBar() {
            VisualElement fill = new VisualElement();
            fill.AddToClassList("unity-progress-bar__progress");
            Add(fill);
        }
    }

    public class VisualTreeAsset : Object {
        readonly XElement uxml;

        internal VisualTreeAsset(XElement uxml) {
            this.uxml = uxml;
        }

        public VisualElement CloneTree() => Build(uxml);

        static VisualElement Build(XElement x) {
            VisualElement e = x.Name.LocalName switch {
                "Label" => new Label(),
                "Button" => new Button(),
                "ProgressBar" => new ProgressBar(),
                _ => new VisualElement()
            };
            e.name = (string)x.Attribute("name");
            if (e is TextElement t) {
                t.text = (string)x.Attribute("text");
            }
            // Only a style that contains "display: none" has an effect here, and the class
            // attribute is never read, whereas Unity applies every inline style and class from the
            // UXML.
            if (((string)x.Attribute("style"))?.Contains("display: none") == true) {
                e.style.display = DisplayStyle.None;
            }
            foreach (XElement child in x.Elements()) {
                e.Add(Build(child));
            }
            return e;
        }
    }

    public class UIDocument : MonoBehaviour {
        public VisualTreeAsset visualTreeAsset;
        VisualElement root;
        /// <summary>
        /// The tree is cloned on first access here, whereas Unity builds it when the UIDocument is
        /// enabled.
        /// </summary>
        public VisualElement rootVisualElement => root ??= visualTreeAsset.CloneTree();
    }
}
