// Stand-in: declares the namespaces that game files import but take nothing from (PowerTools,
// CielaSpike, 2D Toolkit's tile maps, and two engine namespaces). An empty declaration is enough
// for a `using` directive to resolve, so none of them holds a type.

namespace PowerTools { }
namespace CielaSpike { }
namespace tk2dRuntime.TileMap { }
namespace UnityEngine.SceneManagement { }
namespace UnityEngine.Assertions.Comparers { }
