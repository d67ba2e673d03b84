// Stand-in for SolidWorks' assemblies, parts, components, features, bodies and faces
// (SolidWorks.Interop.sldworks), which cannot be had here. An assembly names its components as
// comp=FILE (suppressed=FILE when suppressed); a part may have body=R,G,B and face=R,G,B lines.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    /// <summary>
    /// 装配体文档
    /// </summary>
    public class AssemblyDoc : ModelDoc2
    {
        private readonly List<KeyValuePair<string, string>> _lines;
        private List<Component2> _components;

        internal AssemblyDoc(SldWorks app, string path, List<KeyValuePair<string, string>> lines)
            : base(app, path, lines, swDocumentTypes_e.swDocASSEMBLY)
        {
            _lines = lines;
        }

        /// <summary>
        /// 顶层组件，首次使用时按文件建立
        /// </summary>
        private List<Component2> Components => _components ?? (_components = CreateComponents(this, ""));

        /// <summary>
        /// 为 root 建立本装配体的组件实例，名称为“文件名-序号”，子装配体的组件名前加“父名/”
        /// </summary>
        internal List<Component2> CreateComponents(AssemblyDoc root, string prefix)
        {
            var components = new List<Component2>();
            var counts = new Dictionary<string, int>();
            foreach (var line in _lines.Where(l => l.Key == "comp" || l.Key == "suppressed"))
            {
                string path = Resolve(GetPathName(), line.Value);
                string name = Path.GetFileNameWithoutExtension(path);
                counts[name] = counts.TryGetValue(name, out int count) ? count + 1 : 1;
                bool suppressed = line.Key == "suppressed";
                components.Add(new Component2(root, prefix + name + "-" + counts[name], path, suppressed, suppressed ? null : App.GetOpenDocument(path)));
            }
            return components;
        }

        public object GetComponents(bool topLevelOnly)
        {
            // topLevelOnly is ignored and only top-level components come back, whereas in
            // SolidWorks false returns components at every level.
            return Components.ToArray<object>();
        }

        public int GetComponentCount(bool topLevelOnly)
        {
            return topLevelOnly ? Components.Count : AllComponents().Count();
        }

        /// <summary>
        /// 按全名查找组件，子装配体中的组件名为“父名/名”
        /// </summary>
        public Component2 GetComponentByName(string name)
        {
            return AllComponents().FirstOrDefault(c => c.Name2 == name);
        }

        /// <summary>
        /// 没有轻化组件
        /// </summary>
        public int GetLightWeightComponentCount()
        {
            // This is fixed at zero here, whereas SolidWorks counts the components actually loaded
            // lightweight.
            return 0;
        }

        /// <summary>
        /// The body is empty in this stub, whereas SolidWorks resolves every lightweight component
        /// to fully loaded.
        /// </summary>
        public void ResolveAllLightweight()
        {
        }

        private IEnumerable<Component2> AllComponents()
        {
            return Components.SelectMany(c => c.Descendants());
        }
    }

    /// <summary>
    /// 零件文档：一个实体，其面由 face 行给出
    /// </summary>
    public class PartDoc : ModelDoc2
    {
        private readonly Body2 _body;

        internal PartDoc(SldWorks app, string path, List<KeyValuePair<string, string>> lines)
            : base(app, path, lines, swDocumentTypes_e.swDocPART)
        {
            _body = new Body2(
                lines.Where(l => l.Key == "body").Select(l => Appearance.Parse(l.Value)).LastOrDefault(),
                lines.Where(l => l.Key == "face").Select(l => new Face2 { MaterialPropertyValues = Appearance.Parse(l.Value) }).ToArray<object>());
        }

        public object GetBodies(int bodyType)
        {
            // bodyType is ignored and the single body is always returned, whereas SolidWorks
            // returns only the bodies of the requested type.
            return new object[] { _body };
        }
    }

    /// <summary>
    /// 装配体中的组件实例
    /// </summary>
    public class Component2
    {
        private readonly AssemblyDoc _root;
        private readonly string _path;
        private readonly bool _suppressed;
        private readonly ModelDoc2 _doc;
        private readonly List<Component2> _children;

        internal Component2(AssemblyDoc root, string name, string path, bool suppressed, ModelDoc2 doc)
        {
            _root = root;
            Name2 = name;
            _path = path;
            _suppressed = suppressed;
            _doc = doc;
            _children = doc is AssemblyDoc assembly ? assembly.CreateComponents(root, name + "/") : new List<Component2>();
        }

        public string Name2 { get; }

        /// <summary>
        /// 组件层的外观，未设置时为 null
        /// </summary>
        public object MaterialPropertyValues { get; set; }

        public bool IsSuppressed()
        {
            return _suppressed;
        }

        public string GetPathName()
        {
            return _path;
        }

        public ModelDoc2 GetModelDoc2()
        {
            return _doc;
        }

        public object GetChildren()
        {
            return _children.ToArray<object>();
        }

        public bool RemoveMaterialProperty()
        {
            MaterialPropertyValues = null;
            return true;
        }

        public bool Select(bool append)
        {
            if (!append)
            {
                _root.ClearSelection();
            }
            _root.Selection.Add(this);
            return true;
        }

        internal IEnumerable<Component2> Descendants()
        {
            return new[] { this }.Concat(_children.SelectMany(c => c.Descendants()));
        }
    }

    /// <summary>
    /// 特征、实体或面：各自的颜色，未设置时为 null
    /// </summary>
    public abstract class Entity
    {
        public double[] MaterialPropertyValues { get; set; }
    }

    public class Feature : Entity
    {
        private readonly ModelDoc2 _doc;

        internal Feature(ModelDoc2 doc, double[] materialPropertyValues)
        {
            _doc = doc;
            MaterialPropertyValues = materialPropertyValues;
        }

        public Feature GetNextFeature()
        {
            return _doc.NextFeature(this);
        }

        /// <summary>
        /// configOption and configNames are ignored and the one stored colour is cleared, whereas
        /// SolidWorks removes the appearance only in the configurations they name.
        /// </summary>
        public bool RemoveMaterialProperty2(int configOption, string configNames)
        {
            MaterialPropertyValues = null;
            return true;
        }
    }

    public class Body2 : Entity
    {
        private readonly object[] _faces;

        internal Body2(double[] materialPropertyValues, object[] faces)
        {
            MaterialPropertyValues = materialPropertyValues;
            _faces = faces;
        }

        public object GetFaces()
        {
            return _faces;
        }

        public bool RemoveMaterialProperty(int configOption, string configNames)
        {
            MaterialPropertyValues = null;
            return true;
        }
    }

    public class Face2 : Entity
    {
        public bool RemoveMaterialProperty2(int configOption, string configNames)
        {
            MaterialPropertyValues = null;
            return true;
        }
    }
}
