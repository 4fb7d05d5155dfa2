/// <summary>
/// Binary tree node with Left and Right child links, an active flag and a 16-bit priority.
/// </summary>
internal sealed class TreeNode
{
	internal bool IsActive;
	internal ushort Priority;
	internal TreeNode Left;
	internal TreeNode Right;
}
