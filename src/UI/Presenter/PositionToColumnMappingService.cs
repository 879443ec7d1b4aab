using ELREVIA.IecSymbolPublishing.Infrastructure.Messages;

namespace ELREVIA.IecSymbolPublishing.UI.Presenter
{
  /// <summary>
  /// A single shared instance, made private by its constructor, turns an editor position and sub
  /// position into a column index.
  /// </summary>
  internal class PositionToColumnMappingService
  {
    private PositionToColumnMappingService()
    {
      
    }

    internal static PositionToColumnMappingService Instance { get; } = new PositionToColumnMappingService();


    /// <summary>
    /// The result comes from the sub position first and then the editor position. IecType gives 2
    /// in both sets. SymbolType gives 3 in the symbol set but 0 in the data type set.
    /// VariableMapping gives 1 only in the data type set. PublishedSymbol and every other
    /// combination fall through to 0.
    /// </summary>
    internal byte MapToColumnIndex(EEditorPosition eEditorPosition, EEditorSubPosition eEditorSubPosition)
    {
      switch (eEditorSubPosition)
      {
        case EEditorSubPosition.VariableMapping:
          if (EEditorPosition.DataTypeSet == eEditorPosition)
          {
            return 1;
          }
          break;
        case EEditorSubPosition.IecType:
          switch (eEditorPosition)
          {
            case EEditorPosition.SymbolSet:
              return 2;
            case EEditorPosition.DataTypeSet:
              return 2;
          }
          break;
        case EEditorSubPosition.SymbolType:
          switch (eEditorPosition)
          {
            case EEditorPosition.SymbolSet:
              return 3;
            case EEditorPosition.DataTypeSet:
              return 0;
          }
          break;
        case EEditorSubPosition.PublishedSymbol:
          return 0;
      }
      return 0;
    }
  }
}
