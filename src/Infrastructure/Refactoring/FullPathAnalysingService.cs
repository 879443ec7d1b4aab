/*
 * Splits a dotted full path into its segments and resolves each one against the application's
 * precompile type information, returning them in path order as FullPathComponent entries. The
 * first segment is matched by name against the application's signatures. Each later segment is
 * resolved recursively as a member of the previous entry's signature, together with the matching
 * precompile child item. A segment reached through an entry without a signature is recorded as a
 * library component. The walk stops when the stack runs out or a member name is not found.
 */
namespace ELREVIA.IecSymbolPublishing.Infrastructure.Refactoring
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using ELREVIA.IecSymbolPublishing.Domain.IecApplicationData;
    using _3S.ElreVia.Core.LanguageModel;

    internal sealed class FullPathAnalysingService
    {
        private FullPathAnalysingService()
        {
        }

        static internal FullPathAnalysingService Instance { get; } = new FullPathAnalysingService();

        internal IEnumerable<FullPathComponent> AnalyseFullPath(string stFullPath, Guid gdApplication)
        {
            var lstResult = new List<FullPathComponent>();

            // Get component stack, in reverse order for being able to pop single components
            var components = stFullPath.Split('.');
            var componentStack = new Stack<string>();
            // Pushing from the last segment back leaves the first on top; for "Inst.Sub.Val" the
            // stack holds Val, Sub, Inst, and Peek returns "Inst".
            for (int i = components.Length - 1; i >= 0; i--)
            {
                componentStack.Push(components[i]);
            }
            string component = componentStack.Peek();
            var applicationTypes = IecSymbolCollectorService.TypeCollector.CollectIecSymbols(gdApplication);
            // Names are compared case-insensitively, so "inst" matches a type named "INST".
            PrecompileInfoSignature psi = applicationTypes.OfType<PrecompileInfoSignature>()
                                                          .FirstOrDefault(t => t.Name.Equals(component, StringComparison.InvariantCultureIgnoreCase));
            Debug.Assert(psi != null, "Internal error: Top level component not found in application type list");
            ISignature dynamicTypeName = IecLanguageModelService.Instance.SignatureForId(psi.PrecompileId);
            var fpcTopLevel = new FullPathComponent(dynamicTypeName.OrgName, psi, dynamicTypeName);
            lstResult.Add(fpcTopLevel);
            // The top-level segment is popped only after its entry is added, so traversal starts
            // at the second segment.
            componentStack.Pop();

            TraverseFullPath(componentStack, lstResult, fpcTopLevel, applicationTypes);

            return lstResult;
        }

        /// <summary>
        /// Consumes one segment per call and recurses with the entry just added as the new parent,
        /// so the result keeps path order.
        /// </summary>
        private void TraverseFullPath(Stack<string> componentStack,
                                      List<FullPathComponent> lstFullPathComponents,
                                      FullPathComponent toplevelComponent,
                                      IEnumerable<PrecompileInfoItem> allApplicationTypes)
        {
            if (componentStack.Count == 0)
            {
                return;
            }

            string stComponent = componentStack.Peek();
            if (toplevelComponent.Signature == null)
            {
                // toplevel component is not arithmetic or struct, i.e. has no toplevelComponent.Signature
                var fpcLibrary = new FullPathComponent(stComponent);
                lstFullPathComponents.Add(fpcLibrary);
                componentStack.Pop();
                TraverseFullPath(componentStack, lstFullPathComponents, fpcLibrary, allApplicationTypes);
                return;
            }
            
            IVariable memberAsVar = toplevelComponent.Signature[stComponent];
            if (memberAsVar == null)
            {
                // if left over from removing last Fullpath element
                return;
            }
            // The member's type is found by its type name; if no application type matches,
            // lmSigType stays null and the next segment is handled as a library component.
            PrecompileInfoSignature psi = allApplicationTypes.OfType<PrecompileInfoSignature>()
                                                             .FirstOrDefault(t => t.Name.Equals(memberAsVar.Type.ToString(), StringComparison.InvariantCultureIgnoreCase));
            ISignature lmSigType = null;
            if (psi != null)
            {
                lmSigType = IecLanguageModelService.Instance.SignatureForId(psi.PrecompileId);
            }
            // fpcPsi is null when the parent has no precompile item or no child of that name,
            // which makes the entry irrelevant for rebuilding the path.
            var fpcPsi = toplevelComponent.PrecompileInfoItem?.Children.FirstOrDefault(piv => piv.Name.Equals(stComponent, StringComparison.InvariantCultureIgnoreCase));
            var fpc = new FullPathComponent(stComponent, fpcPsi, lmSigType);
            lstFullPathComponents.Add(fpc);
            componentStack.Pop();
            TraverseFullPath(componentStack, lstFullPathComponents, fpc, allApplicationTypes);
        }
    }


    [DebuggerDisplay("{Name}")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
    internal sealed class FullPathComponent
    {
        internal FullPathComponent(string stName, PrecompileInfoItem precompileInfoItem, ISignature signature)
        {
            Name = stName;
            PrecompileInfoItem = precompileInfoItem;
            Signature = signature;
            _bIsLibraryComponent = false;
        }

        /// <summary>
        /// Library entries leave PrecompileInfoItem and Signature null; the flag alone marks them.
        /// </summary>
        internal FullPathComponent(string stName)
        {
            Name = stName;
            _bIsLibraryComponent = true;
        }

        internal string Name { get; set; }

        internal PrecompileInfoItem PrecompileInfoItem { get; }
        
        internal ISignature Signature { get; }

        /// <summary>
        /// True for library entries and for entries with a resolved precompile item; member entries
        /// without a matching child item give false.
        /// </summary>
        internal bool IsToConsiderForRebuildFullPath
        {
            get
            {
                return _bIsLibraryComponent || PrecompileInfoItem != null;
            }
        }

        private readonly bool _bIsLibraryComponent;
    }
}
