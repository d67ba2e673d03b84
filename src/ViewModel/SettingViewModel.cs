/*
 * Backs the label settings view by editing a working list built from the global labels, with
 * commands to add, insert, delete and recolor entries. On OK it first drops blank captions if the
 * user agrees, then refuses duplicate captions. Only after a successful write does it replace the
 * global list, show the success message and run the close callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using ModelColorTool.Public;
using ModelColorTool.View;

namespace ModelColorTool.ViewModel
{
    public class SettingViewModel : NotificationObject
    {
        public MsgMethod _msgMethod;
        public LabelSettingView _settingView;

        public ObservableCollection<ColorLabel> _colorLabels;

        /// <summary>
        /// Called after a successful save, and invoked without a null check, so it must be assigned
        /// before OK runs.
        /// </summary>
        public Action OkCloseDelegate;

        public SettingViewModel(LabelSettingView settingView)
        {
            _settingView = settingView;
            _msgMethod = new MsgMethod(settingView);

            // Edits go to this list, and GlobalVar._colorLabels is reassigned only at the end of a
            // successful save.
            _colorLabels = AppMethod.Clone(GlobalVar._colorLabels);

            EditColorCommand = new DelegateCommand<ColorLabel>(EditColorCommandExecute);
            AddColorLabelCommand = new DelegateCommand(AddColorLabelCommandExecute);
            InsertColorLabelCommand = new DelegateCommand<ColorLabel>(InsertColorLabelCommandExecute);
            DeleteColorLabelCommand = new DelegateCommand<ColorLabel>(DeleteColorLabelCommandExecute);
            OkCommand = new DelegateCommand(async () => await OkCommandExecuteAsync());
        }

        public ObservableCollection<ColorLabel> ColorLabelList
        {
            get { return _colorLabels; }
            set
            {
                _colorLabels = value;
                RaisePropertyChanged("ColorLabelList");
            }
        }

        public ObservableCollection<String> PropNameList
        {
            get { return GlobalVar._propNams; }
            set
            {
                GlobalVar._propNams = value;
                RaisePropertyChanged("PropNameList");
            }
        }

        public DelegateCommand<ColorLabel> EditColorCommand { get; set; }
        public DelegateCommand AddColorLabelCommand { get; set; }
        public DelegateCommand<ColorLabel> InsertColorLabelCommand { get; set; }
        public DelegateCommand<ColorLabel> DeleteColorLabelCommand { get; set; }
        public DelegateCommand OkCommand { get; set; }

        private void EditColorCommandExecute(ColorLabel lbl)
        {
            byte r, g, b;
            // If the stored text does not parse, the dialog opens with whatever color it last
            // held.
            if (DataConverAndVer.ColorStrToRgb(lbl.RgbColor, out r, out g, out b))
            {
                Color color = Color.FromArgb(r, g, b);
                GlobalVar._colorDialog.Color = color;
            }
            if (GlobalVar._colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Color newColor = GlobalVar._colorDialog.Color;
                // Stored as decimal text, e.g. R 202, G 209, B 238 gives "202,209,238"; cancelling
                // leaves the label unchanged.
                lbl.RgbColor = string.Format("{0},{1},{2}", newColor.R, newColor.G, newColor.B);
            }
        }

        private void AddColorLabelCommandExecute()
        {
            ColorLabelList.Add(new ColorLabel
            {
            });
        }

        private void InsertColorLabelCommandExecute(ColorLabel colorLabel)
        {
            // The label must be in the list; the new one goes in before it, so for index 2 the
            // clicked label moves to 3.
            int currentIndex = ColorLabelList.IndexOf(colorLabel);
            ColorLabelList.Insert(currentIndex, new ColorLabel
            {
            });
        }

        private void DeleteColorLabelCommandExecute(ColorLabel colorLabel)
        {
            ColorLabelList.Remove(colorLabel);
        }

        private async Task OkCommandExecuteAsync()
        {
            // Captions that are null, empty or whitespace count as unnamed.
            List<ColorLabel> emptyLabels = ColorLabelList.ToList().FindAll(lbl => string.IsNullOrWhiteSpace(lbl.Caption));
            if (emptyLabels.Count() > 0)
            {
                // The prompt asks whether to discard the unnamed labels and continue; declining
                // aborts the save with nothing changed.
                if (await _msgMethod.MsgYesNoBox("存在无名标签，继续将被抛弃，是否继续？") ==
                    MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative)
                {
                    foreach (ColorLabel label in emptyLabels)
                    {
                        ColorLabelList.Remove(label);
                    }
                }
                else
                {
                    return;
                }
            }

            // Captions are compared exactly, so "A", "B", "A" gives a group "A" of two and stops
            // the save, while "A" and "a" stay distinct.
            var groups = ColorLabelList.GroupBy(lbl => lbl.Caption);

            foreach (var group in groups)
            {
                if (group.Count() > 1)
                {
                    await _msgMethod.MsgErrorBox("存在同名标签\"" + group.Key + "\"，请修改！");
                    return;
                }
            }

            try
            {
                // The target folder is created first so that a missing directory does not make
                // serialization fail.
                string directory = System.IO.Path.GetDirectoryName(AppConst.COLORLABELCONFIG);
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                AppMethod.Serialize(AppConst.COLORLABELCONFIG, ColorLabelList);
                // The global list is published only after the write succeeds, so a failed save
                // leaves it as it was.
                GlobalVar._colorLabels = ColorLabelList;
            }
            catch (Exception ex)
            {
                await _msgMethod.MsgErrorBox("保存失败：" + ex.Message);
                return;
            }

            await _msgMethod.MsgBox("保存成功");
            OkCloseDelegate();
        }
    }
}
