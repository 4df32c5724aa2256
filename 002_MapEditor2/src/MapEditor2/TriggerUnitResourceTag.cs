/*
 * Holds a pointer to a native unit resource inside a managed object.
 */
namespace MapEditor2
{
	class TriggerUnitResourceTag
	{
		unsafe public TriggerUnitResourceTag(DocResource_Unit* res)
		{
			unitRes = res;
		}

		unsafe public DocResource_Unit* unitRes = null;
	};


}
