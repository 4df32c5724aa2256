// Stand-in for the game engine library namespace Ini (the editor links against it).
namespace Ini
{
}
