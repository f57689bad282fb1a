/*
 * UV2 choices: preserve current lightmapping, ignore UV2, copy it unchanged, or generate a new
 * layout.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_LightmapOptions
	{
		preserve_current_lightmapping,
		ignore_UV2,
		copy_UV2_unchanged,
		generate_new_UV2_layout
	}
}
