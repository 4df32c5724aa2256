// Stand-in for the game engine library namespace Units (the editor links against it).
namespace Units
{
}
