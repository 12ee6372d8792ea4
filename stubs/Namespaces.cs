// Stand-in for outside namespaces that src imports but whose types it never uses (declared empty).
namespace pumpkin.geom { }
namespace pumpkin.ua { }
namespace LibUniSWF.Data.Display { }
namespace UILib.Display { }
namespace DG.Tweening { }
