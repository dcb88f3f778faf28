/*
 * GeometryTextSource is a TextSource that fills the first length offsets with c8 runs built from
 * one geometry and one set of run properties. When singleRun is true, a single run covers
 * everything from the requested offset to length. Otherwise each offset gets its own one-position
 * run. Any offset at or past length returns end of line, and no preceding text is reported.
 */
using global::System;
using global::System.Globalization;
using global::System.Windows.Media;
using global::System.Windows.Media.TextFormatting;

internal class GeometryTextSource : TextSource
{
	private TextRunProperties runProperties;

	private Geometry geometry;

	private bool singleRun;

	private int length;

	private static readonly TextSpan<CultureSpecificCharacterBufferRange> emptyPrecedingText = new TextSpan<CultureSpecificCharacterBufferRange>(0, new CultureSpecificCharacterBufferRange(CultureInfo.CurrentUICulture, new CharacterBufferRange(string.Empty, 0, 0)));

	public GeometryTextSource(Geometry geometry, int length, bool singleRun, TextRunProperties runProperties)
	{
		this.geometry = geometry;
		this.length = length;
		this.singleRun = singleRun;
		this.runProperties = runProperties;
	}

	public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit)
	{
		return emptyPrecedingText;
	}

	public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int offset)
	{
		return 0;
	}

	public override TextRun GetTextRun(int offset)
	{
		if (offset < length)
		{
			// With length 5 and a request for offset 2, singleRun gives a run of length 3 (5 − 2),
			// which ends the content. Otherwise the run has length 1, and offsets 3 and 4 follow
			// as separate runs.
			int runLength = singleRun ? length - offset : 1;
			return new c8(runLength, geometry, runProperties);
		}
		// A length of zero or less sends every request here, so the line has no content runs.
		return new TextEndOfLine(1);
	}
}
