namespace Mellatra.Android
{
	// The EXIF orientation values of a photo.
	public enum ImageOrientation
	{
		/// <summary>
		/// Values 2, 4, 5 and 7, the mirrored orientations, have no member.
		/// </summary>
		Normal = 1,
		Rotate180 = 3,
		Rotate90 = 6,
		Rotate270 = 8
	}
}
