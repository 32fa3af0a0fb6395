// Namespaces named by using lines of the game; they hold no types.
namespace ObroVik.Extensions
{
}

namespace ObroVik.Analytics
{
}

namespace cytatix.tt_supercasual.reporting
{
}
