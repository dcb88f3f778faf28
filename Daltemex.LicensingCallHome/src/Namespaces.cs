// Namespaces that 019's using directives name and of which it uses nothing; no part of the suite
// holds them, so they are declared here for the directives to resolve.
namespace Daltemex.Backbone.Service
{
}

namespace Daltemex.Common.Dialogs
{
}
