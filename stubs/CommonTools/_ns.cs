// Stand-in for the game engine library namespace CommonTools (the editor links against it).
namespace CommonTools
{
}
