/// <summary>
/// Groups two TreeNode references, First and Second, into one mutable object.
/// </summary>
internal sealed class NodePair
{
	internal TreeNode First;
	internal TreeNode Second;
}
