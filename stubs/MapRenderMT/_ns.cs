// Stand-in for the game engine library namespace MapRenderMT (the editor links against it).
namespace MapRenderMT
{
}
