// Stand-in for SolidWorks' documents (SolidWorks.Interop.sldworks), which cannot be had here. A document
// is a text file: color=R,G,B its appearance, prop.NAME=VALUE and config.NAME=VALUE its custom
// properties, feature=R,G,B a coloured feature; assemblies and parts add their own keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    /// <summary>
    /// 已打开的文档
    /// </summary>
    public class ModelDoc2
    {
        private readonly string _path;
        private readonly int _type;
        private readonly List<Feature> _features = new List<Feature>();
        private double[] _materialPropertyValues;

        protected readonly SldWorks App;

        internal ModelDoc2(SldWorks app, string path, List<KeyValuePair<string, string>> lines, swDocumentTypes_e type)
        {
            App = app;
            _path = path;
            _type = (int)type;
            Extension = new ModelDocExtension(this);
            ConfigurationManager = new ConfigurationManager();
            _materialPropertyValues = Appearance.Default();
            foreach (var line in lines)
            {
                if (line.Key == "color")
                {
                    _materialPropertyValues = Appearance.Parse(line.Value);
                }
                else if (line.Key == "feature")
                {
                    _features.Add(new Feature(this, Appearance.Parse(line.Value)));
                }
                else if (line.Key.StartsWith("prop."))
                {
                    Extension.FileProperties.Add(line.Key.Substring(5), line.Value);
                }
                else if (line.Key.StartsWith("config."))
                {
                    ConfigurationManager.ActiveConfiguration.CustomPropertyManager.Add(line.Key.Substring(7), line.Value);
                }
            }
        }

        public ModelDocExtension Extension { get; }

        public ConfigurationManager ConfigurationManager { get; }

        /// <summary>
        /// 外观：R、G、B（0 到 1）及六个光学值
        /// </summary>
        public object MaterialPropertyValues
        {
            get { return _materialPropertyValues; }
            set { _materialPropertyValues = (double[])value; }
        }

        public bool Visible { get; set; }

        /// <summary>
        /// 选中的组件
        /// </summary>
        public List<Component2> Selection { get; } = new List<Component2>();

        public string GetPathName()
        {
            return _path;
        }

        /// <summary>
        /// 文档类型（swDocumentTypes_e）
        /// </summary>
        public new int GetType()
        {
            return _type;
        }

        /// <summary>
        /// 引用的文件，名称与路径成对给出；traverse 为 true 时含各级引用
        /// </summary>
        public string[] GetDependencies2(bool traverse, bool searchFolders, bool addReadOnlyInfo)
        {
            return App.GetDocumentDependencies2(_path, traverse, searchFolders, addReadOnlyInfo);
        }

        public Feature FirstFeature()
        {
            return _features.FirstOrDefault();
        }

        internal Feature NextFeature(Feature feature)
        {
            return _features.ElementAtOrDefault(_features.IndexOf(feature) + 1);
        }

        internal void ResetAppearance()
        {
            _materialPropertyValues = Appearance.Default();
        }

        public void ClearSelection()
        {
            Selection.Clear();
        }

        // 无需绘制：以下仅为调用方保留
        public void WindowRedraw()
        {
        }

        /// <summary>
        /// This always returns true without rebuilding anything, unlike SolidWorks, which rebuilds
        /// the model and reports a failed rebuild as false.
        /// </summary>
        public bool EditRebuild3()
        {
            return true;
        }

        /// <summary>
        /// viewName and viewId are ignored and the view stays as it is, whereas SolidWorks switches
        /// to the named view.
        /// </summary>
        public bool ShowNamedView2(string viewName, int viewId)
        {
            return true;
        }

        public void ViewZoomtofit2()
        {
        }

        internal static List<KeyValuePair<string, string>> ReadLines(string path)
        {
            return File.ReadAllLines(path)
                .Where(l => l.Contains('='))
                .Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf('=')).Trim(), l.Substring(l.IndexOf('=') + 1).Trim()))
                .ToList();
        }

        /// <summary>
        /// 组件文件相对于装配体所在文件夹
        /// </summary>
        internal static string Resolve(string assemblyPath, string file)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(assemblyPath), file));
        }
    }

    public class ModelDocExtension
    {
        private readonly ModelDoc2 _doc;

        internal ModelDocExtension(ModelDoc2 doc)
        {
            _doc = doc;
        }

        internal CustomPropertyManager FileProperties { get; } = new CustomPropertyManager();

        /// <summary>
        /// 配置名为空时取文件属性，否则取活动配置的属性
        /// </summary>
        public CustomPropertyManager get_CustomPropertyManager(string configuration)
        {
            // Any non-empty name gives the active configuration's properties here, whereas
            // SolidWorks returns the manager of the configuration that is named.
            return configuration == "" ? FileProperties : _doc.ConfigurationManager.ActiveConfiguration.CustomPropertyManager;
        }

        /// <summary>
        /// 外观恢复为默认
        /// </summary>
        public bool RemoveMaterialProperty(int configOption, string configNames)
        {
            // configOption and configNames are ignored and the whole document's appearance resets,
            // whereas SolidWorks removes the appearance only in the chosen configurations.
            _doc.ResetAppearance();
            return true;
        }
    }

    public class ConfigurationManager
    {
        public Configuration ActiveConfiguration { get; } = new Configuration();
    }

    public class Configuration
    {
        public CustomPropertyManager CustomPropertyManager { get; } = new CustomPropertyManager();
    }

    /// <summary>
    /// 自定义属性，按写入的顺序
    /// </summary>
    public class CustomPropertyManager
    {
        private readonly List<KeyValuePair<string, string>> _properties = new List<KeyValuePair<string, string>>();

        internal void Add(string name, string value)
        {
            _properties.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// 全部属性的名称、类型、值（字符串数组）；没有属性时三者为 null
        /// </summary>
        public int GetAll(ref object names, ref object types, ref object values)
        {
            // Types come back as the string "Text", whereas SolidWorks returns swCustomInfoType_e
            // integer codes.
            if (_properties.Count > 0)
            {
                names = _properties.Select(p => p.Key).ToArray();
                types = _properties.Select(p => "Text").ToArray();
                values = _properties.Select(p => p.Value).ToArray();
            }
            return _properties.Count;
        }

        public string Get(string name)
        {
            return _properties.Find(p => p.Key == name).Value ?? "";
        }
    }

    /// <summary>
    /// 外观值：R、G、B 为 0 到 1，后为六个光学值
    /// </summary>
    internal static class Appearance
    {
        /// <summary>
        /// SolidWorks 的默认颜色 202,209,238
        /// </summary>
        internal static double[] Default()
        {
            return Parse("202,209,238");
        }

        internal static double[] Parse(string rgb)
        {
            var channels = rgb.Split(',').Select(c => byte.Parse(c.Trim()) / 255.0);
            return channels.Concat(new[] { 1, 1, 1, 0.31, 0, 0 }).ToArray();
        }
    }
}
