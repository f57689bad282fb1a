/*
 * Separates plain mesh renderers from skinned mesh renderers.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB_RenderType
	{
		meshRenderer,
		skinnedMeshRenderer
	}   
}
