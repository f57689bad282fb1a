/*
 * Chooses between Unity's texture packing and the MeshBaker packer.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_PackingAlgorithmEnum
	{
		UnitysPackTextures,
		MeshBakerTexturePacker
	}
}
