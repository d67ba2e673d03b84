/*
 * Node of the component tree shown by the color tool, holding a document's path, its written and
 * pending colors, its lock state and its own copy of the color labels. Assemblies are built locked
 * with no colors or labels, while parts start with NewColor equal to OldColor, so nothing counts
 * as changed until edited. ToEnumerable walks a node and all its descendants through CmdChildDoc
 * to produce the flat lists the view model's bulk commands work on. Property setters raise change
 * notifications so the tree view follows every edit.
 */
using Microsoft.Practices.Prism.ViewModel;
using ModelColorTool.Public;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ModelColorTool.ViewModel
{
    public class DocViewModel : NotificationObject
    {
        private DocViewModel _parentsDoc;
        /// <summary>
        /// Both constructors set this to an empty list, so traversal meets null only if a caller
        /// assigns it.
        /// </summary>
        private List<DocViewModel> _childDocs;
        private bool _isLock;
        private String _newColor;
        private String _oldColor;
        private List<ColorLabel> _labelList;
        private ColorLabel _selectLabel;
        private String _errorInfo;
        private Int32 _level = -1;

        /// <summary>
        /// Takes the display name separately from the path; the other constructor derives it from
        /// the path's file name.
        /// </summary>
        public DocViewModel(String docName, String docPath, String rgbColor, DocViewModel parents)
        {
            ChildDocs = new List<DocViewModel>();
            DocName = docName;
            DocPath = docPath;
            ParentsDoc = parents;
            // The extension check is case-insensitive, so "A.sldasm" is an assembly too. An
            // assembly has no color or labels and starts locked, which keeps random and label
            // coloring off it.
            if (Path.GetExtension(docPath).ToUpper() == ".SLDASM")
            {
                IsLock = true;
                NewColor = null;
                OldColor = null;
                LabelList = null;
            }
            else
            {
                NewColor = rgbColor;
                OldColor = rgbColor;
                // Each part clones the global label list, so selecting or editing labels on one
                // part doesn't change another's.
                LabelList = GlobalVar._colorLabels.Clone().ToList();
            }
        }

        public DocViewModel(String docPath, String rgbColor, DocViewModel parents)
        {
            ChildDocs = new List<DocViewModel>();
            DocName = Path.GetFileName(docPath);
            DocPath = docPath;
            ParentsDoc = parents;
            if (Path.GetExtension(docPath).ToUpper() == ".SLDASM")
            {
                IsLock = true;
                NewColor = null;
                OldColor = null;
                LabelList = null;
            }
            else
            {
                NewColor = rgbColor;
                OldColor = rgbColor;
                LabelList = GlobalVar._colorLabels.Clone().ToList();
            }
        }

        /// <summary>
        /// Depth in the tree: a root is 0, its child 1, its grandchild 2. -1 marks a value not yet
        /// computed; the value is cached on first read, so a later change of ParentsDoc does not
        /// update it.
        /// </summary>
        public Int32 Level
        {
            get
            {
                if(_level==-1)
                {
                    _level = _parentsDoc == null ? 0 : _parentsDoc.Level + 1;
                }
                return _level;
            }
        }

        /// <summary>
        /// 父级文档
        /// </summary>
        public DocViewModel ParentsDoc
        {
            set
            {
                _parentsDoc = value;
                this.RaisePropertyChanged(() => ParentsDoc);
            }
            get { return _parentsDoc; }
        }

        /// <summary>
        /// 子节点文档
        /// </summary>
        public List<DocViewModel> ChildDocs
        {
            set
            {
                _childDocs = value;
                this.RaisePropertyChanged(() => ChildDocs);
            }
            get { return _childDocs; }
        }

        /// <summary>
        /// 文档名称
        /// </summary>
        public String DocName { set; get; }
        
        /// <summary>
        /// 文档类型（SolidWork）
        /// </summary>
        public SWDocType DocType
        {
            // Derived from the path on each read: .SLDASM gives AssemblyDoc, .SLDPRT gives
            // PartDoc, and anything else gives UnkownDoc.
            get
            {
                switch (Path.GetExtension(DocPath).ToUpper())
                {
                    case ".SLDASM":
                        return SWDocType.AssemblyDoc;
                    case ".SLDPRT":
                        return SWDocType.PartDoc;
                    default:
                        return SWDocType.UnkownDoc;
                }
            }
        }

        /// <summary>
        /// 文档路径
        /// </summary>
        public String DocPath { set; get; }

        /// <summary>
        /// 所有改色按钮是否选中
        /// </summary>
        public bool IsLock
        {
            set
            {
                _isLock = value;
                this.RaisePropertyChanged(() => IsLock);
            }
            get { return _isLock; }
        }

        /// <summary>
        /// 每次改色结果(RGB格式，逗号间隔)
        /// </summary>
        public String NewColor
        {
            set
            {
                _newColor = value;
                this.RaisePropertyChanged(() => NewColor);
            }
            get { return _newColor; }
        }

        /// <summary>
        /// 之前颜色(RGB格式，逗号间隔)
        /// </summary>
        public String OldColor
        {
            get { return _oldColor; }
            set
            {
                _oldColor = value;
                this.RaisePropertyChanged(() => OldColor);
            }
        }

        /// <summary>
        /// 标签设定
        /// </summary>
        public List<ColorLabel> LabelList
        {
            get { return _labelList; }
            set
            {
                _labelList = value;
                this.RaisePropertyChanged(() => LabelList);
            }
        }

        /// <summary>
        /// 选择的标签
        /// </summary>
        public ColorLabel SelectLabel
        {
            get { return _selectLabel; }
            set
            {
                _selectLabel = value;
                this.RaisePropertyChanged(() => SelectLabel);
            }
        }


        /// <summary>
        /// 标签的Values属性结果
        /// </summary>
        public List<String> PropValueList { set; get; }

        /// <summary>
        /// 定位模型错误信息
        /// </summary>
        public String ErrorInfo
        {
            get => _errorInfo;
            set
            {
                _errorInfo = value;
                RaisePropertyChanged(() => ErrorInfo);
            }
        }

        /// <summary>
        /// Applies the action to this node first and then recurses into each child in order, so it
        /// visits the whole subtree pre-order.
        /// </summary>
        public void CmdChildDoc(Action<DocViewModel> action)
        {
            action.Invoke(this);
            if (ChildDocs != null)
            {
                foreach (var childDoc in ChildDocs)
                {
                    childDoc.CmdChildDoc(action);
                }
            }
        }

        /// <summary>
        /// 对树节点进行处理
        /// </summary>
        /// <param name="OnlyUnlock"></param>
        /// <returns></returns>
        public IEnumerable<DocViewModel> ToEnumerable(bool OnlyUnlock = true)
        {
            var docs = new List<DocViewModel>();
            
            // The filter is per node: children of a locked node are still visited and included
            // when unlocked, such as unlocked parts under a locked assembly.
            if (OnlyUnlock)
            {
                CmdChildDoc(d =>
                {
                    if (!d.IsLock)
                    {
                        docs.Add(d);
                    }
                });
            }
            else
            {
                CmdChildDoc(d => { docs.Add(d); });
            }

            return docs.Distinct();
        }
    }
}
