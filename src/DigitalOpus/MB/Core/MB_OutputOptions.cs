/*
 * Four output targets. bakeIntoPrefab is 0 here but 2 in MB2_OutputOptions, so the numbers of the
 * two enums don't match.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB_OutputOptions
	{
		bakeIntoPrefab,
		bakeMeshsInPlace,
		bakeTextureAtlasesOnly,
		bakeIntoSceneObject
	}
}
