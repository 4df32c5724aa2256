// Stand-in for the game engine library namespace Models (the editor links against it).
namespace Models
{
}
