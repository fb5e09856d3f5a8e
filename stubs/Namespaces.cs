// Stand-in for the host program, which is not part of this project: namespaces that the web back
// end imports and takes nothing from. A namespace is seen from another assembly only through a
// type in it, so each holds one empty internal class.
namespace NGraphics { class Marker { } }

namespace Seldevel.Model.Acl { class Marker { } }

namespace Seldevel.Model.Build { class Marker { } }

namespace Seldevel.Model.Summary { class Marker { } }

namespace MiriVel.Seldevel.Model.FileTransfer { class Marker { } }
