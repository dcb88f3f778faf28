/*
 * CharacterTextSource is a TextSource that maps each offset to the item at that index in a list of
 * a6 values. Every run it returns is exactly one character long, so formatter offsets stay equal
 * to list indices. Depending on the item, GetTextRun returns the item's own character, a marker (a
 * geometry or a character), or a hidden run. Offsets past the list, or a null list, end the line.
 * It reports no preceding text and maps every text-effect index to zero.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Globalization;
using global::System.Runtime.CompilerServices;
#pragma warning disable CS0169
#pragma warning disable CS0649
#pragma warning disable CS8632

internal class CharacterTextSource : TextSource
{
    private TextRunProperties textProperties;

    private IList<a6> characters;

    private TextRunProperties markerProperties;

    private char? markerCharacter;

    private Geometry markerGeometry;

    /// <summary>
    /// One shared empty span serves every instance; its culture is read from CurrentUICulture when
    /// the type is initialised.
    /// </summary>
    private static readonly TextSpan<CultureSpecificCharacterBufferRange> emptyPrecedingText = new TextSpan<CultureSpecificCharacterBufferRange>(0, new CultureSpecificCharacterBufferRange(CultureInfo.CurrentUICulture, new CharacterBufferRange(string.Empty, 0, 0)));

    /// <summary>
    /// The characters list may be null, and GetTextRun then returns end of line at once. The text
    /// properties are required, because every character run is formatted with them.
    /// </summary>
    public CharacterTextSource(IList<a6> characters, TextRunProperties textProperties)
    {
        if (textProperties == null)
        {
            throw new ArgumentNullException(Module.a("捙䧞㗣Ẉ", 13));
        }
        this.characters = characters;
        this.textProperties = textProperties;
    }

    public CharacterTextSource(IList<a6> characters, TextRunProperties textProperties, char marker, TextRunProperties markerProperties)
        : this(characters, textProperties)
    {
        // Marker runs are formatted with markerProperties, so a marker constructor cannot accept
        // null for them.
        if (markerProperties == null)
        {
            throw new ArgumentNullException(Module.a("捙䧞㗣Ẉ", 0));
        }
        MarkerCharacter = marker;
        this.markerProperties = markerProperties;
    }

    public CharacterTextSource(IList<a6> characters, TextRunProperties textProperties, Geometry marker, TextRunProperties markerProperties)
        : this(characters, textProperties)
    {
        // The geometry variant needs both the geometry and its properties, because GetTextRun
        // builds the c8 run from the pair.
        if (marker == null)
        {
            throw new ArgumentNullException(Module.a("捙䧞㗣Ẉ", 15));
        }
        if (markerProperties == null)
        {
            throw new ArgumentNullException(Module.a("捙䧞㗣Ẉ", 15));
        }
        MarkerGeometry = marker;
        this.markerProperties = markerProperties;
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
        if (characters != null)
        {
            // An offset equal to or past Count falls through to TextEndOfLine, which ends
            // formatting of the line.
            if (offset < characters.Count)
            {
                a6 item = characters[offset];
                // The item's own character is shown when item.a() is true, or when item.c() is
                // true and some marker is configured. For example, if item.c() is true but no
                // marker was given, the check fails and the item becomes a hidden run.
                if (item.a() || (item.c() && (MarkerGeometry != null || MarkerCharacter.HasValue)))
                {
                    char c = item.d();
                    // The run has length 1, so the next request comes for offset + 1.
                    return new TextCharacters(c.ToString(), 0, 1, textProperties);
                }
                // Each constructor sets at most one marker kind, because the setters are private;
                // geometry is checked before the marker character.
                if (MarkerGeometry != null)
                {
                    return new c8(1, MarkerGeometry, markerProperties);
                }
                char? marker = MarkerCharacter;
                if (marker.HasValue)
                {
                    char value = marker.Value;
                    return new TextCharacters(value.ToString(), 0, 1, markerProperties);
                }
                // The hidden run still uses one position, so the offsets of later items stay
                // aligned with their list indices.
                return new TextHidden(1);
            }
            return new TextEndOfLine(1);
        }
        return new TextEndOfLine(1);
    }

    public char? MarkerCharacter
    {
        get { return markerCharacter; }
        private set { markerCharacter = value; }
    }

    public Geometry MarkerGeometry
    {
        get { return markerGeometry; }
        private set { markerGeometry = value; }
    }
}
