// Stand-in for the game engine library namespace DataStorage (the editor links against it).
namespace DataStorage
{
}
