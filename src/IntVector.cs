/// <summary>
/// Growable list of ints: Add stores at the next index and returns that index, doubling the backing
/// array when full. For example, the 17th Add copies 16 items into 32 slots. GetAt checks only the
/// array's bounds, not Count, and ToArray copies the first Count items.
/// </summary>
[global::System.Reflection.DefaultMemberAttribute("Item")]
internal sealed class IntVector
{
    private int[] items;

    private int count;

    public int Count()
    {
        return this.count;
    }

    public int GetAt(int index)
    {
        return this.items[index];
    }

    public IntVector()
    {
        this.items = new int[16];
    }

    public int Add(int value)
    {
        if (this.count == this.items.Length)
        {
            int[] larger = new int[this.count * 2];
            System.Array.Copy(this.items, 0, larger, 0, this.count);
            this.items = larger;
        }

        this.items[this.count] = value;
        return this.count++;
    }

    public int[] ToArray()
    {
        int[] result = new int[this.count];
        System.Array.Copy(this.items, 0, result, 0, this.count);
        return result;
    }
}
