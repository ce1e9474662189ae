/*
 * Names four border styles numbered 0 to 3, with a fixed Guid so the type matches its type library
 * entry.
 */
namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
[Guid("38846D32-E838-42F3-97C4-31D1DC557D11")]
    public enum TxActiveFormBorderStyle
    {
        afbNone = 0,
        afbSingle = 1,
        afbSunken = 2,
        afbRaised = 3,
    }
}
