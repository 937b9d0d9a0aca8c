public struct Dimensions
{
	public uint Width;
	public uint Height;
}
