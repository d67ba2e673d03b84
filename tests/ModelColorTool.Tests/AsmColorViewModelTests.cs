/*
 * Checks DocViewModel traversal and AsmColorViewModel's lock, label and multi-selection commands
 * on a small tree built by hand. Each test gets a fresh tree from the constructor. The view
 * model's RootDocs is Asm's child list, so Asm itself is never a root and the commands are not
 * expected to touch it.
 */
using System.Collections.Generic;
using ModelColorTool.ViewModel;
using Xunit;

namespace ModelColorTool.Tests
{
    /// <summary>
    /// 模型树与主视图模型的命令，树由 RootDocs 给出
    /// </summary>
    public class AsmColorViewModelTests
    {
        private readonly DocViewModel _asm = new DocViewModel("/model/Asm.SLDASM", null, null);
        private readonly DocViewModel _sub;
        private readonly DocViewModel _unlockedPart;
        private readonly DocViewModel _lockedPart;
        private readonly AsmColorViewModel _viewModel = new AsmColorViewModel();

        /// <summary>
        /// Asm（锁定）下有 Sub（锁定）和锁定的 Locked；Sub 下有解锁的 Unlocked，它也直接挂在 Asm 下
        /// </summary>
        public AsmColorViewModelTests()
        {
            _sub = new DocViewModel("/model/Sub.SLDASM", null, _asm);
            _unlockedPart = new DocViewModel("/model/Unlocked.SLDPRT", "1,2,3", _sub);
            _lockedPart = new DocViewModel("/model/Locked.SLDPRT", "1,2,3", _asm) { IsLock = true };
            _sub.ChildDocs.Add(_unlockedPart);
            // Unlocked sits both under Sub and directly under Asm, so any traversal meets it
            // twice.
            _asm.ChildDocs.AddRange(new[] { _sub, _lockedPart, _unlockedPart });
            _viewModel.RootDocs = _asm.ChildDocs;
        }

        [Fact]
        public void ToEnumerable_ListsEachNodeOnce_AndOnlyUnlockReachesUnderLockedAssemblies()
        {
            // Despite the double listing, each node appears once, in pre-order: Sub's subtree
            // comes before Locked.
            Assert.Equal(new[] { _asm, _sub, _unlockedPart, _lockedPart }, _asm.ToEnumerable(false));
            // With true, only Unlocked is expected; Locked has IsLock set, and neither Asm nor Sub
            // is expected either.
            Assert.Equal(new[] { _unlockedPart }, _asm.ToEnumerable(true));
        }

        [Fact]
        public void AllLockCommand_ForcesEveryNodeToTheFlippedFlag()
        {
            _viewModel.AllLockCommand.Execute();
            Assert.True(_viewModel.IsAllLock);
            Assert.All(new[] { _sub, _unlockedPart, _lockedPart }, d => Assert.True(d.IsLock));

            // A second run flips the flag back and unlocks every node, including Locked, which
            // started out locked.
            _viewModel.AllLockCommand.Execute();
            Assert.All(new[] { _sub, _unlockedPart, _lockedPart }, d => Assert.False(d.IsLock));
        }

        [Fact]
        public void LabelChangedCommand_TakesTheLabelColourAndLocks()
        {
            _unlockedPart.SelectLabel = _unlockedPart.LabelList[0];

            _viewModel.LabelChangedCommand.Execute(_unlockedPart);

            Assert.Equal(_unlockedPart.LabelList[0].RgbColor, _unlockedPart.NewColor);
            Assert.True(_unlockedPart.IsLock);
        }

        [Fact]
        public void MultipleLockAndUnlockCommands_ActOnSelectedNodesOnly()
        {
            _viewModel.SelectedTreeNodes = new List<DocViewModel> { _unlockedPart };

            _viewModel.MultipleLockCommand.Execute();
            Assert.True(_unlockedPart.IsLock);

            _viewModel.SelectedTreeNodes = new List<DocViewModel> { _lockedPart };
            // Unlocking Locked leaves Unlocked locked, since it is no longer in SelectedTreeNodes.
            _viewModel.MultipleUnlockCommand.Execute();
            Assert.False(_lockedPart.IsLock);
            Assert.True(_unlockedPart.IsLock);
        }
    }
}
