namespace ELREVIA.IecSymbolPublishing.Domain.SymbolCounting
{
    using System;

    /// <summary> Enumeration for different kinds of symbols. </summary>
    public enum EKindOfSymbol
    {
        /// <summary> Is a variable. </summary>
        Variable = 0
        ,
        /// <summary> Is an array. </summary>
        Array = 1
        ,
        /// <summary> Is a data type. </summary>
        DataType = 2
    }
}
