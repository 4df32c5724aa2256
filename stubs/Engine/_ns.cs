// Stand-in for the game engine library namespace Engine (the editor links against it).
namespace Engine
{
}
