/*
 * Drives the assembly coloring window. It loads an assembly's component tree from the 3D
 * application, lets the user set colors per node by hand, by label or at random, and then writes
 * those colors back or clears them. Load commands run on a background task, replace RootDocs with
 * the loaded document's children, and then auto-match labels. Bulk commands flatten the tree
 * through PackagedTreeToList, taking either all nodes or only unlocked ones, so IsLock decides
 * which nodes random coloring and label matching may touch. OkCommand and CleanCommand need a
 * loaded tree, a live connection and a still-active model, and they report progress on the shared
 * progress bar.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Smart3dStyles.Control;
using ModelColorTool.Interface;
using ModelColorTool.Public;
using ModelColorTool.View;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using DialogResult = System.Windows.Forms.DialogResult;

namespace ModelColorTool.ViewModel
{
    public class AsmColorViewModel : NotificationObject
    {
        private bool _isAllLock;
        private AsmLoadMode _loadMode;
        private bool _labelEnable;

        /// <summary>
        /// Gateway to the 3D application; every load, select, color and clear call goes through
        /// this one instance, and LoadMode tells it whether nodes are addressed as components by
        /// name or as documents by path.
        /// </summary>
        private I3DApp _3DApp = new SldWorkService();
        /// <summary>
        /// Top-level nodes of the loaded tree: the children of the loaded document, not the
        /// document itself. It becomes null after a failed mode reload.
        /// </summary>
        private List<DocViewModel> _rootDocs = new List<DocViewModel>();
        /// <summary>
        /// Nodes currently multi-selected in the tree; the Multiple* commands act on exactly this
        /// list.
        /// </summary>
        private List<DocViewModel> _selectedTreeNodes = new List<DocViewModel>();

        /// <summary>
        /// Starts in document mode, so colors are written to part files by path until the user
        /// toggles the mode.
        /// </summary>
        public AsmColorViewModel()
        {
            LoadMode = AsmLoadMode.Document;
            LabelEnable = true;
        }

        /// <summary>
        /// Wraps the progress bar held in GlobalVar, so setting it replaces the instance for every
        /// reader of GlobalVar, not just this view model.
        /// </summary>
        public ProgressBarViewModel MyProgressBar
        {
            get => GlobalVar._progressBar;
            set => GlobalVar._progressBar=value;
        }

        public String ActiveModelPath { set; get; }

        public bool IsAllLock
        {
            set
            {
                _isAllLock = value;
                RaisePropertyChanged(() => IsAllLock);
            }
            get => _isAllLock;
        }

        public AsmLoadMode LoadMode
        {
            set
            {
                _loadMode = value;
                RaisePropertyChanged(() => LoadMode);
            }
            get => _loadMode;
        }

        public bool LabelEnable
        {
            set
            {
                _labelEnable = value;
                RaisePropertyChanged(() => LabelEnable);
            }
            get => _labelEnable;
        }

        public List<DocViewModel> RootDocs
        {
            set
            {
                _rootDocs = value;
                RaisePropertyChanged(() => RootDocs);
            }
            get => _rootDocs;
        }

        public List<DocViewModel> SelectedTreeNodes
        {
            set
            {
                _selectedTreeNodes = value;
                RaisePropertyChanged(() => SelectedTreeNodes);
            }
            get => _selectedTreeNodes;
        }

        /// <summary>
        /// Loads whatever model is currently active in the 3D application on a background task; if
        /// nothing comes back, the existing tree is kept unchanged.
        /// </summary>
        public DelegateCommand ActiveDocCommand =>
            new DelegateCommand(() =>
            {
                Task loadTask = new Task(() =>
                    {
                        string activeModelPath = null;
                        DocViewModel activeDoc = _3DApp.LoadModel(ref activeModelPath, LoadMode);

                        if (activeDoc == null)
                        {
                            return;
                        }

                        RootDocs = activeDoc.ChildDocs;
                        // Runs after RootDocs is replaced so label matching sees the new nodes,
                        // and it locks every node it matches.
                        AutoMatchingLabelCommandExecute();
                    }
                );
                loadTask.Start();
            });

        /// <summary>
        /// Flips the mode before reloading, so the reload already uses the new mode; for example,
        /// Component becomes Document and the tree is rebuilt from part documents.
        /// </summary>
        public DelegateCommand ModeChangeCommand =>
            new DelegateCommand(() =>
            {
                switch (LoadMode)
                {
                    case AsmLoadMode.Component:
                        LoadMode = AsmLoadMode.Document;
                        break;
                    case AsmLoadMode.Document:
                        LoadMode = AsmLoadMode.Component;
                        break;
                }

                Task loadTask = new Task(() =>
                    {
                        DocViewModel activeDoc = _3DApp.ReloadModel(LoadMode);

                        if (activeDoc == null)
                        {
                            // Unlike the load commands, a failed reload clears the tree, since the
                            // old nodes were built for the other mode.
                            RootDocs = null;
                            return;
                        }

                        RootDocs = activeDoc.ChildDocs;
                        AutoMatchingLabelCommandExecute();
                    }
                );
                loadTask.Start();
            });

        public DelegateCommand SelectFileCommand =>
            new DelegateCommand(() =>
            {
                // Returns null when the dialog is cancelled, and then nothing is loaded.
                string filePath = AppMethod.FilesSelectionBox("装配体|*.SLDASM");
                if (filePath == null)
                {
                    return;
                }

                Task loadTask = new Task(() =>
                    {
                        // filePath is passed by reference, so the service may replace it with the
                        // path it actually opened.
                        DocViewModel activeDoc = _3DApp.LoadModel(ref filePath, LoadMode);

                        if (activeDoc == null)
                        {
                            return;
                        }

                        RootDocs = activeDoc.ChildDocs;
                        AutoMatchingLabelCommandExecute();
                    }
                );
                loadTask.Start();
            });

        /// <summary>
        /// Opens the label settings window centered on the main window; if the user applies, it
        /// re-matches labels on every node, locked ones included.
        /// </summary>
        public DelegateCommand<Smart3dWindow> LabelEnableChangeCommand =>
            new DelegateCommand<Smart3dWindow>(
                (Smart3dWindow mainWin) =>
                {
                    LabelSettingView labelSetWin = new LabelSettingView();

                    if (mainWin.WindowState == WindowState.Maximized)
                    {
                        labelSetWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    else
                    {
                        labelSetWin.WindowStartupLocation = WindowStartupLocation.Manual;
                        // Manual centering: with the main window at Left 100 and Width 1000 and a
                        // dialog 400 wide, Left becomes 100 + (1000 - 400) / 2 = 400; Top is
                        // worked out the same way.
                        labelSetWin.Left = mainWin.Left + ((mainWin.Width - labelSetWin.Width) / 2);
                        labelSetWin.Top = mainWin.Top + ((mainWin.Height - labelSetWin.Height) / 2);
                    }

                    var result = labelSetWin.ShowDialog();

                    //如果用户点击了应用按钮，遍历所有文件节点，匹配pro属性和颜色标签
                    if (result == true)
                    {
                        var docsList = PackagedTreeToList(false);
                        foreach (var doc in docsList)
                        {
                            // Each node gets its own copy of the edited global label list, so
                            // later changes to one node's list don't reach the others.
                            doc.LabelList = GlobalVar._colorLabels.Clone().ToList();
                            if (doc.LabelList != null)
                            {
                                // The first property value, in list order, that equals a label
                                // caption wins; the node is then locked so random coloring leaves
                                // it alone.
                                foreach (var text in doc.PropValueList)
                                {
                                    //如果该文件存在values属性
                                    var label = doc.LabelList.Find(l => l.Caption == text);
                                    if (label != null)
                                    {
                                        doc.SelectLabel = label;
                                        doc.NewColor = doc.SelectLabel.RgbColor;
                                        doc.IsLock = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                });

        /// <summary>
        /// Toggles the shared lock state and pushes it onto every node, overwriting any per-node
        /// lock the user set.
        /// </summary>
        public DelegateCommand AllLockCommand =>
            new DelegateCommand(
                () =>
                {
                    IsAllLock = !IsAllLock;
                    var docsList = PackagedTreeToList(false);
                    foreach (var doc in docsList)
                    {
                        doc.IsLock = IsAllLock;
                    }
                });

        public DelegateCommand<DocViewModel> LockCommand =>
            new DelegateCommand<DocViewModel>(
                (DocViewModel docViewModel) =>
                {
                    docViewModel.IsLock = !docViewModel.IsLock;
                });

        /// <summary>
        /// Prefills the shared color dialog with the node's current color when NewColor parses as
        /// R,G,B; otherwise the dialog keeps whatever color it last showed.
        /// </summary>
        public DelegateCommand<DocViewModel> EditColorCommand =>
            new DelegateCommand<DocViewModel>(
                (DocViewModel doc) =>
                {
                    if (DataConverAndVer.ColorStrToRgb(doc.NewColor, out Byte r, out Byte g, out Byte b))
                    {
                        Color oldColor = Color.FromArgb(r, g, b);
                        GlobalVar._colorDialog.Color = oldColor;
                    }

                    if (GlobalVar._colorDialog.ShowDialog() == DialogResult.OK)
                    {
                        Color newColor = GlobalVar._colorDialog.Color;
                        // Colors are stored as decimal "R,G,B" text, so red is "255,0,0"; the
                        // label lookup compares this exact string, so a label is selected only
                        // when its RgbColor is written the same way, and otherwise SelectLabel
                        // becomes null.
                        doc.NewColor =
                            $"{newColor.R},{newColor.G},{newColor.B}";
                        var label = doc.LabelList.Find(d => d.RgbColor == doc.NewColor);
                        doc.SelectLabel = label;
                    }
                });

        /// <summary>
        /// Gives each unlocked non-assembly node a random color; locked nodes, including every
        /// label-matched one, keep their color.
        /// </summary>
        public DelegateCommand RandomColorCommand =>
            new DelegateCommand(
                () =>
                {
                    // The default argument returns unlocked nodes only, so an empty list means
                    // everything is locked or nothing is loaded.
                    var docCollection = PackagedTreeToList();
                    if (docCollection.Count == 0)
                    {
                        MainWinMsgMethod.MsgWarnBox("该功能是对未加锁项随机添加颜色，未发现解锁项。");
                        return;
                    }

                    foreach (var doc in docCollection)
                    {
                        if (doc.DocType != SWDocType.AssemblyDoc)
                        {
                            doc.NewColor = GetRandomRgbColor();
                            if (doc.LabelList != null)
                            {
                                var label = doc.LabelList.Find(d => d.RgbColor == doc.NewColor);
                                doc.SelectLabel = label;
                            }
                        }
                    }
                });

        public DelegateCommand AutoMatchingLabelCommand { set; get; }

        public DelegateCommand<DocViewModel> LabelChangedCommand =>
            new DelegateCommand<DocViewModel>(
                (DocViewModel doc) =>
                {
                    // Acts only when the chosen label really changes the color; it then takes the
                    // label's color and locks the node against random recoloring.
                    if (doc.SelectLabel != null && doc.NewColor != doc.SelectLabel.RgbColor)
                    {
                        doc.NewColor = doc.SelectLabel.RgbColor;
                        doc.IsLock = true;
                    }
                });

        public DelegateCommand MultipleLockCommand =>
            new DelegateCommand(
                () =>
                {
                    foreach (var doc in SelectedTreeNodes)
                    {
                        doc.IsLock = true;
                    }
                });

        public DelegateCommand MultipleUnlockCommand =>
            new DelegateCommand(
                () =>
                {
                    foreach (var doc in SelectedTreeNodes)
                    {
                        doc.IsLock = false;
                    }
                });

        /// <summary>
        /// Applies one dialog color to all selected parts; unlike EditColorCommand, the dialog is
        /// not prefilled from any node.
        /// </summary>
        public DelegateCommand MultipleEditColorCommand =>
            new DelegateCommand(
                () =>
                {
                    if (GlobalVar._colorDialog.ShowDialog() == DialogResult.OK)
                    {
                        Color newColor = GlobalVar._colorDialog.Color;
                        foreach (var doc in SelectedTreeNodes)
                        {
                            // Assemblies are skipped, since they carry no color of their own.
                            if (doc.DocType != SWDocType.AssemblyDoc)
                            {
                                doc.NewColor = $"{newColor.R},{newColor.G},{newColor.B}";

                                var label = doc.LabelList.Find(d => d.RgbColor == doc.NewColor);
                                doc.SelectLabel = label;
                            }
                        }
                    }
                });

        /// <summary>
        /// Removes colors from every node in the tree after the same three checks as OkCommand: a
        /// loaded tree, a live connection and a still-active model.
        /// </summary>
        public DelegateCommand CleanCommand =>
            new DelegateCommand(async () =>
                {
                    if (RootDocs == null || RootDocs.Count == 0)
                    {
                        MainWinMsgMethod.MsgBox("请加载模型。");
                        return;
                    }

                    if (_3DApp.Connection() == false)
                    {
                        MainWinMsgMethod.MsgBox("SolidWork连接失败。");
                        return;
                    }

                    if (!_3DApp.CheckActivityModel())
                    {
                        MainWinMsgMethod.MsgBox("当前加载模型已断开连接，请重新加载。");
                        return;
                    }

                    // Defaults to the plain clear; only document mode asks, because component mode
                    // never reads the choice.
                    var clearResult = MessageDialogResult.Affirmative;

                    if (LoadMode == AsmLoadMode.Document)
                    {
                        var settings = new MetroDialogSettings()
                        {
                            AffirmativeButtonText = "普通清除",
                            NegativeButtonText = "强力清除",
                        };
                        // Affirmative keeps the plain clear of part-level color; Negative asks for
                        // a full clear of body, feature and face colors and reaches
                        // RemovePartColor as the bool argument.
                        clearResult = await MainWinMsgMethod.CustomMsgBox(
                            "\"强力清除\"清除零件全部颜色（实体、特征、面）。\r\n" +
                            "    \"普通清除\"仅清除零件层颜色。",
                            "清除选择",
                            MessageDialogStyle.AffirmativeAndNegative,
                            settings);
                    }

                    //用一个线程执行
                    Task clearTask = new Task(delegate
                        {
                            //移除颜色
                            try
                            {
                                var docsCollection = PackagedTreeToList(false);

                                // The maximum is the node count plus one, and the extra step is
                                // the final redraw; for example, 5 nodes give a maximum of 6.
                                MyProgressBar.Show("正在移除外观...", docsCollection.Count + 1);
                                foreach (var doc in PackagedTreeToList(false))
                                {
                                    switch (LoadMode)
                                    {
                                        case AsmLoadMode.Component:
                                            _3DApp.RemoveCompColor(doc.DocName);
                                            break;
                                        case AsmLoadMode.Document:
                                            _3DApp.RemovePartColor(doc.DocPath, clearResult == MessageDialogResult.Negative);
                                            break;
                                    }

                                    // OldColor becomes a placeholder text that never equals an
                                    // R,G,B string, so a following OkCommand treats every node
                                    // with a NewColor as changed and writes it again.
                                    doc.OldColor = "无";
                                    MyProgressBar.Value += 1;
                                }

                                MyProgressBar.Title = "正在重新渲染模型视图...";
                                _3DApp.WindowRedraw();
                                MyProgressBar.Value += 1;
                                MainWinMsgMethod.MsgBox("任务完成");
                            }
                            catch (COMException)
                            {
                                MainWinMsgMethod.MsgErrorBox("模型已经被关闭，请重新打开。");
                            }
                            catch (Exception ex)
                            {
                                MainWinMsgMethod.MsgErrorBox("模型重绘失败：" + ex.Message);
                            }
                            finally
                            {
                                // Runs on every path, so the progress bar never stays open after
                                // an error.
                                MyProgressBar.Close();
                            }
                        }
                    );

                    clearTask.Start();
                }
            );

        /// <summary>
        /// Writes the pending colors to the 3D application on a background task and then redraws
        /// the view.
        /// </summary>
        public DelegateCommand OkCommand =>
            new DelegateCommand(() =>
            {
                Task colorTask = new Task(() =>
                {
                    //see:http://help.solidworks.com/zh-CN/SolidWorks/2013/CSharp/api/sldworks.ModelDocExtension.SetMaterialPropertyValues2.html
                    //see:http://help.solidworks.com/zh-CN/solidworks/2014/chinesesimplified/api/sldworksapi/Apply_Custom_Material_Colors_to_Solid_Body_With_CSharp.htm
                    if (RootDocs == null || RootDocs.Count == 0)
                    {
                        MainWinMsgMethod.MsgBox("请加载模型。");
                        return;
                    }

                    if (_3DApp.Connection() == false)
                    {
                        MainWinMsgMethod.MsgBox("SolidWork连接失败。");
                        return;
                    }

                    if (!_3DApp.CheckActivityModel())
                    {
                        MainWinMsgMethod.MsgBox("当前加载模型已断开连接，请重新加载。");
                        return;
                    }

                    try
                    {
                        // Keeps only nodes whose color differs from what was last written; for
                        // example, NewColor "0,128,255" with OldColor "0,128,255" is skipped. The
                        // filter is lazy and runs once for Count and again for the loop.
                        var docsCollection = from doc in PackagedTreeToList(false)
                            where doc.NewColor != null && doc.OldColor != doc.NewColor
                            select doc;

                        // As in CleanCommand, the extra step beyond the node count stands for the
                        // redraw.
                        MyProgressBar.Show("正在着色...", docsCollection.Count() + 1);
                        foreach (var doc in docsCollection)
                        {
                            // Uses the selected label's optics, or the default when no label is
                            // selected or the label has none.
                            var opticsName = doc.SelectLabel?.Optics ?? AppConst.DEFAULT;
                            switch (LoadMode)
                            {
                                case AsmLoadMode.Component:
                                    _3DApp.SetCompColor(
                                        doc.DocName,
                                        doc.NewColor,
                                        opticsName);
                                    break;
                                case AsmLoadMode.Document:
                                    _3DApp.SetPartColor(
                                        doc.DocPath,
                                        doc.NewColor,
                                        opticsName);
                                    break;
                            }

                            // Recording the written color makes a repeated OK skip this node until
                            // its color changes again.
                            doc.OldColor = doc.NewColor;
                            MyProgressBar.Value++;
                        }

                        MyProgressBar.Title = "正在重新渲染模型视图...";
                        _3DApp.WindowRedraw();
                        MyProgressBar.Value++;
                        MainWinMsgMethod.MsgBox("任务完成");
                    }
                    catch (COMException ex)
                    {
                        MainWinMsgMethod.MsgErrorBox("模型调用异常：" + ex.Message);
                    }
                    catch (Exception ex)
                    {
                        MainWinMsgMethod.MsgErrorBox("模型渲染失败：" + ex.Message);
                    }
                    finally
                    {
                        MyProgressBar.Close();
                    }
                });

                colorTask.Start();
            });

        public DelegateCommand LocalHelpCommand =>
            new DelegateCommand(
                () =>
                {
                    try
                    {
                        // Opens the help PDF from the application folder with the system's default
                        // handler; any failure is reported as a missing PDF viewer.
                        System.Diagnostics.Process.Start(AppConst.EXEPATH + @"Help/help.pdf");
                    }
                    catch (Exception)
                    {
                        MainWinMsgMethod.MsgErrorBox("打开PDF文件失败，请检查是否安装PDF浏览器。");
                    }
                });

        public DelegateCommand OnlineHelpCommand =>
            new DelegateCommand(
                () =>
                {
                    try
                    {
                        System.Diagnostics.Process.Start(@"http://help.vendor.example/#/videoDetail/414/3");
                    }
                    catch (Exception ex)
                    {
                        MainWinMsgMethod.MsgErrorBox("打开网页失败：" + ex.Message);
                    }
                });

        public DelegateCommand AboutUsComand =>
            new DelegateCommand(() => { MainWinMsgMethod.ShowAboutUs(); });

        /// <summary>
        /// Mirrors a tree selection into the 3D application, but only in component mode, where
        /// nodes map to components by name; document mode does nothing.
        /// </summary>
        public DelegateCommand<DocViewModel> SelectedItemChangedCommand => new DelegateCommand<DocViewModel>(
            (DocViewModel doc) =>
            {
                switch (LoadMode)
                {
                    case AsmLoadMode.Component:
                        _3DApp.SelectionComponent(doc.DocName);
                        break;

                    case AsmLoadMode.Document:
                        break;
                }
            });

        /// <summary>
        /// Matches labels only on unlocked nodes. For each node, the first value in PropValueList
        /// that equals a label caption sets the label and color and locks the node; for example,
        /// values ["A", "Steel"] with a label captioned "Steel" select that label.
        /// </summary>
        private void AutoMatchingLabelCommandExecute()
        {
            var docsList = PackagedTreeToList(true);

            foreach (var doc in docsList)
            {
                if (doc.LabelList != null)
                {
                    foreach (var text in doc.PropValueList)
                    {
                        //如果该文件存在values属性
                        var label = doc.LabelList.Find(l => l.Caption == text);
                        if (label != null)
                        {
                            doc.SelectLabel = label;
                            doc.NewColor = doc.SelectLabel.RgbColor;
                            doc.IsLock = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a random "R,G,B" string from two generators seeded from the clock, one for red
        /// and one for green and blue, with a random pause of 0 to 49 ms between the two seeds.
        /// </summary>
        private string GetRandomRgbColor()
        {
            Random rd = new Random(unchecked((int)DateTime.Now.Ticks));
            Thread.Sleep(rd.Next(50));
            Random rdGb = new Random(unchecked((int)DateTime.Now.Ticks));
            int newR = rd.Next(256);
            int newG = rdGb.Next(256);
            int newB = rdGb.Next(256);

            return $"{newR},{newG},{newB}";
        }

        /// <summary>
        /// Flattens every root's subtree into one list, pre-order within each root, with onlyUnlock
        /// filtering each node by its own IsLock. Distinct drops repeated entries, and the result
        /// is an empty list, never null, when nothing is loaded.
        /// </summary>
        private List<DocViewModel> PackagedTreeToList(Boolean onlyUnlock = true)
        {
            var result = new List<DocViewModel>();
            if (RootDocs == null || RootDocs.Count == 0)
            {
                return result;
            }

            foreach (var rootDoc in RootDocs)
            {
                result.AddRange(rootDoc.ToEnumerable(onlyUnlock));
            }
            return result.Distinct().ToList();
        }
    }
}
