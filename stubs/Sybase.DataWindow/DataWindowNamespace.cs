// Stand-in for the top-level namespace DataWindow (not Sybase.DataWindow) that five host files
// import with `using DataWindow;` and use nothing from. A namespace exists for a using directive
// only if a type lives in it, so it holds this one empty type.
namespace DataWindow
{
    internal static class NamespaceMarker
    {
    }
}
