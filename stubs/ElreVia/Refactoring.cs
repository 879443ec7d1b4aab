// Stand-in for the host API namespace `_3S.ElreVia.Refactoring`, declared from the plug-in's calls.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.Refactoring
{
    // The cross references a refactoring touches, each with the operation to apply to it.
    public interface ICrossRefCollection : IEnumerable<ICrossReferenceNode>
    {
        IRefactoringOperation this[ICrossReferenceNode node] { get; }

        IDictionary<long, ICrossRefCollection> SplitByPositionId();
    }

    public interface ICrossReferenceService2
    {
        IAccessInfo2 CreateAccessInfo(ISourcePosition position, AccessFlag accessFlag, Guid contextGuid, Guid objectGuid);

        ICrossReferenceNode CreateNode(string stName, IAccessInfo2 accessInfo, IVariable variable, ISignature signature, CrossRefSearchType searchType, CrossRefOccurence occurence, CrossReferenceMatchType matchType);
    }

    public interface IRefactoringOperation
    {
    }

    public interface IRefactoringRenameOperation : IRefactoringOperation
    {
        string OldName { get; }

        string NewName { get; }

        // The signature that declares the renamed item (for a signature rename: the signature itself).
        ISignature Signature { get; }
    }

    public interface IRefactoringRenameSignatureOperation : IRefactoringRenameOperation
    {
    }

    public interface IRefactoringRenameVariableOperation : IRefactoringRenameOperation
    {
    }

    public interface IRefactoringService
    {
        event EventHandler<RefactoringCommittedEventArgs> RefactoringCommitted;
    }

    // Injected by the plug-in (APEnvironment.CreateStringEncodingHelper) but never called.
    public interface IStringEncodingHelper
    {
    }

    // Implemented by the plug-in's IecSymbolPublishingObjectRefactoringSupport.
    public interface ISupportExternalRefactoring
    {
        bool Supports(Type operation, Type objectType, Type[] embeddedObjectTypes);

        // Returns true if the object was modified.
        bool Perform(RefactoringExecutionPerformerEventArgs refactoringEvent, IMetaObject mo, ICrossRefCollection crossReferences);
    }

    public class RefactoringCommittedEventArgs : EventArgs
    {
    }

    public class RefactoringExecutionPerformerEventArgs : EventArgs
    {
        public RefactoringExecutionPerformerEventArgs(int nSourceProject)
        {
            SourceProject = nSourceProject;
        }

        public int SourceProject { get; }
    }
}
