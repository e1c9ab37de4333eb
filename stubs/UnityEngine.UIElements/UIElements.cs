// Stand-in for Unity's UI Toolkit: a UIDocument whose element tree is read from its UXML view.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        public string uxmlPath;
        VisualElement root;

        public VisualElement rootVisualElement =>
            root ??= VisualElement.Load(XElement.Load(Path.Combine(AppContext.BaseDirectory, uxmlPath)));
    }

    public class VisualTransform
    {
        public Quaternion rotation = Quaternion.identity;
    }

    public class VisualElement
    {
        public string name;
        public bool visible = true;
        public List<VisualElement> children = new();
        public VisualTransform transform = new();

        public T Q<T>(string name) where T : VisualElement =>
            this is T t && this.name == name ? t : children.Select(c => c.Q<T>(name)).FirstOrDefault(e => e != null);

        internal static VisualElement Load(XElement x)
        {
            VisualElement e = x.Name.LocalName switch
            {
                "Button" => new Button { text = (string)x.Attribute("text") },
                "ProgressBar" => new ProgressBar { value = (float?)x.Attribute("value") ?? 0 },
                _ => new VisualElement()
            };
            e.name = (string)x.Attribute("name");
            e.visible = !((string)x.Attribute("style") ?? "").Replace(" ", "").Contains("visibility:hidden");
            e.children.AddRange(x.Elements().Select(Load));
            return e;
        }
    }

    public class Button : VisualElement
    {
        public string text;

        public event Action clicked;

        public void Click() => clicked?.Invoke();
    }

    public class ProgressBar : VisualElement
    {
        public float value;
    }
}
