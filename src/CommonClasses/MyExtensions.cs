/*
 * Extension methods and static helpers for a Windows Forms program, grouped into control-tree
 * searching, removal of TableLayoutPanel rows and columns, string splitting, replacing and
 * trimming, font and image serialization, image scaling and colour effects, and GDI+ drawing. The
 * drawing helpers build on each other: NewBrush turns a BrushStyle and two colours into a brush,
 * and DrawBrushText fills with that brush, draws a border and an optional image through DrawImage,
 * shrinks the text area by the width DrawImage returns, then draws the text rotated or flat. A
 * FontConverter, a black brush and a StringFormat are static state shared by every call; the
 * static constructor sets up the StringFormat. Image-returning methods give back new bitmaps the
 * caller must dispose, except ReduceQuality, which may return its own input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using CommonControls;

namespace CommonClasses
{
    public static class MyExtensions
	{
		#region Controls

		/// <summary>
		/// Finds all Controls of a certain type (recursively) given an ancestor control
		/// </summary>
		/// <typeparam name="T">the Type (derived from Windows.Forms.Control) you should find the children from</typeparam>
		/// <param name="f">The Form object</param>
		/// <param name="control">The parent (or ancestor) control to start your search at</param>
		/// <returns>a collection of all T controls that ARE descendants of control</returns>
		public static MyList<T> FindControlsByType<T>(this Form f, Control control) where T : Control
		{
			// A null ancestor means the whole form is searched; otherwise f is only passed down
			// the recursion. A control counts only if its runtime type is exactly T, so subclasses
			// of T are not found, and the children of a match are not searched.
			if(control == null)
				control = f;

			var rslt = new MyList<T>();
			foreach(Control c in control.Controls)
			{
				if(c.GetType() == typeof(T))
                {
					rslt.Add((T)c);
				}
				else
				{
					// Each recursive call builds its own list, and its items are copied into rslt
					// before that list is disposed at the end of the using block.
					using(MyList<T> lst2 = FindControlsByType<T>(f, c))
					{
						if(lst2.Count > 0)
						{
							rslt.AddRange(lst2);
						}
					}
                }
			}
			return rslt;
		}
		#endregion

		//https://stackoverflow.com/questions/6309950/is-it-possible-to-delete-remove-a-specific-row-or-column-from-a-tablelayoutpanel

		public static void RemoveRows(this TableLayoutPanel Panel, int RowIndexRem, int RowRemCount)
		{
			// Styles are removed from the last index of the range back to the first, so each
			// RemoveAt index still points at the intended style. Example: RowIndexRem 2 and
			// RowRemCount 2 on six rows removes style 3, then style 2.
			for(int i = RowRemCount - 1; i >= 0; i--)
				Panel.RowStyles.RemoveAt(RowIndexRem + i);

			// Matching controls are collected first and removed in a second loop, because
			// Panel.Controls cannot change while it is being enumerated.
			var controlsToRemove = new List<Control>();
			foreach(Control ctrl in Panel.Controls)
			{
				int r = Panel.GetRow(ctrl);

				if(r >= RowIndexRem && r < RowIndexRem + RowRemCount)
					controlsToRemove.Add(ctrl);
			}

			foreach(Control c in controlsToRemove)
				Panel.Controls.Remove(c);

			// Remaining controls below the removed range move up by RowRemCount. With the example
			// above, a control in row 4 moves to row 2, one in row 5 moves to row 3, and RowCount
			// becomes 4. Controls in rows 2 and 3 are already gone, so every row greater than
			// RowIndexRem is at least RowIndexRem + RowRemCount.
			foreach(Control ctrl in Panel.Controls)
			{
				int r = Panel.GetRow(ctrl);

				if(r > RowIndexRem)
					Panel.SetRow(ctrl, r - RowRemCount);
			}

			Panel.RowCount = Panel.RowCount - RowRemCount;
		}

		/// <summary>
		/// Mirrors RemoveRows for columns: it drops the column styles from last to first, removes
		/// the controls in the range, shifts later columns left by ColRemCount and reduces
		/// ColumnCount.
		/// </summary>
		public static void RemoveCols(this TableLayoutPanel Panel, int ColIndexRem, int ColRemCount)
		{
			for(int i = ColRemCount - 1; i >= 0; i--)
				Panel.ColumnStyles.RemoveAt(ColIndexRem + i);

			var controlsToRemove = new List<Control>();
			foreach(Control ctrl in Panel.Controls)
			{
				int c = Panel.GetColumn(ctrl);

				if(c >= ColIndexRem && c < ColIndexRem + ColRemCount)
					controlsToRemove.Add(ctrl);
			}

			foreach(Control c in controlsToRemove)
				Panel.Controls.Remove(c);

			foreach(Control ctrl in Panel.Controls)
			{
				int c = Panel.GetColumn(ctrl);

				if(c > ColIndexRem)
					Panel.SetColumn(ctrl, c - ColRemCount);
			}

			Panel.ColumnCount = Panel.ColumnCount - ColRemCount;
		}

		//	References
		//	https://stackoverflow.com/questions/1547476/easiest-way-to-split-a-string-on-newlines-in-net
		/// <summary>
		/// Splits a string on a separator, skipping empty and whitespace-only parts
		/// </summary>
		public static MyList<string> LowMemSplit(this string s, string seperator)
		{
			// Walks the string with IndexOf and builds no intermediate array. Parts that are empty
			// or whitespace-only are skipped, but the parts that are kept are not trimmed. Example
			// with "," on "a,,b, ,": "a" is kept, the separator right after it is stepped over,
			// "b" is kept, and " " is dropped, giving [a, b].
			MyList<string> rslt = new MyList<string>();
			int ptrStart = 0;

			int SeparatorIndex = s.IndexOf(seperator);
			while(SeparatorIndex > -1)
			{
				// A separator at ptrStart means the part in front of it is empty, so the pointer
				// just steps past the separator.
				if(SeparatorIndex == ptrStart)
				{
					// If multiple Separators in a row
					ptrStart += seperator.Length;
					SeparatorIndex = s.IndexOf(seperator, ptrStart);
					if(SeparatorIndex == -1)
						break;
					continue;
				}

				string tmp = s.Substring(ptrStart, SeparatorIndex - ptrStart);
				if(tmp.Trim().Length > 0)
					rslt.Add(tmp);

				ptrStart = SeparatorIndex + seperator.Length;
				SeparatorIndex = s.IndexOf(seperator, ptrStart);
			}

			// Takes the text after the last separator. Once the pointer has reached the end of the
			// string, no tail is added.
			if(ptrStart < s.Length)
			{
				string tmp = s.Substring(ptrStart, s.Length - ptrStart);
				if(tmp.Trim().Length > 0)
					rslt.Add(tmp);
			}

			return rslt;
		}

		/// <summary>
		/// \s matches any whitespace character, including spaces, tabs and line breaks, so all of
		/// them are removed.
		/// </summary>
		public static string RemoveAllWhiteSpace(this string source)
		{
			return Regex.Replace(source, @"\s", "");
		}

		/// <summary>
		/// Strings no longer than length are returned unchanged. Longer ones keep their first
		/// length characters.
		/// </summary>
		public static string Truncate(this string source, int length)
		{
			if(source.Length > length)
			{
				source = source.Substring(0, length);
			}
			return source;
		}

		/// <summary>
		/// Replaces the selected character in 'source' with character 'c'
		/// </summary>
		public static string ReplaceAt(this string source, int Index, char c)
		{
			// An index inside the string replaces that character. An index equal to the length
			// appends c, so "ab".ReplaceAt(2, 'x') gives "abx" and an empty string with index 0
			// gives "x". Any other index throws.
			if(source.Length > 0 && Index < source.Length)
			{
				char[] chars = source.ToCharArray();
				chars[Index] = c;
				return new string(chars);
			}
			else
			{
				if(Index == source.Length)
				{
					return source + c;
				}
			}

			throw new Exception();
		}

		/// <summary>
		/// Replace with <see cref="StringComparison"/>
		/// </summary>
		public static string Replace(this string str, string oldValue, string newValue, StringComparison comparison)
		{
			// Copies the text between matches into a StringBuilder and writes newValue in place of
			// each match. The search restarts after the old match, so inserted text is never
			// scanned again. Example: "aXbx" with oldValue "x", newValue "--" and
			// OrdinalIgnoreCase gives "a--b--".
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			int previousIndex = 0;
			int index = str.IndexOf(oldValue, comparison);
			while(index != -1)
			{
				sb.Append(str.Substring(previousIndex, index - previousIndex));
				sb.Append(newValue);
				index += oldValue.Length;

				previousIndex = index;
				index = str.IndexOf(oldValue, index, comparison);
			}
			sb.Append(str.Substring(previousIndex));

			return sb.ToString();
		}

		/// <summary>
		/// Replace first occurrence of Text
		/// </summary>
		public static string ReplaceFirst(this string text, string search, string replace)
		{
			// Only the first match is replaced. If nothing matches, the same string instance is
			// returned.
			int pos = text.IndexOf(search);
			if(pos < 0)
			{
				return text;
			}
			return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
		}

		/// <summary>
		/// Returns a new string in which characters have been trimmed from the end of the specified string instance.
		/// </summary>
		public static string TrimEnd(this string input, string suffixToRemove, StringComparison comparisonType)
		{
			// Removes at most one trailing occurrence, so "a.txt.txt" with ".txt" becomes "a.txt".
			// A null input or suffix returns the input as it is.
			if(input != null && suffixToRemove != null && input.EndsWith(suffixToRemove, comparisonType))
			{
				return input.Substring(0, input.Length - suffixToRemove.Length);
			}

			return input;
		}

		/// <summary>
		/// Removes at most one leading occurrence of suffixToRemove. A null input or null
		/// suffixToRemove returns the input unchanged.
		/// </summary>
		public static string TrimStart(this string input, string suffixToRemove, StringComparison comparisonType)
		{
			if(input != null && suffixToRemove != null && input.StartsWith(suffixToRemove, comparisonType))
			{
				return input.Substring(suffixToRemove.Length, input.Length - suffixToRemove.Length);
			}

			return input;
		}

		/// <summary>
		/// Defaults to an ordinal, case-insensitive comparison.
		/// </summary>
		public static string TrimStart(this string input, string suffixToRemove) => TrimStart(input, suffixToRemove, StringComparison.OrdinalIgnoreCase);

		#region replace

		/// <summary>
		/// Uses the current culture's case-insensitive comparison, so the result can depend on the
		/// machine's culture settings.
		/// </summary>
		public static bool ContainsIgnoreCase(this string source, string toCheck)
		{
			return source.IndexOf(toCheck, StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		/// <summary>
		/// Only the first character is upper-cased and the rest is left alone. Null input and
		/// strings shorter than two characters come back unchanged.
		/// </summary>
		public static string FirstCharToUpper(this string input)
		{
			if(input != null && input.Length > 1)
			{
				return input[0].ToString().ToUpper() + input.Substring(1);
			}
			return input;
		}

		/// <summary>
		/// Joins an variable amount of strings (values) with a <see cref="char"/> in between (separator)
		/// </summary>
		public static string Join(char separator, params string[] values)
		{
			// Converts the char separator to a string so it can be passed to string.Join.
			return string.Join(separator.ToString(), values);
		}
		#endregion

		/// <summary>
		/// Used by <see cref="ConvertToString(System.Drawing.Font)"/>
		/// </summary>
		private static FontConverter m_FontConverter = new FontConverter();

		/// <summary>
		/// Uses the invariant form, so the text reads back the same through ConvertToFont whatever
		/// the current culture is.
		/// </summary>
		public static string ConvertToString(this Font Font)
		{
			return m_FontConverter.ConvertToInvariantString(Font);
		}

		/// <summary>
		/// Parses a string in the invariant format written by ConvertToString(Font). Malformed text
		/// makes the converter throw; CanConvertToFont checks for this beforehand.
		/// </summary>
		public static Font ConvertToFont(this string FontAsStr)
		{
			return (Font)m_FontConverter.ConvertFromInvariantString(FontAsStr);
		}

		/// <summary>
		/// The parsed font is disposed after use. The new font keeps only the name and the point
		/// size times ZoomMultiplier, so style is lost; for example "Arial, 9pt, style=Bold" with
		/// multiplier 2 gives a regular 18-point Arial.
		/// </summary>
		public static Font ConvertToFont(this string FontAsStr, int ZoomMultiplier)
		{
			using(Font font = (Font)m_FontConverter.ConvertFromInvariantString(FontAsStr))
			{
				return new Font(font.Name, font.SizeInPoints * ZoomMultiplier);
			}
		}

		/// <summary>
		/// Any exception during parsing is swallowed and reported as false. The test font is
		/// disposed, so only the yes-or-no answer survives.
		/// </summary>
		public static bool CanConvertToFont(this string FontAsStr)
		{
			try
			{
				Font font = FontAsStr.ConvertToFont();
				if(font != null)
				{
					font.Dispose();
					return true;
				}
			}
			catch(Exception)
			{
			}
			return false;
		}

		#region Conversions
		//https://social.msdn.microsoft.com/Forums/vstudio/en-US/1983ec72-86c3-4139-b818-2d7d16ddc5db/how-convert-imagebase64-to-byte

		public static string ConvertToString(this Image Img)
		{
			// Encodes the image to bytes with ImageConverter, then to Base64 text that
			// ConvertToImage(string) can read back.
			ImageConverter converter = new ImageConverter();
			return Convert.ToBase64String((byte[])converter.ConvertTo(Img, typeof(byte[])));
		}

		/// <summary>
		/// Same byte encoding as ConvertToString(Image), without the Base64 step.
		/// </summary>
		public static byte[] ConvertToByteArray(this Image Img)
		{
			ImageConverter converter = new ImageConverter();
			return (byte[])converter.ConvertTo(Img, typeof(byte[]));
		}

		/// <summary>
		/// Convert.FromBase64String throws on malformed text, while bytes the converter rejects
		/// give null.
		/// </summary>
		public static Image ConvertToImage(this string Base64String)
		{
			ImageConverter converter = new ImageConverter();
			byte[] b = Convert.FromBase64String(Base64String);
			if(converter.IsValid(b))
			{
				var image = converter.ConvertFrom(b) as Image;
				if(image != null)
				{
					return new Bitmap(image); // clone as the underlying stream is closed
				}
			}
			return null;
		}
		/// <summary>
		/// Returns null when the converter rejects the bytes. Unlike the string overload, this
		/// returns the converted image directly and does not copy it into a new Bitmap.
		/// </summary>
		public static Image ConvertToImage(this byte[] ByteArray)
		{
			ImageConverter converter = new ImageConverter();
			if(converter.IsValid(ByteArray))
			{
				return (Image)converter.ConvertFrom(ByteArray);
			}
			return null;
		}
		#endregion

		#region Scale

		/// <summary>
		/// Stretches to exactly NewWidth by NewHeight without keeping the aspect ratio. The caller
		/// owns the returned bitmap.
		/// </summary>
		public static Image Scale(this Image Src, int NewWidth, int NewHeight)
		{
			//https://codereview.stackexchange.com/questions/189625/resize-an-image-to-new-height-width

			Bitmap bmp = new Bitmap(NewWidth, NewHeight);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(Src, 0, 0, bmp.Width, bmp.Height);
			}
			return bmp;
		}

		public static Image Scale(this Image Src, float ScaleFactorX, float ScaleFactorY)
		{
			// Each size is truncated toward zero, so a 101-pixel width at 0.5 becomes 50. A factor
			// that leads to a zero size makes the Bitmap constructor throw.
			Bitmap bmp = new Bitmap((int)(Src.Width * ScaleFactorX), (int)(Src.Height * ScaleFactorY));
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.DrawImage(Src, 0, 0, bmp.Width, bmp.Height);
			}
			return bmp;
		}

		/// <summary>
		/// Scales both axes by the same factor.
		/// </summary>
		public static Image Scale(this Image Src, float ScaleFactor)
		{
			return Src.Scale(ScaleFactor, ScaleFactor);
		}
		#endregion

		/// <summary>
		/// Always writes PNG data, whatever extension FileName has. The temporary bitmap is
		/// disposed once it has been saved.
		/// </summary>
		public static void ScaleAndSave(this Image Src, int NewWidth, int NewHeight, string FileName)
		{
			using(Bitmap bmp = new Bitmap(NewWidth, NewHeight))
			{
				using(Graphics g = Graphics.FromImage(bmp))
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.DrawImage(Src, 0, 0, bmp.Width, bmp.Height);
				}
				bmp.Save(FileName, ImageFormat.Png);
			}
		}

		/// <summary>
		/// A multiplies each colour channel and B is added to it afterward, on a 0 to 1 scale;
		/// alpha is left as it is. Example: A 1.2 and B 0.1 turn a channel at 0.5 into 0.5 × 1.2 +
		/// 0.1 = 0.7.
		/// </summary>
		public static Image TransformIntensity(this Image Src, float A, float B)
		{
			//	https://stackoverflow.com/questions/6902896/how-to-adjust-image-contrast-and-brightness-in-c-sharp

			Bitmap bmp = new Bitmap(Src.Width, Src.Height);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				// GDI+ multiplies each colour as a row vector by this matrix. The diagonal holds
				// the scale, and the fifth row holds the offsets added to each channel.
				ColorMatrix colorMatrix = new ColorMatrix(new float[][]
				{
					new float[]{A, 0F, 0F, 0F, 0F},
					new float[]{0F, A, 0F, 0F, 0F},
					new float[]{0F, 0F, A, 0F, 0F},
					new float[]{0F, 0F, 0F, 1F, 0F},
					new float[]{B, B, B, 0F, 1F}
				});

				using(ImageAttributes attributes = new ImageAttributes())
				{
					attributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Default);

					g.DrawImage(Src, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, attributes);
				}
			}
			return bmp;
		}

		/// <summary>
		/// Makes a grayscale copy with reduced opacity, drawn through a colour matrix into a new
		/// bitmap of the same size.
		/// </summary>
		public static Image MakeWatermark(this Image Src)
		{
			//	https://stackoverflow.com/questions/6902896/how-to-adjust-image-contrast-and-brightness-in-c-sharp

			Bitmap bmp = new Bitmap(Src.Width, Src.Height);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				// Every output colour channel gets the same weighted sum 0.299R + 0.587G + 0.114B,
				// which makes the image gray. Alpha is multiplied by 0.2.
				ColorMatrix colorMatrix = new ColorMatrix(new float[][]
				{
					new float[]{0.299F, 0.299F, 0.299F, 0F, 0F},
					new float[]{0.587F, 0.587F, 0.587F, 0F, 0F},
					new float[]{0.114F, 0.114F, 0.114F, 0F, 0F},
					new float[]{0F, 0F, 0F, 0.2F, 0F},
					new float[]{0F, 0F, 0F, 0F, 1F}
				});

				using(ImageAttributes attributes = new ImageAttributes())
				{
					attributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Default);

					g.DrawImage(Src, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, attributes);
				}
			}
			return bmp;
		}

		/// <summary>
		/// Starts from the identity matrix so colours stay the same and only alpha changes. The
		/// matrix is applied to bitmaps only, through ColorAdjustType.Bitmap.
		/// </summary>
		public static Image SetOpacity(this Image image, float opacity)
		{
			var colorMatrix = new ColorMatrix();
			// Matrix33 scales alpha, so 0.5 halves the alpha of every pixel and 1 leaves the image
			// unchanged.
			colorMatrix.Matrix33 = opacity;
			var imageAttributes = new ImageAttributes();
			imageAttributes.SetColorMatrix(
			   colorMatrix,
			   ColorMatrixFlag.Default,
			   ColorAdjustType.Bitmap);
			var output = new Bitmap(image.Width, image.Height);
			using(var gfx = Graphics.FromImage(output))
			{
				gfx.SmoothingMode = SmoothingMode.AntiAlias;
				gfx.DrawImage(
				   image,
				   new Rectangle(0, 0, image.Width, image.Height),
				   0,
				   0,
				   image.Width,
				   image.Height,
				   GraphicsUnit.Pixel,
				   imageAttributes);
			}
			return output;
		}

		#region ReduceQuality
		//	https://stackoverflow.com/questions/1039998/how-can-i-re-sample-an-image-in-c-sharp

		public static long GetEstimatedJpegSaveLength(this Image img)
		{
			// Encodes the whole image as JPEG into memory only to measure the byte count. Nothing
			// is written to disk.
			using(MemoryStream ms = new MemoryStream())
			{
				img.Save(ms, ImageFormat.Jpeg);
				return ms.Length;
			}
		}

		/// <summary>
		/// NewHeight and NewWidth form a bounding box, and the image is scaled to fit inside it
		/// with its aspect ratio kept. Note that the height comes before the width in the parameter
		/// list.
		/// </summary>
		public static Image ReduceQuality(this Image Img, int NewHeight, int NewWidth, bool keepOldWhenSmaller)
		{
			// resizedImage starts as the input, so every early exit through the catch block
			// returns the image that was passed in.
			Image resizedImage = Img;
			try
			{

				// Property 0x0112 is the EXIF orientation tag. Img is rotated in place, so the
				// caller's image stays rotated even when it is returned unchanged.
				if(Img.PropertyIdList.Contains(0x0112))
				{
					// Only the first byte of the tag value is read. An unknown value reaches the
					// default case and throws, which the catch block below turns into returning
					// Img.
					int orientationValue = Img.GetPropertyItem(0x0112).Value[0];
					//https://stackoverflow.com/questions/34996215/c-sharp-rotating-images-according-to-exif-metadata
					switch(orientationValue)
					{
						case 0:
						case 1:
							// No rotation required.
							break;
						case 2:
							Img.RotateFlip(RotateFlipType.RotateNoneFlipX);
							break;
						case 3:
							Img.RotateFlip(RotateFlipType.Rotate180FlipNone);
							break;
						case 4:
							Img.RotateFlip(RotateFlipType.Rotate180FlipX);
							break;
						case 5:
							Img.RotateFlip(RotateFlipType.Rotate90FlipX);
							break;
						case 6:
							Img.RotateFlip(RotateFlipType.Rotate90FlipNone);
							break;
						case 7:
							Img.RotateFlip(RotateFlipType.Rotate270FlipX);
							break;
						case 8:
							Img.RotateFlip(RotateFlipType.Rotate270FlipNone);
							break;
						default:
							throw new NotImplementedException("An orientation of " + orientationValue.ToString() + " isn't implemented.");
					}
				}
				// The larger ratio sets the limit. Example: a 4000×2000 image with NewHeight 600
				// and NewWidth 800 gives a height ratio of about 3.33 and a width ratio of 5, so
				// the width branch runs and the result is 800×400.
				var heightRatio = Img.Height / (float)NewHeight;
				var widthRatio = Img.Width / (float)NewWidth;
				int height, width;
				if(heightRatio > widthRatio)
				{
					height = NewHeight;
					width = (int)(Img.Width / heightRatio);
				}
				else
				{
					height = (int)(Img.Height / widthRatio);
					width = NewWidth;
				}

				// new Bitmap(Img, width, height) draws Img at the computed size into a new bitmap.
				resizedImage = new Bitmap(Img, width, height);

				using(var ms = new MemoryStream())
				{
					using(EncoderParameters ep = new EncoderParameters(1))
					{
						// Looks up the codec whose format ID matches Img's raw format. Without
						// one, nothing is saved and the orientation of resizedImage is not
						// checked.
						ImageCodecInfo decoder = ImageCodecInfo.GetImageDecoders().FirstOrDefault(c => c.FormatID == Img.RawFormat.Guid);
						if(decoder != null)
						{   // trap missed codec
							// Encodes at quality 70 into the memory stream.
							ep.Param[0] = new EncoderParameter(
											 System.Drawing.Imaging.Encoder.Quality, //Save me some space
											 70L);

							resizedImage.Save(ms, decoder, ep);

							//Check to see if it's been roated. This can happen with portrait photos as well.
							if(resizedImage.PropertyIdList.Contains(0x0112))
							{
								int orientationValue2 = resizedImage.GetPropertyItem(0x0112).Value[0];
								//https://stackoverflow.com/questions/34996215/c-sharp-rotating-images-according-to-exif-metadata
								switch(orientationValue2)
								{
									case 0:
									case 1:
										// No rotation required.
										break;
									case 2:
										resizedImage.RotateFlip(RotateFlipType.RotateNoneFlipX);
										break;
									case 3:
										resizedImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
										break;
									case 4:
										resizedImage.RotateFlip(RotateFlipType.Rotate180FlipX);
										break;
									case 5:
										resizedImage.RotateFlip(RotateFlipType.Rotate90FlipX);
										break;
									case 6:
										resizedImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
										break;
									case 7:
										resizedImage.RotateFlip(RotateFlipType.Rotate270FlipX);
										break;
									case 8:
										resizedImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
										break;
									default:
										MyEnvironment.ShowDebugMsgBox();
										break;
								}
							}
						}
					}
				}
				// Compares the JPEG size of the original (newSize) with that of the resized copy
				// (oldSize). If the original is not larger, the original is returned instead.
				if(keepOldWhenSmaller)
				{
					//Let's check to see it it's actually reduced the quality.
					var newSize = Img.GetEstimatedJpegSaveLength();
					var oldSize = resizedImage.GetEstimatedJpegSaveLength();
					if(newSize <= oldSize)
					{ //Then return the image we started with.
						resizedImage = Img;
					}
				}
			}
			catch(Exception)
			{
				// Any failure while rotating, resizing or encoding falls back to the input image.
				resizedImage = Img;
			}
			return resizedImage;
		}

		#endregion

		/// <summary>
		/// Used by <see cref="MyPicture_PictureSelect(string)"/>
		/// </summary>
		public static Image SelectImage(string ImageFiles, string DlgTitle)
		{
			// Returns null both when the user cancels and when the chosen file cannot be loaded as
			// a Bitmap.
			var openPictureDialog = new OpenFileDialog();
			openPictureDialog.Title = DlgTitle;
			// ImageFiles is the label shown before the pattern list. The part after "|" is the
			// list of extensions the dialog filters on.
			openPictureDialog.Filter = ImageFiles + " (*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png";
			Image img = null;
			if(openPictureDialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// The Bitmap is built from the file path, so any load error lands in the catch
					// block below.
					img = new Bitmap(openPictureDialog.FileName);
				}
				catch
				{
					img = null;
				}
			}
			return img;
		}
		//	Source: https://social.msdn.microsoft.com/Forums/vstudio/en-US/d9c69fba-49a2-4aa7-8015-9c47c8cc45ed/graphicsdrawstring-elfipsis-character?forum=winforms
		//	Converted to Fully-Functional Extension
		public static string EllipsisCharacter(this Graphics g, Font f, string s, float Width)
		{
			// A string that already fits is returned unchanged, without an ellipsis.
			SizeF size = g.MeasureString(s, f);
			if(size.Width <= Width)
				return s; ;

			string rslt = s;
			// Removes one character at a time and measures the text with "..." added, so a string
			// of n characters can take up to n measurements. If not even one character plus "..."
			// fits, only "..." is returned.
			while(rslt.Length > 1)
			{
				rslt = rslt.Substring(0, rslt.Length - 1);
				string tmp = rslt + "...";
				if(g.MeasureString(tmp, f).Width <= Width)
					return tmp;
			}

			return "...";
		}

		/// <summary>
		/// Each DrawLine and DrawRectangle overload creates a pen for this single call and disposes
		/// it at once.
		/// </summary>
		public static void DrawLine(this Graphics g, Color c, float X1, float Y1, float X2, float Y2)
		{
			using(Pen p = new Pen(c))
			{
				g.DrawLine(p, X1, Y1, X2, Y2);
			}
		}

		public static void DrawLine(this Graphics g, Color c, Point pt1, Point pt2)
		{
			using(Pen p = new Pen(c))
			{
				g.DrawLine(p, pt1.X, pt1.Y, pt2.X, pt2.Y);
			}
		}

		public static void DrawLine(this Graphics g, Color c, float PenWidth, float X1, float Y1, float X2, float Y2)
		{
			using(Pen p = new Pen(c, PenWidth))
			{
				g.DrawLine(p, X1, Y1, X2, Y2);
			}
		}

		/// <summary>
		/// Closes the outline and fills it, then outlines it in the same colour so the anti-aliased
		/// edge is covered too.
		/// </summary>
		public static void FillFigure(this Graphics g, Color c, PointF[] Points)
		{
			// The caller's smoothing and interpolation modes are saved here and restored at the
			// end, so the Graphics state the caller set up is left as it was.
			SmoothingMode sm = g.SmoothingMode;
			InterpolationMode im = g.InterpolationMode;

			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;

			using(var gPath = new GraphicsPath())
			{
				gPath.StartFigure();
				gPath.AddLines(Points);
				// CloseFigure joins the last point back to the first, so Points need not repeat
				// the start point.
				gPath.CloseFigure();
				using(var shapeBrush = new SolidBrush(c))
				{
					g.FillPath(shapeBrush, gPath);
				}
				using(var shapeOutline = new Pen(c))
				{
					g.DrawPath(shapeOutline, gPath);
				}
			}

			g.SmoothingMode = sm;
			g.InterpolationMode = im;
		}

		public static void DrawRectangle(this Graphics g, Color c, Rectangle rc)
		{
			using(Pen p = new Pen(c))
			{
				g.DrawRectangle(p, rc);
			}
		}

		/// <summary>
		/// Insets the rectangle by Width on the left and top and by Width + 1 on the width and
		/// height. Example: rc (0,0,100,50) with Width 2 is drawn as (2,2,97,47) with a 2-pixel
		/// pen.
		/// </summary>
		public static void DrawRectangleBorder(this Graphics g, Rectangle rc, Color Border, int Width)
		{
			var borderRect = rc;
			borderRect.X += Width;
			borderRect.Y += Width;
			borderRect.Width -= Width + 1;
			borderRect.Height -= Width + 1;
			using(Pen p = new Pen(Border, Width))
			{
				g.DrawRectangle(p, borderRect);
			}
		}

		/// <summary>
		/// Draws a 1-pixel outline on rc itself, with no inset.
		/// </summary>
		public static void DrawRectangleBorder(this Graphics g, Rectangle rc, Color Border)
		{
			using(Pen pBorder = new Pen(Border, 1))
			{
				g.DrawRectangle(pBorder, rc); // Border
			}
		}

		public static void DrawRectangleBorder(this Graphics g, Rectangle rc, Brush br)
		{
			using(Pen pBorder = new Pen(br, 1))
			{
				g.DrawRectangle(pBorder, rc); // Border
			}
		}

		public static void FillRectangle(this Graphics g, Color c, Rectangle rc)
		{
			using(Brush b = new SolidBrush(c))
			{
				g.FillRectangle(b, rc);
			}
		}

		/// <summary>
		/// Color.Empty skips the border. The fill still starts one pixel inside rc either way.
		/// </summary>
		public static void FillRectangle(this Graphics g, Color cBorder, Color cBrush, Rectangle rc)
		{
			if(cBorder != Color.Empty)
				g.DrawRectangle(cBorder, rc); // Border
			using(Brush br = NewBrush(cBrush))
			{
				// DrawRectangle covers x through x+Width, so filling from x+1 with width-1 paints
				// only the area inside the 1-pixel border.
				var rcFill = rc;
				rcFill.X += 1;
				rcFill.Y += 1;
				rcFill.Width -= 1;
				rcFill.Height -= 1;
				g.FillRectangle(br, rcFill);
			}
		}

		/// <summary>
		/// The border is always drawn. If the two background colours are equal the fill is solid,
		/// otherwise it is a vertical gradient from cBack1 to cBack2.
		/// </summary>
		public static void FillRectangle(this Graphics g, Color cBorder, Color cBack1, Color cBack2, Rectangle rc)
		{
			g.DrawRectangle(cBorder, rc); // Border
			var rcFill = rc;
			rcFill.X += 1;
			rcFill.Y += 1;
			rcFill.Width -= 1;
			rcFill.Height -= 1;
			g.DrawBrush(rcFill, cBack1 == cBack2 ? BrushStyle.Solid : BrushStyle.LinearGradient_TopDown, cBack1, cBack2);
		}

		/// <summary>
		/// Used by <see cref="DrawEllipsesString(Graphics, Font, Brush, Rectangle, string)"/>
		/// </summary>
		private static Brush BlackBrush = new SolidBrush(Color.Black);
		/// <summary>
		/// Used by <see cref="DrawEllipsesString(Graphics, Font, Brush, Rectangle, string)"/>
		/// </summary>
		private static StringFormat StrFmt = new StringFormat();
		/// <summary>
		/// Used by <see cref="DrawEllipsesString(Graphics, Font, Brush, Rectangle, string)"/>
		/// </summary>
		static MyExtensions()
		{
			// Set up once for every DrawEllipsesString call: near-aligned horizontally, centred
			// vertically, on a single line that never wraps.
			StrFmt.Alignment = StringAlignment.Near;
			StrFmt.LineAlignment = StringAlignment.Center;
			StrFmt.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.LineLimit;
		}

		/// <summary>
		/// Draws with the shared black brush, which must not be disposed by callers.
		/// </summary>
		public static void DrawEllipsesString(this Graphics g, Font f, Rectangle rc, string s)
		{
			DrawEllipsesString(g, f, BlackBrush, rc, s);
		}

		public static void DrawEllipsesString(this Graphics g, Font f, Brush Fore, Rectangle rc, string s)
		{
			// The text is shortened with EllipsisCharacter to the rectangle width before it is
			// drawn, because the shared StringFormat does no trimming of its own.
			g.DrawString(g.EllipsisCharacter(f, s, rc.Width), f, Fore, rc, StrFmt);
		}

		/// <summary>
		/// EndEllipsis and PreserveGraphicsClipping are always added to the caller's flags, so they
		/// cannot be turned off here.
		/// </summary>
		public static void DrawText(this Graphics g, Font f, Rectangle rc, Color TextFore, string s, TextFormatFlags TextFlags)
		{
			const TextFormatFlags defaultFormat = TextFormatFlags.EndEllipsis | TextFormatFlags.PreserveGraphicsClipping;
			TextRenderer.DrawText(g, s, f, rc, TextFore, defaultFormat | TextFlags); // Draws single-line text
		}

		/// <summary>
		/// Each NewBrush variant returns a new brush that the caller must dispose.
		/// </summary>
		public static Brush NewBrush(Color c)
		{
			return new SolidBrush(c);
		}

		public static Brush NewBrush_Hatch30(Color c1, Color c2)
		{
			return new HatchBrush(HatchStyle.Percent30, c1, c2);
		}

		public static Brush NewBrush_SmallCheckerBoard(Color c1, Color c2)
		{
			return new HatchBrush(HatchStyle.SmallCheckerBoard, c1, c2);
		}

		public static Brush NewBrush_DarkUpwardDiagonal(Color c1, Color c2)
		{
			return new HatchBrush(HatchStyle.DarkUpwardDiagonal, c1, c2);
		}

		/// <summary>
		/// The gradient runs across the rectangle's width, from one pixel left of rc to rc.Right.
		/// For example, rc at X 10 with width 50 gives points x = 9 and x = 60.
		/// </summary>
		public static Brush NewBrush_LinearGradient_LeftRight(Rectangle rc, Color c1, Color c2)
		{
			return new LinearGradientBrush(new Point(rc.X - 1, rc.Y), new Point(rc.X - 1 + rc.Width + 1, rc.Y), c1, c2);
		}

		/// <summary>
		/// The vertical version of the left-to-right gradient: it runs from one pixel above rc to
		/// rc.Bottom.
		/// </summary>
		public static Brush NewBrush_LinearGradient_TopDown(Rectangle rc, Color c1, Color c2)
		{
			return new LinearGradientBrush(new Point(rc.X, rc.Y - 1), new Point(rc.X, rc.Y - 1 + rc.Height + 1), c1, c2);
		}

		/// <summary>
		/// Chooses the brush factory that matches Style. Solid uses only c1, and the gradients use
		/// rc to place their end points.
		/// </summary>
		public static Brush NewBrush(BrushStyle Style, Rectangle rc, Color c1, Color c2)
		{
			switch(Style)
			{
				case BrushStyle.Solid:
					return NewBrush(c1);
				case BrushStyle.Hatch_Percent30:
					return NewBrush_Hatch30(c1, c2);
				case BrushStyle.SmallCheckerBoard:
					return NewBrush_SmallCheckerBoard(c1, c2);
				case BrushStyle.DarkUpwardDiagonal:
					return NewBrush_DarkUpwardDiagonal(c1, c2);
				case BrushStyle.LinearGradient_LeftRight:
					return NewBrush_LinearGradient_LeftRight(rc, c1, c2);
				case BrushStyle.LinearGradient_TopDown:
					return NewBrush_LinearGradient_TopDown(rc, c1, c2);
				// An unlisted style gives null. DrawBrushText checks for a null brush and then
				// skips the fill.
				default:
					return null;
			}
		}

		/// <summary>
		/// The brush is built for rc and disposed once the rectangle is filled.
		/// </summary>
		public static void DrawBrush(this Graphics g, Rectangle rc, BrushStyle Style, Color cBrush1, Color cBrush2)
		{
			using(Brush br = NewBrush(Style, rc, cBrush1, cBrush2))
			{
				g.FillRectangle(br, rc);
			}
		}

		public static void DrawSolidBrush(this Graphics g, Rectangle rc, Color cBrush)
		{
			using(Brush br = NewBrush(BrushStyle.Solid, rc, cBrush, cBrush))
			{
				g.FillRectangle(br, rc);
			}
		}

		/// <summary>
		/// Returns the room the image takes up plus a 5-pixel gap: its width when drawn flat, its
		/// height when rotated. A null image draws nothing and returns 0. An Off of int.MaxValue
		/// means the position is worked out here.
		/// </summary>
		public static int DrawImage(this Graphics g, Rectangle rc, Image img, int Off, bool Rotate)
		{
			if(img == null)
				return 0;
			Image imgImage;
			Rectangle rcImg;
			int Width;
			if(Rotate)
			{
				// Rotates a clone, so the caller's image stays the same. The clone is disposed
				// after drawing.
				imgImage = (Image)img.Clone();
				imgImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
				// Centres the rotated image horizontally. Example: rc width 40 and image width 16
				// give Off = 12.
				if(Off == int.MaxValue)
				{
					Off = (rc.Width - imgImage.Width) / 2;
				}
				// The rotated image sits 5 pixels above the bottom of rc, and its height plus that
				// gap is the room used along the vertical text.
				rcImg = new Rectangle(rc.Left + Off, rc.Top + rc.Height - imgImage.Height - 5, imgImage.Width, imgImage.Height);
				Width = imgImage.Height + 5;
			}
            else
            {
				imgImage = img;
				int yOff;
				if(Off == int.MaxValue)
                {
					// Centres the image vertically and rounds down by one more pixel when the gap
					// is odd. Example: a gap of 13 gives 6 - 1 = 5. A 16-pixel image in a 24-pixel
					// rectangle is pinned to an offset of 2 instead of 4.
					int Height_Diff = rc.Height - imgImage.Height;
					if(imgImage.Height == 16 && rc.Height == 24)
                    {
						yOff = 2;
                    }
					else
						yOff = Height_Diff / 2 - Height_Diff % 2;
				}
				else
                {
					yOff = Off;
                }
				// Flat images always start 5 pixels from the left edge of rc. Off only moves them
				// vertically.
				rcImg = new Rectangle(rc.Left + 5, rc.Top + yOff, imgImage.Width, imgImage.Height);
				Width = imgImage.Width + 5;
			}
			g.DrawImage(imgImage, rcImg);
			if(Rotate)
				imgImage.Dispose();
			return Width;
		}

		/// <summary>
		/// Works in a fixed order: fill, border, image, text. rc is a copy, so shrinking it after
		/// the image changes only the space left for the text here.
		/// </summary>
		public static void DrawBrushText(this Graphics g, Rectangle rc, Color Border, Brush br, Image Img, int yOff_Img, Font f, Color TextFore, bool Rotate, string s, bool EndEllipsis,
			TextFormatFlags TextFlags)
		{
			// Color.Empty means no border. The same sentinel is used in FillRectangle.
			bool HasBorder = Border != Color.Empty;

			// Fill BrushStyle
			if(br != null)
				g.FillRectangle(br, rc);

			// Border
			if(HasBorder)
			{
				using(Pen p = new Pen(Border, 1))
				{
					g.DrawRectangle(p, rc);
				}
			}
			if(Img != null)
			{
				// The space the image uses is taken off the bottom of rc when rotated, because the
				// text runs upward, or off the left side when drawn flat.
				int Width = g.DrawImage(rc, Img, yOff_Img, Rotate);
				if(Rotate)
					rc.Height -= Width;
				else
				{
					rc.Width -= Width;
					rc.X += Width;
				}
			}
			// Only the Right and HorizontalCenter flags are checked, and text with neither is
			// treated as left-aligned.
			bool TextFlagsRight = (TextFlags & TextFormatFlags.Right) == TextFormatFlags.Right;
			bool TextFlagsHorzCenter = (TextFlags & TextFormatFlags.HorizontalCenter) == TextFormatFlags.HorizontalCenter;

			bool TextFlagsLeft = !TextFlagsRight && !TextFlagsHorzCenter;
			if(!string.IsNullOrEmpty(s))
			{
				// Insets the text area from the border. When rotated, the adjustments are smaller
				// for MyAppearance.Font_GridFixPitch than for other fonts.
				Rectangle rcText = rc;
				rcText.X += 2;
				rcText.Y += 1;
				rcText.Width -= 1;
				if(Rotate)
				{
					if(f == MyAppearance.Font_GridFixPitch)
					{
						rcText.Height -= 2;
						rcText.X -= 1;
					}
					else
                    {
						rcText.Height -= 2;
						rcText.X -= 2;
					}
					if(TextFlagsLeft)
						rcText.Y -= 2;
				}
				else
				{
					if(TextFlagsLeft)
						rcText.Width -= 2;
				}

				if(Rotate)
				{
					using(var translateMatrix = new Matrix())
					{
						// Rotates by -90 degrees and then moves the origin to the bottom of
						// rcText, centring the font height across its width, so text drawn at
						// (0,0) reads bottom to top.
						translateMatrix.Rotate(-90, MatrixOrder.Append);
						translateMatrix.Translate(rcText.Left + ((rcText.Width - f.Height) / 2), rcText.Bottom, MatrixOrder.Append);

						g.Transform = translateMatrix;

						using(var sf = new StringFormat())
						{
							sf.Trimming = StringTrimming.EllipsisCharacter;
							sf.Alignment = TextFlagsRight ? StringAlignment.Far : TextFlagsLeft ? StringAlignment.Near : StringAlignment.Center;
							sf.LineAlignment = StringAlignment.Center;
							sf.FormatFlags |= StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap;
							using(var fBrush = NewBrush(TextFore))
							{
								// Width and height are swapped because the rectangle is given in
								// the rotated coordinate space.
								g.DrawString(s, f, fBrush, new Rectangle(0, 0, rcText.Height, rcText.Width), sf);
							}
						}
						// Resets to the identity transform, not to whatever transform the caller
						// had set before.
						g.ResetTransform();
					}
				}
			
				else
                {
					// Text
					TextRenderer.DrawText(
						g,
						s,
						f,
						rcText,
						TextFore,
						TextFormatFlags.PreserveGraphicsClipping | (EndEllipsis ? TextFormatFlags.EndEllipsis : 0) | TextFlags);

				}
			}
		}

		/// <summary>
		/// This overload and the ones below only fill in defaults: int.MaxValue for automatic image
		/// placement, a null image, no rotation and EndEllipsis on. Where a BrushStyle is given,
		/// the brush is built for rc and disposed after drawing.
		/// </summary>
		public static void DrawBrushText(this Graphics g, Rectangle rc, Color Border, Brush br, Image Img, Font f, Color TextFore, bool Rotate, string s, bool EndEllipsis, TextFormatFlags TextFlags)
		{
			g.DrawBrushText(rc, Border, br, Img, int.MaxValue, f, TextFore, Rotate, s, EndEllipsis, TextFlags);
		}

		public static void DrawBrushText(this Graphics g, Rectangle rc, Color Border, BrushStyle Style, Color cBrush1, Color cBrush2, Image Img, Font f, Color TextFore, bool Rotate, string s, bool EndEllipsis, TextFormatFlags TextFlags)
		{
			using(Brush br = NewBrush(Style, rc, cBrush1, cBrush2))
			{
				g.DrawBrushText(rc, Border, br, Img, int.MaxValue, f, TextFore, Rotate, s, EndEllipsis, TextFlags);
			}
		}

		public static void DrawBrushText(this Graphics g, Rectangle rc, Color Border, BrushStyle Style, Color cBrush1, Color cBrush2, Image Img, int yOff_Img, Font f, Color TextFore, bool Rotate, string s, bool EndEllipsis, TextFormatFlags TextFlags)
		{
			using(Brush br = NewBrush(Style, rc, cBrush1, cBrush2))
			{
				g.DrawBrushText(rc, Border, br, Img, yOff_Img, f, TextFore, Rotate, s, EndEllipsis, TextFlags);
			}
		}

		public static void DrawBrushText(this Graphics g, Rectangle rc, Color Border, Brush br, Font f, Color TextFore, string s, TextFormatFlags TextFlags)
		{
			g.DrawBrushText(rc, Border, br, null, int.MaxValue, f, TextFore, false, s, true, TextFlags);
		}

		public static void DrawBrushText(this Graphics g, Rectangle rc, Color Border, BrushStyle Style, Color cBrush1, Color cBrush2, Font f, Color TextFore, bool Rotate, string s, TextFormatFlags TextFlags)
		{
			using(Brush br = NewBrush(Style, rc, cBrush1, cBrush2))
			{
				g.DrawBrushText(rc, Border, br, null, int.MaxValue, f, TextFore, Rotate, s, true, TextFlags);
			}
		}

		public static void DrawBrushText(this Graphics g, Rectangle rc, Color Border, BrushStyle Style, Color cBrush1, Color cBrush2, Font f, Color TextFore, string s, TextFormatFlags TextFlags)
		{
			g.DrawBrushText(rc, Border, Style, cBrush1, cBrush2, f, TextFore, false, s, TextFlags);
		}

		/// <summary>
		/// Draws text only, with no border and no fill.
		/// </summary>
		public static void DrawBrushText(this Graphics g, Rectangle rc, Font f, Color TextFore, string s, TextFormatFlags TextFlags)
		{
			g.DrawBrushText(rc, Color.Empty, (Brush)null, f, TextFore, s, TextFlags);
		}

		#region Misc
		/// <summary>
		/// The brightness change itself is done by RGBHSL.ModifyBrightness.
		/// </summary>
		public static Color ModifyBrightness(this Color c, double brightness)
		{
			return RGBHSL.ModifyBrightness(c, brightness);
		}

		/// <summary>
		/// Used by <see cref="AddSplitButton_ToolBar(ToolStrip, string, Image, string, Image[], string, EventHandler, ToolStripItemClickedEventHandler)"/>
		/// </summary>
		/// <returns></returns>
		public static ToolStripSplitButton NewSplitBtn(string Text, Image Img, EventHandler OnClick, ToolStripItemClickedEventHandler OnDropDownClick, ToolStripItem[] Items)
		{
			// The button's font and text colour come from MyAppearance. OnClick handles the main
			// part of the button, and OnDropDownClick handles clicks on the dropdown items.
			var b = new ToolStripSplitButton(Text, Img, Items)
			{
				Font = MyAppearance.Font_Menu,
				ForeColor = MyAppearance.Color_TextForeColor
			};
			b.ButtonClick += new System.EventHandler(OnClick);
			b.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(OnDropDownClick);
			return b;
		}
        #endregion

        /// <summary>
        /// Shows the printer settings dialog for the given window
        /// </summary>
        public static int ShowDialog(this PrinterSettings Sett, IntPtr WndHandle)
		{
			//	Original Code in :https://stackoverflow.com/questions/4462048/wpf-printdialog-or-winforms-printdialog/21441652#21441652
			return MyWin32Interop.ShowDialogPrinterSettings(Sett, WndHandle);
		}

		/// <summary>
		/// Used in ItemType
		/// </summary>
		public static Type ListItemType(this Type List)
		{
			// Returns the last generic argument, so Dictionary<K, V> gives V. For a non-generic
			// type the array is empty, GetUpperBound(0) is -1, and the result is null.
			Type[] p = List.GetGenericArguments();
			return p.GetUpperBound(0) < 0 ? null : p[p.GetUpperBound(0)];
		}

		/// <summary>
		/// Rounding an Float to an Integer <br/>
		/// <li>https://stackoverflow.com/questions/3704228/c-sharp-round-double-to-int</li>
		/// </summary>
		public static int RoundToInt(this float f)
		{
			// Rounds half away from zero, because the cast truncates toward zero after adding or
			// subtracting 0.5. Examples: 2.5 gives 3, -2.5 gives -3, and 1.4 gives 1.
			return (f < 0) ? (int)(f - 0.5) : (int)(f + 0.5);
		}
	}
}
