using System.Drawing;

public struct ColorQuad
{
	public ColorQuad(global::System.Drawing.Color topLeft, global::System.Drawing.Color topRight, global::System.Drawing.Color bottomLeft, global::System.Drawing.Color bottomRight)
	{
		this.TopLeft = topLeft;
		this.TopRight = topRight;
		this.BottomLeft = bottomLeft;
		this.BottomRight = bottomRight;
	}
	public ColorQuad(global::System.Drawing.Color color)
	{
		this.TopLeft = color;
		this.TopRight = color;
		this.BottomLeft = color;
		this.BottomRight = color;
	}
	public global::System.Drawing.Color TopLeft;
	public global::System.Drawing.Color TopRight;
	public global::System.Drawing.Color BottomLeft;
	public global::System.Drawing.Color BottomRight;
}
