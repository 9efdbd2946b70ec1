/*
 * Image alignments: Unknown is 0, the default, and Left, Right and Centered follow as 1, 2 and 3.
 */
namespace KeyMagic.Print
{
	public enum ImgAlignment
	{
		Unknown = 0x00000000,
		Left,
		Right,
		Centered
	}
}
