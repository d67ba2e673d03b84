/*
 * Collects app-wide helpers: config file paths built from the executable's base directory, fixed
 * Chinese option labels, file-picker dialogs, and BinaryFormatter-based save, load and deep copy.
 * Serialize and DeSerialize use one binary format, so a file written by one can be read back by
 * the other and cast to the saved type. The config paths here feed those calls. DataConverAndVer
 * parses comma-separated RGB text into bytes and checks decimal-number text.
 */
using System;
using System.IO;
using System.Linq;
using Smart3dStyles.Dialog;
using System.Windows.Forms;

namespace ModelColorTool.Public
{
    /// <summary>
    /// 程序常量
    /// </summary>
    public static class AppConst
    {
        #region 字段
        /// <summary>
        /// 可执行路径
        /// </summary>
        public static readonly string EXEPATH = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        #endregion

        #region 属性
        /// <summary>
        /// 颜色标签配置项路径
        /// </summary>
        public static readonly string COLORLABELCONFIG = string.Concat(EXEPATH, "config/colorLabel.cfg");

        /// <summary>
        /// 节点属性名字配置项路径
        /// </summary>
        public static readonly string PROPNAMECONFIG = string.Concat(EXEPATH, "config/propNames.cfg");
        #endregion

        #region 文本常量
        /// <summary>
        /// 文本常量：空
        /// </summary>
        public const string NULL = "空";

        /// <summary>
        /// 文本常量：默认的
        /// </summary>
        public const string DEFAULT = "默认的";

        /// <summary>
        /// 文本常量：暗淡的
        /// </summary>
        public const string DARK = "暗淡的";

        /// <summary>
        /// 文本常量：光亮的
        /// </summary>
        public const string BRIGHT = "光亮的";

        /// <summary>
        /// 文本常量：标准的
        /// </summary>
        public const string STANDARD = "标准的";

        /// <summary>
        /// 文本常量：透明的
        /// </summary>
        public const string TRANSPARENT = "透明的";
        #endregion
    }

    /// <summary>
    /// 程序方法
    /// </summary>
    public static class AppMethod
    {
        /// <summary>
        /// 弹出文件选择框
        /// </summary>
        /// <param name="fileType">文件类型字符串</param>
        /// <returns>文件地址</returns>
        public static string FilesSelectionBox(string fileType)
        {
            // fileType goes straight to Filter, which expects pairs such as "Text|*.txt" and
            // throws ArgumentException on a malformed string; null is returned when the user
            // cancels or closes the dialog.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "请选择文件";
            openFileDialog.Filter = fileType;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                return openFileDialog.FileName;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 弹出文件选择框
        /// </summary>
        /// <param name="fileType">文件类型字符串</param>
        /// <returns>文件地址</returns>
        public static string[] FilesSelectionBoxs(string fileType)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;          //启用多选
            openFileDialog.Title = "请选择文件";
            openFileDialog.Filter = fileType;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // FileNames holds every chosen path, while a cancel yields null rather than an
                // empty array, so callers must check for null.
                return openFileDialog.FileNames;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="path">路径</param>
        /// <param name="obj">对象</param>
        public static void Serialize<T>(string path, T obj)
        {
            // FileMode.Create empties any existing file before writing, so if obj's type is not
            // serializable and Serialize throws, the old contents are already lost.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter
                    = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(fs, obj);
                fs.Close();
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>反序列对象</returns>
        public static object DeSerialize(string path)
        {
            // FileMode.Open throws if the file is missing; the result is untyped, so callers cast
            // it to the type that was written, as GlobalVar does for the color labels.
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter
                    = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                var obj = formatter.Deserialize(fs);
                fs.Close();
                return obj;
            }
        }

        /// <summary>
        /// 深拷贝
        /// </summary>
        /// <typeparam name="T">拷贝类型</typeparam>
        /// <param name="obj">拷贝原型</param>
        /// <returns>拷贝目标</returns>
        public static T Clone<T>(this T obj)
        {
            // Deep copy by round-tripping through an in-memory binary stream; every object
            // reachable from obj must be serializable.
            using (Stream objectStream = new MemoryStream())
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter
                    = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(objectStream, obj);
                // Writing left the position at the end, so rewind before reading or Deserialize
                // would find no data.
                objectStream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(objectStream);
            }
        }
    }

    /// <summary>
    /// 数据转化和验证
    /// </summary>
    public class DataConverAndVer
    {
        /// <summary>
        /// 颜色字符串转换为RGB
        /// </summary>
        /// <param name="colorStr">颜色字符串</param>
        /// <param name="r">输出R</param>
        /// <param name="g">输出G</param>
        /// <param name="b">输出B</param>
        /// <returns>是否正确</returns>
        public static bool ColorStrToRgb(string colorStr,out byte r,out byte g,out byte b)
        {
            // Outputs start at 255 so every return path has assigned them; on failure, components
            // parsed before the bad one keep their values, e.g. "10,20,x" leaves r=10, g=20, b=255
            // and returns false.
            r = 255; g = 255; b = 255;
            try
            {
                // Accepts both the ASCII comma and the full-width comma, so "110，110，192" splits
                // the same as "110,110,192"; a null string throws here and ends as false.
                var vals = colorStr.Split(new char[] { ',', '，' });
                if (vals.Length != 3)
                {
                    return false;
                }
                // byte.Parse rejects values outside 0 to 255, so "300,0,0" overflows into the
                // catch and returns false.
                r = byte.Parse(vals[0]);
                g = byte.Parse(vals[1]);
                b = byte.Parse(vals[2]);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 是否是数字
        /// </summary>
        /// <param name="value">验证值</param>
        /// <returns>判断返回值</returns>
        public static bool VerificationIsDigital(string value)
        {
            // Requires digits, optionally followed by one dot and more digits: "12" and "12.5"
            // pass, while "-3", ".5", "5." and "1e3" fail.
            if (System.Text.RegularExpressions.Regex.IsMatch(value, @"^\d+(\.\d+)?$"))
            {
                return true;
            }
            return false;
        }
    }
}
