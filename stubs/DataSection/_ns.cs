// Stand-in for the game engine library namespace DataSection (the editor links against it).
namespace DataSection
{
}
