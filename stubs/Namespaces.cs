// Stand-in for outside namespaces that src imports but whose types it never uses (an empty namespace is not visible from another assembly, so each holds one internal marker type).
namespace pumpkin.geom { static class NamespaceMarker { } }
namespace pumpkin.ua { static class NamespaceMarker { } }
namespace LibUniSWF.Data.Display { static class NamespaceMarker { } }
namespace UILib.Display { static class NamespaceMarker { } }
namespace DG.Tweening { static class NamespaceMarker { } }
namespace Facebook.MiniJSON { static class NamespaceMarker { } }
