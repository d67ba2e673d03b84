/*
 * Checks that a collection of colour labels survives being written to a file and read back, and
 * that a clone of it is detached from the original. Both tests use the one-label collection in
 * _labels. xUnit creates a new instance of the class for each test, so a handler added in one test
 * does not reach the other.
 */
using System.Collections.ObjectModel;
using System.IO;
using ModelColorTool.Public;
using ModelColorTool.ViewModel;
using Xunit;

namespace ModelColorTool.Tests
{
    /// <summary>
    /// 颜色标签的保存、读取与深拷贝
    /// </summary>
    public class ColorLabelTests
    {
        private readonly ObservableCollection<ColorLabel> _labels = new ObservableCollection<ColorLabel>
        {
            new ColorLabel { Caption = "钣金件", RgbColor = "110,110,192", Optics = AppConst.TRANSPARENT }
        };

        [Fact]
        public void SerializeAndDeSerialize_KeepCaptionColourAndFinish()
        {
            string path = Path.GetTempFileName();
            try
            {
                AppMethod.Serialize(path, _labels);
                // The object read back must cast to the collection type and hold exactly one
                // label.
                var label = Assert.Single((ObservableCollection<ColorLabel>)AppMethod.DeSerialize(path));

                Assert.Equal("钣金件", label.Caption);
                Assert.Equal("110,110,192", label.RgbColor);
                Assert.Equal(AppConst.TRANSPARENT, label.Optics);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Clone_GivesAnIndependentCopy_WithAHandlerAttached()
        {
            int changes = 0;
            _labels[0].PropertyChanged += (sender, e) => changes++;

            var copy = _labels.Clone();
            copy[0].Caption = "外购件";

            Assert.Equal("钣金件", _labels[0].Caption);
            Assert.Equal(AppConst.TRANSPARENT, copy[0].Optics);
            // The handler is on the original label, so a count of zero shows that editing the copy
            // raised nothing on the original.
            Assert.Equal(0, changes);
        }
    }
}
