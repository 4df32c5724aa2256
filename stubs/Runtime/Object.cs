// Stand-in for the game engine library namespace Runtime: PropertiesF aliases Runtime.Object.
namespace Runtime
{
	public class Object
	{
	}
}
