public partial class gameSystem
{
	// ShaderLab lines picked by makeMaterial's selectors.
	private readonly string[] blend_tbl = {
		"Blend SrcAlpha OneMinusSrcAlpha",
		"Blend SrcAlpha One",
		"BlendOp RevSub Blend SrcAlpha One",
		"Blend DstColor Zero",
		"Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha OneMinusSrcAlpha",
		"Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha OneMinusSrcAlpha",
		"Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha OneMinusSrcAlpha",
	};
	/// <summary>
	/// Index 0 hides back faces; index 1 draws both sides of each polygon.
	/// </summary>
	private readonly string[] cull_tbl = { "Cull Back", "Cull Off" };
	/// <summary>
	/// Index 0 adds no line; index 1 binds the mesh's texture coordinates in a legacy BindChannels
	/// block.
	/// </summary>
	private readonly string[] bind_tbl = { "", "Bind \"TexCoord\", texcoord" };
	/// <summary>
	/// DOUBLE multiplies the product by two: a texel of 0.5 times a vertex colour of 0.6 gives 0.3,
	/// shown as 0.6.
	/// </summary>
	private readonly string[] combine_tbl = { "Combine texture * primary", "Combine texture * primary DOUBLE" };
}
