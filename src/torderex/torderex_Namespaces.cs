// The views import these namespaces; nothing that they call lives in them.
namespace torderex.animations { }
namespace torderex.variables { }
