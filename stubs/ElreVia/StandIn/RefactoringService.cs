// Stand-in for the host: the refactoring service (RefactoringCommitted), its rename operations and the cross references it hands over.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Refactoring;

namespace _3S.ElreVia.StandIn
{
    internal class RefactoringService : IRefactoringService
    {
        public event EventHandler<RefactoringCommittedEventArgs> RefactoringCommitted;

        public void RaiseRefactoringCommitted()
        {
            RefactoringCommitted?.Invoke(this, new RefactoringCommittedEventArgs());
        }
    }

    internal abstract class RenameOperation : IRefactoringRenameOperation
    {
        protected RenameOperation(string stOldName, string stNewName, ISignature signature)
        {
            OldName = stOldName;
            NewName = stNewName;
            Signature = signature;
        }

        public string OldName { get; }

        public string NewName { get; }

        public ISignature Signature { get; }
    }

    // A POU, GVL or DUT gets a new name.
    internal class RenameSignatureOperation : RenameOperation, IRefactoringRenameSignatureOperation
    {
        public RenameSignatureOperation(string stOldName, string stNewName, ISignature signature)
            : base(stOldName, stNewName, signature)
        {
        }
    }

    // A variable or member of the signature gets a new name.
    internal class RenameVariableOperation : RenameOperation, IRefactoringRenameVariableOperation
    {
        public RenameVariableOperation(string stOldName, string stNewName, ISignature signature)
            : base(stOldName, stNewName, signature)
        {
        }
    }

    // The cross references of one object that a refactoring touches, each with its operation.
    internal class CrossRefCollection : ICrossRefCollection
    {
        private readonly Dictionary<ICrossReferenceNode, IRefactoringOperation> _operations;

        public CrossRefCollection(IEnumerable<KeyValuePair<ICrossReferenceNode, IRefactoringOperation>> operations)
        {
            _operations = operations.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        public IRefactoringOperation this[ICrossReferenceNode node] => _operations.TryGetValue(node, out IRefactoringOperation operation) ? operation : null;

        // Grouped by the position of each reference in its object.
        public IDictionary<long, ICrossRefCollection> SplitByPositionId()
        {
            return _operations.GroupBy(pair => ((CrossReferenceNode)pair.Key).AccessInfo.Position.Position)
                .ToDictionary(group => group.Key, group => (ICrossRefCollection)new CrossRefCollection(group));
        }

        public IEnumerator<ICrossReferenceNode> GetEnumerator()
        {
            return _operations.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
