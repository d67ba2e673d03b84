/*
 * Connects to a running SolidWorks session and reads an assembly into a tree of DocViewModel
 * nodes. The tree is built either from its components (name, color, custom property values) or
 * from its file dependencies. It then changes or restores colors on components by display name or
 * on parts by path, selects components and redraws. LoadModel or ReloadModel sets the shared
 * _swApp, _swModel and _modelPath, and every color, selection and redraw method works on those
 * fields, so a load must succeed first. GlobalVar._progressBar is shown, advanced and closed
 * during loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using MD_SW_ConnectSW;
using MD_SW_ExMethod;
using ModelColorTool.ViewModel;
using ModelColorTool.Public;

namespace ModelColorTool.Interface {

    public class SldWorkService : I3DApp {

        private SldWorks _swApp;
        private ModelDoc2 _swModel;
        private string _modelPath;
        /// <summary>
        /// Cache of the documents already visited by GetDocTree, looked up by DocPath, so a file
        /// referenced from several assemblies gets one DocViewModel. ReloadModel clears it before
        /// each Document-mode load.
        /// </summary>
        private List<DocViewModel> docs = new List<DocViewModel>();

        #region 与SolidWorks相交互的辅助方法

        /// <summary>
        /// 获取零部件SolidWorks实用名
        /// </summary>
        /// <param name="displayName">零部件显示名</param>
        /// <returns></returns>
        private string GetCompUseName(string displayName) {
            // Works on the last '<' only: "Bolt<3>" gives "Bolt" plus "-" plus "3>" with the '>'
            // trimmed, which is "Bolt-3". A name with no '<' gives null.
            int lastIndex = displayName.LastIndexOf('<');
            if (lastIndex == -1) {
                return null;
            }
            return displayName.Remove(lastIndex) + "-" + displayName.Substring(lastIndex + 1).TrimEnd('>');
        }

        /// <summary>
        /// 获取零部件SolidWorks显示名
        /// </summary>
        /// <param name="useName">零部件实用名</param>
        /// <returns></returns>
        private string GetCompDisplayName(string useName) {
            string displayName = null;
            // Keeps the parent path up to the last '/', which GetComponentByName needs for a
            // component inside a subassembly, and turns the last '-' after it into angle brackets,
            // so "Sub1-1/Part1-2" gives "Sub1-1/Part1<2>"; a name without '-' there gives null.
            string parentPath = "";
            int index = useName.LastIndexOf('/');
            if (index != -1) {
                parentPath = useName.Remove(index + 1);
                useName = useName.Substring(index + 1);
            }
            // A name with no '/' keeps an empty parentPath, so "Part1-2" simply becomes
            // "Part1<2>".
            int lastIndex = useName.LastIndexOf('-');
            if (lastIndex != -1) {
                displayName = parentPath + useName.Remove(lastIndex) + "<" + useName.Substring(lastIndex + 1) + ">";
            }
            return displayName;
        }

        /// <summary>
        /// 设置材质属性
        /// </summary>
        /// <param name="optical"></param>属性
        /// <param name="rgbColor"></param>颜色
        /// <param name="matProp"></param>
        /// <returns></returns>
        private bool SetMaterialProperty(string optical, string rgbColor, ref double[] matProp) {
            // A color equal to AppConst.NULL means "leave unchanged": false is returned and
            // matProp is not touched, so callers write nothing back.
            if (rgbColor == AppConst.NULL)
            {
                return false;
            }
            byte r, g, b;
            // A color string that cannot be parsed throws instead of returning false, so callers
            // see an exception rather than a silent skip.
            if (!DataConverAndVer.ColorStrToRgb(rgbColor, out r, out g, out b))
            {
                throw new Exception(rgbColor + "颜色转换失败。");
            }
            // A null array means the object has no color of its own yet, so a nine-element array
            // is created whose indices 3 to 8 hold the same values as the DARK preset.
            if (matProp == null)
            {
                matProp = new double[9];
                matProp[3] = 1;
                matProp[4] = 1;
                matProp[5] = 1;
                matProp[6] = 0.2;
                matProp[7] = 0;
                matProp[8] = 0;
            }
            // Bytes are scaled into 0..1: 255 gives 1.0 and 128 gives about 0.502.
            matProp[0] = Convert.ToDouble(r) / 255;
            matProp[1] = Convert.ToDouble(g) / 255;
            matProp[2] = Convert.ToDouble(b) / 255;
            // The presets differ only in indices 6 to 8, and TRANSPARENT is the only one that sets
            // index 7 above zero. An unknown optical value keeps whatever indices 3 to 8 already
            // held.
            switch (optical)
            {
                case AppConst.DARK:
                    matProp[3] = 1;
                    matProp[4] = 1;
                    matProp[5] = 1;
                    matProp[6] = 0.2;
                    matProp[7] = 0;
                    matProp[8] = 0;
                    break;
                case AppConst.BRIGHT:
                    matProp[3] = 1;
                    matProp[4] = 1;
                    matProp[5] = 1;
                    matProp[6] = 0.025;
                    matProp[7] = 0;
                    matProp[8] = 0.1;
                    break;
                case AppConst.STANDARD:
                    matProp[3] = 1;
                    matProp[4] = 1;
                    matProp[5] = 1;
                    matProp[6] = 0.31;
                    matProp[7] = 0;
                    matProp[8] = 0;
                    break;
                case AppConst.TRANSPARENT:
                    matProp[3] = 1;
                    matProp[4] = 1;
                    matProp[5] = 1;
                    matProp[6] = 0.31;
                    matProp[7] = 0.5;
                    matProp[8] = 0;
                    break;
            }
            return true;
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="modelDoc"></param>模型操作
        /// <param name="custom"></param>获取自定义属性
        /// <param name="config"></param>获取配置特定属性
        /// <returns></returns>
        private List<string> GetPropertyValue(ModelDoc2 modelDoc2, List<string> PropNames, bool custom, bool config) {
            // Values are appended in a fixed order: document-level properties first (empty
            // configuration name), then those of the active configuration. A null result from
            // either source adds nothing.
            List<string> vals = new List<string>();
            if (custom)
            {
                CustomPropertyManager customPropMgr = modelDoc2.Extension.get_CustomPropertyManager("");
                string[] temStrings = ReadProperty(customPropMgr, PropNames);
                if (temStrings != null)
                {
                    vals.AddRange(temStrings);
                }
            }
            if (config)
            {
                CustomPropertyManager configPropMgr = modelDoc2.ConfigurationManager.ActiveConfiguration.CustomPropertyManager;
                string[] temStrings = ReadProperty(configPropMgr, PropNames);
                if (temStrings != null)
                {
                    vals.AddRange(temStrings);
                }
            }
            return vals;
        }

        /// <summary>
        /// 读取属性
        /// </summary>
        /// <param name="custPropMgr"></param>自定义属性管理器
        /// <param name="PropNames"></param>属性名称
        private string[] ReadProperty(CustomPropertyManager custPropMgr, List<string> PropNames) {
            // With no names given, every value is read, and the names and types that GetAll
            // returns are discarded.
            if (PropNames == null || PropNames.Count == 0)
            {
                object cusPropNames = null;
                object cusPropTypes = null;
                object cusPropValues = null;
                custPropMgr.GetAll(ref cusPropNames, ref cusPropTypes, ref cusPropValues);
                if (cusPropValues == null)
                {
                    return null;
                }
                else
                {
                    // Distinct drops repeated values, so two properties with the same value give
                    // one entry, and the count no longer matches the number of properties.
                    return ((string[])cusPropValues).Distinct().ToArray();
                }
            }
            else
            {
                // With names given, there is one entry per name in the order passed, so positions
                // line up with PropNames.
                List<string> tempStrings = new List<string>();
                foreach (string item in PropNames)
                {
                    tempStrings.Add(custPropMgr.Get(item));
                }
                return tempStrings.ToArray();
            }
        }

        //递归获取模型文件引用关系
        private void GetDocTree(string path, DocViewModel parentsDoc, DocViewModel totalAsm)
        {
            double[] matProp;
            string[] deps;
            DocViewModel childDoc;
            // Only assemblies are expanded. A part reached here adds no children and ends the
            // recursion on that branch.
            if (Path.GetExtension(path).ToUpper() == ".SLDASM")
            {
                // The dependency list is read one level deep, and the recursive call below walks
                // the deeper levels.
                deps = (string[])_swApp.GetDocumentDependencies2(path, false, true, false);
                if (deps != null)
                {
                    // Starting at index 1 and stepping by two reads every second entry as a file
                    // path. Only paths that exist on disk are followed.
                    for (int i = 1; i < deps.Length; i += 2)
                    {
                        if (File.Exists(deps[i]))
                        {
                            childDoc = docs.Find(d => d.DocPath == deps[i]);
                            if (childDoc == null)
                            {
                                // Only documents already open in SolidWorks are read. An unopened
                                // one is skipped, but the progress bar is still advanced so its
                                // count stays in step.
                                ModelDoc2 swDoc = (ModelDoc2)_swApp.GetOpenDocument(deps[i]);
                                if (swDoc == null)
                                {
                                    GlobalVar._progressBar.Value++;
                                    continue;
                                }
                                matProp = (double[])swDoc.MaterialPropertyValues;
                                // The 0..1 color components are scaled back to 0..255 without
                                // rounding, so 0.5 is written as 127.5.
                                string color = string.Format("{0},{1},{2}", matProp[0] * 255, matProp[1] * 255, matProp[2] * 255);
                                childDoc = new DocViewModel(deps[i], color, parentsDoc);
                                childDoc.PropValueList = GetPropertyValue(swDoc, null, true, true);
                                docs.Add(childDoc);
                                GlobalVar._progressBar.Value++;
                            }
                            // A cached child is still attached under this parent, so a shared file
                            // appears under every assembly that uses it.
                            parentsDoc.ChildDocs.Add(childDoc);
                            GetDocTree(deps[i], childDoc, totalAsm);
                        }
                    }
                }
            }
        }

        //获取装配体中零件的引用关系
        private void GetCompTree(Component2 comp, DocViewModel parentsDoc)
        {
            // A suppressed component is skipped together with its whole subtree, but it still
            // advances the progress bar by one.
            if (comp.IsSuppressed())
            {
                GlobalVar._progressBar.Value++;
                return;
            }
            double[] matProp = (double[])comp.MaterialPropertyValues;
            // Without a color override, MaterialPropertyValues is null and the node shows "无"
            // instead of an RGB string.
            string color = matProp != null ? string.Format("{0},{1},{2}", matProp[0] * 255, matProp[1] * 255, matProp[2] * 255) : "无";
            // Name2 is converted by GetCompDisplayName into the angle-bracket form that
            // RemoveCompColor, SetCompColor and SelectionComponent later turn back with
            // GetCompUseName.
            DocViewModel item = new DocViewModel(GetCompDisplayName(comp.Name2), comp.GetPathName(), color, parentsDoc);
            item.PropValueList = GetPropertyValue(comp.GetModelDoc2(), null, true, true);
            parentsDoc.ChildDocs.Add(item);
            // The bar advances once for each component that is not suppressed, matching the count
            // given to the bar in ReloadModel.
            GlobalVar._progressBar.Value++;
            var subComps = comp.GetChildren();
            if (subComps != null)
            {
                foreach (Component2 subComp in (IEnumerable<object>)subComps)
                {
                    GetCompTree(subComp, item);
                }
            }
        }

        #endregion

        #region 对接方法区域

        public bool Connection() {
            // Returns true only when ConnectSW.iSwApp currently holds a session, which is stored
            // for later calls.
            _swApp = ConnectSW.iSwApp;
            if (_swApp == null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="docPath"></param>装配模型路径，为空时打开当前活动模型
        /// <param name="load"></param>加载模式
        /// <returns></returns>
        public DocViewModel LoadModel(ref string docPath, AsmLoadMode load) {
            try {
                _swApp = ConnectSW.iSwApp;
                if (_swApp == null) {
                    return null;
                }
                // The progress bar is shown through the main window's Dispatcher so the UI work
                // runs on its thread.
                MainWinMsgMethod._mainWin.Dispatcher.Invoke(new Action(() => {
                    GlobalVar._progressBar.Show("正在打开模型...", 1);
                }));
                // An empty path means "use the active document", which must be an assembly.
                // Otherwise the file is opened and then activated.
                if (string.IsNullOrEmpty(docPath)) {
                    _swModel = _swApp.ActiveDoc;
                    if (_swModel != null) {
                        if (Path.GetExtension(_swModel.GetPathName()).ToUpper() != ".SLDASM") {
                            MainWinMsgMethod.MsgBox("当前活动模型非装配体文件。");
                            return null;
                        }
                    } else {
                        MainWinMsgMethod.MsgBox("当前对接SolidWorks未打开模型。");
                        return null;
                    }
                } else {
                    _swModel = SW_ExMethod.MD_SW_OpenDoc(_swApp, docPath);
                    _swApp.ActivateDoc(docPath);
                }
                GlobalVar._progressBar.Value = 1;
            } catch (System.Exception err) {
                MainWinMsgMethod.MsgErrorBox("打开失败：" + err.Message);
                return null;
            } finally {
                // The finally block also runs on the early returns, so the bar is closed before
                // ReloadModel shows its own.
                GlobalVar._progressBar.Close();
            }

            return ReloadModel(load);
        }

        //重新加载模型
        public DocViewModel ReloadModel(AsmLoadMode load) {
            // This flag lets a COMException raised before the path is read, such as from a closed
            // model, return null without a message box.
            bool pathNotRead = true;
            try {
                if (_swModel == null) {
                    return null;
                }
                _modelPath = _swModel.GetPathName();
                pathNotRead = false;
                AssemblyDoc swAsm = (AssemblyDoc)_swModel;
                // Lightweight components are resolved first so that their model documents, colors
                // and properties can be read by GetCompTree.
                if (swAsm.GetLightWeightComponentCount() > 0) {
                    swAsm.ResolveAllLightweight();
                }
                DocViewModel totalAsm = null;
                switch (load) {
                    case AsmLoadMode.Component:
                        totalAsm = new DocViewModel(Path.GetFileName(_modelPath), _modelPath, null, null);
                        // The bar's maximum counts components at all levels, while
                        // GetComponents(true) returns only the top level. The recursion in
                        // GetCompTree covers the rest and advances the bar once per component.
                        GlobalVar._progressBar.Show("正在读取组件信息...", swAsm.GetComponentCount(false));
                        var comps = swAsm.GetComponents(true);
                        if (comps != null) {
                            foreach (Component2 comp in (IEnumerable<object>)comps) {
                                GetCompTree(comp, totalAsm);
                            }
                        }
                        break;
                    case AsmLoadMode.Document:
                        totalAsm = new DocViewModel(_modelPath, null, null);
                        // The dependency array holds two entries per file, so half its length is
                        // used as the number of files.
                        GlobalVar._progressBar.Show("正在读取零件信息...", _swModel.GetDependencies2(true, true, false).Length / 2);
                        docs.Clear();
                        GetDocTree(_modelPath, totalAsm, totalAsm);
                        break;
                }
                return totalAsm;
            } catch (COMException cer) {
                if (pathNotRead) {
                    return null;
                }
                MainWinMsgMethod.MsgErrorBox("模型加载失败：" + cer.Message);
                return null;
            } catch (System.Exception err) {
                MainWinMsgMethod.MsgErrorBox("模型加载失败：" + err.Message);
                return null;
            } finally {
                GlobalVar._progressBar.Close();
            }
        }

        /// <summary>
        /// 检查当前模型的是否已经激活
        /// </summary>
        /// <returns></returns>
        public bool CheckActivityModel() {
            // Reuses the path saved by ReloadModel. If activation gives no document, the file is
            // opened again. Returns true when a model is available afterwards.
            _swModel = _swApp.ActivateDoc(_modelPath);
            if (_swModel == null) {
                _swModel = SW_ExMethod.MD_SW_OpenDoc(_swApp, _modelPath);
            }
            return _swModel != null;
        }

        /// <summary>
        /// Redraws and rebuilds, then switches to the named view "*等轴侧" and zooms to fit, in that
        /// order.
        /// </summary>
        public void WindowRedraw()
        {
            _swModel.WindowRedraw();
            _swModel.EditRebuild3();
            _swModel.ShowNamedView2("*等轴侧", 7);
            _swModel.ViewZoomtofit2();
        }

        /// <summary>
        /// 还原颜色
        /// </summary>
        /// <param name="compName"></param>
        public void RemoveCompColor(string compName) {
            // Does nothing unless the stored model is an assembly, and the display name is
            // converted back to the form GetComponentByName takes.
            if (_swModel.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY) {
                AssemblyDoc assy = (AssemblyDoc)_swModel;
                var comp = assy.GetComponentByName(GetCompUseName(compName));
                comp.RemoveMaterialProperty();
            }
        }

        /// <summary>
        /// 还原零件实体颜色
        /// </summary>
        /// <param name="docPath"></param>零件路径
        /// <param name="powerfully"></param>删除所有自定义特征
        public void RemovePartColor(string docPath, bool powerfully) {
            // The part is looked up among documents open in the session, and a path that is not
            // open or not a part is ignored.
            ModelDoc2 part = (ModelDoc2)_swApp.GetOpenDocumentByName(docPath);
            if (part == null) {
                return;
            }
            if (part.GetType() != (int)swDocumentTypes_e.swDocPART) {
                return;
            }
            // If removal reports failure, it is retried with the document made visible, then
            // rebuilt and hidden again.
            if (!part.Extension.RemoveMaterialProperty((int)swInConfigurationOptions_e.swAllConfiguration, "")) {
                part.Visible = true;
                part.Extension.RemoveMaterialProperty((int)swInConfigurationOptions_e.swAllConfiguration, "");
                part.EditRebuild3();
                part.Visible = false;
            }
            // With powerfully set, overrides are also cleared from every feature, then from each
            // body of type 0 and each face of those bodies, in all configurations.
            if (powerfully) {
                //清除特征颜色
                var feature = part.FirstFeature();
                while (feature != null) {
                    feature.RemoveMaterialProperty2((int)swInConfigurationOptions_e.swAllConfiguration, "");
                    feature = feature.GetNextFeature();
                }
                //清除实体颜色
                PartDoc partdoc = part as PartDoc;
                foreach (Body2 body2 in (IEnumerable<object>)partdoc.GetBodies(0)) {
                    body2.RemoveMaterialProperty((int)swInConfigurationOptions_e.swAllConfiguration, ""); //清除实体材质
                    foreach (Face2 face in (IEnumerable<object>)body2.GetFaces()) {
                        face.RemoveMaterialProperty2((int)swInConfigurationOptions_e.swAllConfiguration, "");
                    }
                }
            }
            part.WindowRedraw();
        }

        /// <summary>
        /// 更改颜色
        /// </summary>
        /// <param name="compName"></param>
        /// <param name="rgbColor"></param>
        public void SetCompColor(string compName, string rgbColor, string optical) {
            if (_swModel.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY) {
                AssemblyDoc assy = (AssemblyDoc)_swModel;
                var comp = assy.GetComponentByName(GetCompUseName(compName));
                // The current override array is read first so SetMaterialProperty keeps indices
                // that the optical preset does not set. It is written back only when that method
                // returns true.
                var matProp = (double[])comp.MaterialPropertyValues;
                if (SetMaterialProperty(optical, rgbColor, ref matProp))
                {
                    comp.MaterialPropertyValues = matProp;
                }
            }
        }

        /// <summary>
        /// 更改零件实体颜色
        /// </summary>
        /// <param name="docPath"></param>
        /// <param name="rgbColor"></param>
        public void SetPartColor(string docPath, string rgbColor, string optical)
        {
            ModelDoc2 part = (ModelDoc2)_swApp.GetOpenDocumentByName(docPath);
            if (part == null)
            {
                return;
            }
            // Same flow as SetCompColor, but on the part document's own color, followed by a
            // redraw of that part.
            var matProp = (double[])part.MaterialPropertyValues;
            if (SetMaterialProperty(optical, rgbColor, ref matProp))
	        {
                part.MaterialPropertyValues = matProp;
                part.WindowRedraw();
	        }
        }

        /// <summary>
        /// 选中组件
        /// </summary>
        /// <param name="compName"></param>
        public void SelectionComponent(string compName) {
            try {
                // Any failure, such as a cast error when the model is not an assembly, is
                // swallowed and leaves the selection cleared.
                _swModel.ClearSelection();
                AssemblyDoc assy = (AssemblyDoc)_swModel;
                assy.GetComponentByName(GetCompUseName(compName)).Select(true);
            } catch (Exception) {
            }
        }

        /// <summary>
        /// 清除选择
        /// </summary>
        public void ClearSelection() {
            try {
                if (_swModel != null) {
                    _swModel.ClearSelection();
                }
            } catch (Exception) {
                // Any exception here is reported to the user as the model having been closed.
                MainWinMsgMethod.MsgErrorBox("模型已经被关闭。");
            }
        }
        #endregion
    }
}
