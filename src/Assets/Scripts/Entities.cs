// Namespaces that the scripted player and the second tutorial import; the data classes they use
// (HeroData, DragonPowerData, ...) stay in the global namespace.
namespace Entity
{
}

namespace DragonEntity
{
}
