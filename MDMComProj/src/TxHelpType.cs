/*
 * Names two help types, keyword as 0 and context as 1; these values must match the COM side.
 */
namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
[Guid("27CC7289-6035-4C69-AEF2-16F4FE5E43B0")]
    public enum TxHelpType
    {
        htKeyword = 0,
        htContext = 1,
    }
}
