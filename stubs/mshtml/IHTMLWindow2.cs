// Stand-in for the mshtml interop assembly, which no package registry serves: only the member
// that FrmLogin calls on the page's window. On Windows the real Microsoft.mshtml takes its place.
namespace mshtml
{
    public interface IHTMLWindow2
    {
        object execScript(string code, string language);
    }
}
