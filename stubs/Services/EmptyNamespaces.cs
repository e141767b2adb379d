// Namespaces the game names only in a using directive (SocialPlatforms, GoSocial, ValroVio.SuperSplines.Scripts): declared empty.
namespace SocialPlatforms
{
}

namespace GoSocial
{
}

namespace ValroVio.SuperSplines.Scripts
{
}
