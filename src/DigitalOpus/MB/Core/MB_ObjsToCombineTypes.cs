/*
 * Object filter: prefabs only, scene objects only, or either kind.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB_ObjsToCombineTypes
	{
		prefabOnly,
		sceneObjOnly,
		dontCare
	};
}
