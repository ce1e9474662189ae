/*
 * Names three mouse buttons, left 0, right 1 and middle 2, matching the values the COM side uses.
 */
namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
[Guid("621E8E38-25F2-42F0-BE31-72BC9088A48B")]
    public enum TxMouseButton
    {
        mbLeft = 0,
        mbRight = 1,
        mbMiddle = 2,
    }
}
