// Stand-in for the game engine library namespace Common (the editor links against it).
namespace Common
{
}
