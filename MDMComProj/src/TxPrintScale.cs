/*
 * Print scaling options numbered 0 to 2; the explicit values and Guid tie each member to the COM
 * type library.
 */
namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
[Guid("13844AAE-CC96-4803-80CF-98F7EB294AB6")]
    public enum TxPrintScale
    {
        poNone = 0,
        poProportional = 1,
        poPrintToFit = 2,
    }
}
