// Stand-in for the game engine library namespace WControls (the editor links against it).
namespace WControls
{
}
