public struct UintInsets
{
	public UintInsets(uint left, uint top, uint right, uint bottom)
	{
		this.Left = left;
		this.Top = top;
		this.Right = right;
		this.Bottom = bottom;
	}
	public UintInsets(uint value)
	{
		this.Left = value;
		this.Top = value;
		this.Right = value;
		this.Bottom = value;
	}
	public uint Left;
	public uint Top;
	public uint Right;
	public uint Bottom;
}
