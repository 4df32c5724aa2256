// Stand-in for the game engine library namespace Math3d (the editor links against it).
namespace Math3d
{
}
