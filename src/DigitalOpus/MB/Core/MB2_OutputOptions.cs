/*
 * Output targets: a scene object, mesh assets in place, or a prefab.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_OutputOptions
	{
		bakeIntoSceneObject,
		bakeMeshAssetsInPlace,
		bakeIntoPrefab
	}   
}
