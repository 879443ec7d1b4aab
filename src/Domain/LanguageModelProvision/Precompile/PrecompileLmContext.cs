/*
 * Holds, in get-only properties, everything one precompile language model build needs. That covers
 * the symbol, data type and alarm group sets, two configuration flags, the language model and its
 * builder, a base name and id for deriving unique names, and a message GUID.
 * LanguageModelProvisionService fills it once per object, and LanguageModelProvider and its
 * helpers read from it.
 */
using ELREVIA.IecSymbolPublishing.Domain.AlarmGroupEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecDataTypeEditing;
using ELREVIA.IecSymbolPublishing.Domain.IecSymbolConfiguration;
using _3S.ElreVia.Core.LanguageModel;
using System;

namespace ELREVIA.IecSymbolPublishing.Domain.LanguageModelProvision.Precompile
{
#pragma warning disable S3881 // "IDisposable" should be implemented correctly
   internal class PrecompileLmContext
#pragma warning restore S3881 // "IDisposable" should be implemented correctly
   {
      internal IecSymbolSet IecSymbolSet { get; }
      internal AlarmGroupEntrySet MappedAlarmGroups { get; }
      internal IecDataTypeSet IecDataTypeSet { get; }
      internal ILanguageModel Lm { get; }
      internal ILanguageModelBuilder3 Lmb { get; }
      /// <summary>
      /// LanguageModelProvider appends "_TouchVars" to this name to name its POU.
      /// </summary>
      internal string LmBaseName { get; }
      /// <summary>
      /// The service builds it as "&lt;parent guid&gt;_&lt;object guid&gt;"; with "__TouchVars"
      /// appended, it seeds the POU's name-based GUID.
      /// </summary>
      internal string LmBaseId { get; }
      /// <summary>
      /// The service passes the object's own GUID; it becomes the POU's MessageGuid.
      /// </summary>
      internal Guid MessageGuid { get; }
      /// <summary>
      /// This flag and NodeIdAsString also feed the configuration checksum, so changing either
      /// gives a new change-detection variable name.
      /// </summary>
      internal bool UseUsermanagmentForAccessRights { get; }
      internal bool NodeIdAsString { get; }

      public PrecompileLmContext(IecSymbolSet symbolRepo,
                                 IecDataTypeSet dataTypeRepo,
                                 bool useUsermanagmentForAccessRights,
                                 bool nodeIdAsString,
                                 ILanguageModel lm,
                                 ILanguageModelBuilder3 lmb,
                                 string uniqueBaseName,
                                 string lmBaseId,
                                 Guid messageGuid,
                                 AlarmGroupEntrySet mappedAlarmGroups)
      {
         IecSymbolSet = symbolRepo;
         IecDataTypeSet = dataTypeRepo;
         UseUsermanagmentForAccessRights = useUsermanagmentForAccessRights;
         NodeIdAsString = nodeIdAsString;
         Lm = lm;
         Lmb = lmb;
         LmBaseName = uniqueBaseName;
         LmBaseId = lmBaseId;
         MessageGuid = messageGuid;
         MappedAlarmGroups = mappedAlarmGroups;
      }
   }
}
