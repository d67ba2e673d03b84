// Stand-in for SolidWorks (SolidWorks.Interop.sldworks), which cannot be had here. A CAD system is not
// rebuilt: documents are text files, one "key=value" a line, held in memory once opened (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolidWorks.Interop.sldworks
{
    /// <summary>
    /// 运行中的 SolidWorks：已打开的文档和活动文档
    /// </summary>
    public class SldWorks
    {
        private readonly List<ModelDoc2> _openDocs = new List<ModelDoc2>();

        /// <summary>
        /// 最后打开或激活的文档
        /// </summary>
        public ModelDoc2 ActiveDoc { get; private set; }

        /// <summary>
        /// 打开文档及其未压缩组件引用的全部文件并使其成为活动文档；文件不存在时返回 null
        /// </summary>
        public ModelDoc2 OpenDoc(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            ActiveDoc = Load(Path.GetFullPath(path));
            return ActiveDoc;
        }

        public ModelDoc2 GetOpenDocument(string path)
        {
            path = Path.GetFullPath(path);
            return _openDocs.Find(d => string.Equals(d.GetPathName(), path, StringComparison.OrdinalIgnoreCase));
        }

        public ModelDoc2 GetOpenDocumentByName(string path)
        {
            // A bare document name is resolved against the working directory, so normally only a
            // full path matches, whereas SolidWorks also accepts the document's name alone.
            return GetOpenDocument(path);
        }

        public ModelDoc2 ActivateDoc(string path)
        {
            ModelDoc2 doc = GetOpenDocument(path);
            if (doc != null)
            {
                ActiveDoc = doc;
            }
            return doc;
        }

        /// <summary>
        /// 装配体引用的文件，名称与路径成对给出；traverse 为 true 时含各级引用，每个文件一次
        /// </summary>
        public string[] GetDocumentDependencies2(string path, bool traverse, bool searchFolders, bool addReadOnlyInfo)
        {
            var found = new List<string>();
            CollectReferences(Path.GetFullPath(path), traverse, found);
            return found.SelectMany(p => new[] { Path.GetFileName(p), p }).ToArray();
        }

        private static void CollectReferences(string path, bool traverse, List<string> found)
        {
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string reference in ModelDoc2.ReadLines(path)
                .Where(l => l.Key == "comp" || l.Key == "suppressed")
                .Select(l => ModelDoc2.Resolve(path, l.Value)))
            {
                if (!found.Contains(reference, StringComparer.OrdinalIgnoreCase))
                {
                    found.Add(reference);
                    if (traverse)
                    {
                        CollectReferences(reference, true, found);
                    }
                }
            }
        }

        private ModelDoc2 Load(string path)
        {
            ModelDoc2 doc = GetOpenDocument(path);
            if (doc != null)
            {
                return doc;
            }
            var lines = ModelDoc2.ReadLines(path);
            doc = Path.GetExtension(path).ToUpper() == ".SLDASM"
                ? (ModelDoc2)new AssemblyDoc(this, path, lines)
                : new PartDoc(this, path, lines);
            _openDocs.Add(doc);
            foreach (var line in lines.Where(l => l.Key == "comp"))
            {
                string reference = ModelDoc2.Resolve(path, line.Value);
                if (File.Exists(reference))
                {
                    Load(reference);
                }
            }
            return doc;
        }
    }
}
