/*
 * Lets refactoring renames reach IecSymbolPublishingObject instances. Supports accepts only
 * signature or variable rename operations on that object type with no embedded types. Perform
 * groups the cross references by position id, looks up the owning application's GUID, and passes
 * each rename to IecSymbolPublishingObjectRefactoringService. It reports whether any of those
 * calls changed the object.
 */
using _3S.ElreVia.Core.Components;

namespace ELREVIA.IecSymbolPublishing.Infrastructure.Refactoring
{
   using Core = _3S.ElreVia.Core;
   using Refactoring = _3S.ElreVia.Refactoring;

   [TypeGuid("{3335CF3A-7818-4051-BD1A-7EA2F61A3863}")]
   public class IecSymbolPublishingObjectRefactoringSupport: Refactoring.ISupportExternalRefactoring
   {
      public bool Supports(System.Type operation, System.Type objectType, System.Type[] embeddedObjectTypes)
      {
         return typeof(IecSymbolPublishingObject).IsAssignableFrom(objectType) &&
         (embeddedObjectTypes == null || embeddedObjectTypes.Length == 0) && 
         (typeof(Refactoring.IRefactoringRenameSignatureOperation).IsAssignableFrom(operation) || typeof(Refactoring.IRefactoringRenameVariableOperation).IsAssignableFrom(operation));
      }
   
      public bool Perform(Refactoring.RefactoringExecutionPerformerEventArgs refactoringEvent, Core.Objects.IMetaObject mo, Refactoring.ICrossRefCollection crossReferences)
      {
         var bModified = false;
         var cols = crossReferences.SplitByPositionId();
         var appGuid = DetermineApplicationGuid(refactoringEvent, mo);
         // Returns false without changes when the meta object does not hold an
         // IecSymbolPublishingObject.
         if((mo.Object as IecSymbolPublishingObject) is not { } iecSymbolPublishingObject)
            return false;

         foreach(var col in cols.Values)
         {
            if(col is null)
               continue;
            foreach(var node in col)
            {
               // Entries that are not rename operations become null here and are passed on to the
               // service as null.
               var rename = col[node] as Refactoring.IRefactoringRenameOperation;
               // The non-short-circuit |= runs every remaining rename and keeps true once any call
               // reports a change.
               bModified |= IecSymbolPublishingObjectRefactoringService.Instance.PerformRefactoringRenameOperation(rename, iecSymbolPublishingObject, appGuid);
            }
         }
         return bModified;
      }

      private System.Guid DetermineApplicationGuid(Refactoring.RefactoringExecutionPerformerEventArgs refactoringEvent, Core.Objects.IMetaObject mo)
      {
         //Search for the object that the IecSymbolPublishingObject is a child of.
         var owningObject = APEnvironment.ObjectMgrUtilities!.FindOwningObject(refactoringEvent.SourceProject, mo.ObjectGuid, typeof(_3S.ElreVia.ApplicationObject.IApplicationObject));
         // Guid.Empty is returned when no application object owns this object.
         if(owningObject is not null)
         {
            return owningObject.ObjectGuid;
         }
         return System.Guid.Empty;
      }
   }
}
