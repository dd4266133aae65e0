using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Fenvevo.Core.Workbench
{
    public enum QuickViewType
    {
        /// <summary>Shows every item of its manager view.</summary>
        Default,

        /// <summary>Shows only the items whose ids its properties list.</summary>
        Custom
    }

    /// <summary>
    /// The settings of a quick view, by name.
    /// </summary>
    public class QuickViewProperties : Dictionary<string, string>
    {
        public bool Contains(string key)
        {
            return ContainsKey(key);
        }
    }

    /// <summary>
    /// A view of the quick view tree: its name, its type and its settings.
    /// </summary>
    public class QuickView
    {
        public QuickView(XElement settings)
        {
            ViewName = (string)settings.Attribute("ViewName");
            ViewType = (QuickViewType)System.Enum.Parse(typeof(QuickViewType), (string)settings.Attribute("ViewType"));
            foreach (XAttribute property in settings.Attributes().Where(a => a.Name != "ViewName" && a.Name != "ViewType"))
            {
                Properties[property.Name.LocalName] = property.Value;
            }
        }

        public string ViewName { get; private set; }

        public QuickViewType ViewType { get; private set; }

        public QuickViewProperties Properties { get; } = new QuickViewProperties();
    }
}
