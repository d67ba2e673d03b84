/*
 * Drives SldWorkService against documents that the tests write as key=value text lines into a
 * temporary folder per instance, then reads colours back through the opened documents. The
 * constructor creates the folder and requires a working connection, and Dispose deletes the folder
 * with everything in it. The part tests check the colour and finish arrays, normal versus strong
 * clearing, and that an assembly is left as it is. The component test builds the node tree through
 * private members, then colours, selects and clears nested components by node name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MD_SW_ConnectSW;
using MD_SW_ExMethod;
using ModelColorTool.Interface;
using ModelColorTool.ViewModel;
using SolidWorks.Interop.sldworks;
using Xunit;

namespace ModelColorTool.Tests
{
    /// <summary>
    /// 文档模式下着色与清除，作用于写在临时文件夹中的替身文档
    /// </summary>
    public class SldWorkServiceTests : IDisposable
    {
        /// <summary>
        /// A random folder name per instance keeps the tests from reading each other's files, since
        /// xUnit creates a new instance for every test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly SldWorkService _service = new SldWorkService();

        public SldWorkServiceTests()
        {
            Directory.CreateDirectory(_folder);
            Assert.True(_service.Connection());
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Writes the lines as a text file in the test folder and returns its full path, which is
        /// what the service methods take.
        /// </summary>
        private string Write(string name, params string[] lines)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        private static double[] Values(object materialPropertyValues)
        {
            return (double[])materialPropertyValues;
        }

        [Fact]
        public void SetPartColor_WritesColourWithEachFinish()
        {
            string path = Write("Part1.SLDPRT", "color=10,20,30");
            ModelDoc2 part = SW_ExMethod.MD_SW_OpenDoc(ConnectSW.iSwApp, path);
            var finishes = new[]
            {
                Tuple.Create("暗淡的", new[] { 1, 1, 1, 0.2, 0, 0 }),
                Tuple.Create("光亮的", new[] { 1, 1, 1, 0.025, 0, 0.1 }),
                Tuple.Create("标准的", new[] { 1, 1, 1, 0.31, 0, 0 }),
                Tuple.Create("透明的", new[] { 1, 1, 1, 0.31, 0.5, 0 }),
            };
            foreach (var finish in finishes)
            {
                _service.SetPartColor(path, "255,0,51", finish.Item1);
                // MaterialPropertyValues holds nine numbers: red, green and blue scaled to the
                // range 0 to 1 (255,0,51 gives 1, 0, 0.2), followed by the six values listed for
                // the finish.
                Assert.Equal(new[] { 1, 0, 0.2 }.Concat(finish.Item2), Values(part.MaterialPropertyValues));
            }

            // An unknown finish changes the colour and keeps the last finish.
            _service.SetPartColor(path, "0,255,0", "默认的");
            // Green comes from 0,255,0, while the last six values still belong to 透明的, the final
            // finish set in the loop.
            Assert.Equal(new[] { 0, 1, 0, 1, 1, 1, 0.31, 0.5, 0 }, Values(part.MaterialPropertyValues));

            // A colour of 空 leaves the whole array unchanged, finish included.
            _service.SetPartColor(path, "空", "暗淡的");
            Assert.Equal(new[] { 0, 1, 0, 1, 1, 1, 0.31, 0.5, 0 }, Values(part.MaterialPropertyValues));

            // A channel of 300 is outside 0 to 255, and Assert.Throws requires exactly
            // System.Exception, not a subclass.
            Assert.Throws<Exception>(() => _service.SetPartColor(path, "0,300,0", "暗淡的"));
        }

        [Fact]
        public void RemovePartColor_NormalKeepsFeatureBodyAndFaceColours_StrongClearsThem()
        {
            string path = Write("Part2.SLDPRT", "color=255,0,0", "feature=0,255,0", "feature=0,0,255", "body=0,255,0", "face=0,0,255");
            var part = (PartDoc)SW_ExMethod.MD_SW_OpenDoc(ConnectSW.iSwApp, path);
            var body = (Body2)((object[])part.GetBodies(0))[0];
            var face = (Face2)((object[])body.GetFaces())[0];
            Entity[] entities = { part.FirstFeature(), part.FirstFeature().GetNextFeature(), body, face };

            _service.RemovePartColor(path, false);
            // Normal clearing sets the part colour to 202,209,238; only the first three values are
            // compared, as fractions of 255.
            Assert.Equal(new[] { 202 / 255.0, 209 / 255.0, 238 / 255.0 }, Values(part.MaterialPropertyValues).Take(3));
            Assert.All(entities, e => Assert.NotNull(e.MaterialPropertyValues));

            _service.RemovePartColor(path, true);
            Assert.All(entities, e => Assert.Null(e.MaterialPropertyValues));
        }

        [Fact]
        public void RemovePartColor_LeavesAnAssemblyAsItIs()
        {
            Write("Part3.SLDPRT", "color=0,0,255");
            string path = Write("Asm1.SLDASM", "color=255,0,0", "comp=Part3.SLDPRT");
            ModelDoc2 assembly = SW_ExMethod.MD_SW_OpenDoc(ConnectSW.iSwApp, path);

            _service.RemovePartColor(path, true);

            // Even with strong clearing, the assembly's own colour of 255,0,0 stays as 1,0,0.
            Assert.Equal(new double[] { 1, 0, 0 }, Values(assembly.MaterialPropertyValues).Take(3));
        }

        /// <summary>
        /// 组件模式：树由 ReloadModel 所用的 GetCompTree 建立（ReloadModel 本身在 Mono 上不能运行），
        /// 按节点名着色、还原、选中的是子装配体中的那个组件
        /// </summary>
        [Fact]
        public void CompColor_ReachesTheNodesComponentInsideASubassembly()
        {
            Write("Part1.SLDPRT", "color=0,0,255");
            Write("Part2.SLDPRT", "color=0,0,255");
            Write("Sub1.SLDASM", "comp=Part1.SLDPRT", "comp=Part2.SLDPRT");
            string path = Write("Asm2.SLDASM", "comp=Part1.SLDPRT", "comp=Sub1.SLDASM");
            var assembly = (AssemblyDoc)SW_ExMethod.MD_SW_OpenDoc(ConnectSW.iSwApp, path);
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // _modelPath is private, and it is set before CheckActivityModel because that call
            // must then report the assembly as active.
            typeof(SldWorkService).GetField("_modelPath", flags).SetValue(_service, path);
            Assert.True(_service.CheckActivityModel());
            var root = new DocViewModel("Asm2.SLDASM", path, null, null);
            // Only top-level components are requested; each is passed to the private GetCompTree,
            // which adds its node and any children under root.
            foreach (object comp in (object[])assembly.GetComponents(true))
            {
                typeof(SldWorkService).GetMethod("GetCompTree", flags).Invoke(_service, new[] { comp, root });
            }
            // The second top-level node is Sub1, so nested holds the nodes for Part1 and Part2
            // inside it.
            DocViewModel[] nested = root.ChildDocs[1].ChildDocs.ToArray();

            _service.SetCompColor(nested[0].DocName, "255,0,0", "暗淡的");
            _service.SetCompColor(nested[1].DocName, "0,255,0", "暗淡的");
            // Part1 appears both at the top level and inside Sub1; only the nested one, reached
            // through its node name, receives a colour.
            Assert.Null(assembly.GetComponentByName("Part1-1").MaterialPropertyValues);
            Assert.Equal(new double[] { 1, 0, 0 }, Values(assembly.GetComponentByName("Sub1-1/Part1-1").MaterialPropertyValues).Take(3));
            Assert.Equal(new double[] { 0, 1, 0 }, Values(assembly.GetComponentByName("Sub1-1/Part2-1").MaterialPropertyValues).Take(3));

            _service.SelectionComponent(nested[1].DocName);
            Assert.Equal(new[] { assembly.GetComponentByName("Sub1-1/Part2-1") }, assembly.Selection);

            _service.RemoveCompColor(nested[1].DocName);
            // Clearing by node name leaves that nested component with no colour values.
            Assert.Null(assembly.GetComponentByName("Sub1-1/Part2-1").MaterialPropertyValues);
        }
    }
}
