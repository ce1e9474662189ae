namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
    /// <summary>
    /// Coclass interface of the control: IMDMCom with its events. CoClass makes a caller's
    /// new MDMCom() create MDMComClass.
    /// </summary>
    [ComImport,
        Guid("CEF9023E-EC0F-40E2-9962-6D7365937DE6"),
        CoClass(typeof(MDMComClass))]
    public interface MDMCom : IMDMCom, IMDMComEvents_Event
    {
    }
}
