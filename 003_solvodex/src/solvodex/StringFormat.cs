/*
 * Text-measuring helpers for SolvodexUISlate text layers that add up per-character advance widths
 * from the layer's font at its size. truncateText shortens text that does not fit its box and
 * appends "...", IsOverflow tests one line against the width, and the URL helpers wrap WWW
 * escaping. Each measuring method first requests the glyphs so that GetCharacterInfo has data for
 * them.
 */
using UnityEngine;
using SolvodexUISlate = solvodex.SolvodexUISlate;

namespace solvodex
{
public class StringFormat
{
    public StringFormat ()
    {

    }

    /// <summary>
    /// Changes textLayer.Text in place and also returns it.
    /// </summary>
    public static string truncateText (SolvodexUISlate.TextLayer textLayer, RectTransform rectTransform)
    {
        Font font = textLayer.Font;
		int fontSize = textLayer.FontSize;
		font.RequestCharactersInTexture (textLayer.Text, fontSize, FontStyle.Normal);
		CharacterInfo characterInfo;
		float textLength = 0f;
        int forIndex = 0;

		if (textLayer.Text.Length < 1) {
			return string.Empty;
		}

        // The usable width is the rect width scaled by the layer's UV width.
        int textMaxLength = (int)(rectTransform.sizeDelta.x * textLayer.UVRect.width);
        int maxVerticalNum = 0;
        int verticalNum = 0;
        int maxHeight = 0;
        int maxTextAdvance = 0;
        int showTextNum = 0;
        for (int i = 0; i < textLayer.Text.Length; ++i) {
            font.GetCharacterInfo(textLayer.Text[i], out characterInfo, fontSize);
            textLength += characterInfo.advance;
            if (maxHeight < characterInfo.glyphHeight) {
                maxHeight = characterInfo.glyphHeight;
            }
            if (maxTextAdvance < characterInfo.advance) {
                maxTextAdvance = characterInfo.advance;
            }

            // On the first full line, the line count is the usable height divided by glyph height
            // plus line spacing; with more than 2 lines, the width is rounded down to a multiple
            // of the widest advance and lines + 1 characters are trimmed; otherwise the loop stops
            // at the first full line.
            if(textLength >= textMaxLength) {
                if (maxVerticalNum == 0) {
                    float textVerticalNum = textLayer.UVRect.height * rectTransform.sizeDelta.y / (maxHeight + textLayer.LineSpacing);
                    if (textVerticalNum > 2) {
                        maxVerticalNum = (int)textVerticalNum;
                        textMaxLength = textMaxLength / maxTextAdvance * maxTextAdvance;
                        showTextNum = maxVerticalNum + 1;
                    } else {
                        maxVerticalNum = 1;
                        showTextNum = 1;
                    }

                }
                if(maxVerticalNum == 1) {
                    break;
                }
                // Each further full line uses up one line and restarts the width count; the loop
                // stops when one line is left.
                maxVerticalNum--;
                textLength = 0;
            }
            forIndex++;
        }

        // Only cut when the loop stopped early: width 100, single line, 20 per character turns
        // "abcdefg" into "abc..." because the fifth character fills the line at forIndex 4 and one
        // more is dropped.
        if(textLayer.Text.Length > forIndex){
            textLayer.Text = textLayer.Text.Substring(0, Mathf.Max(0, forIndex - showTextNum)) + "...";
        }

        return textLayer.Text;
    }

    public static bool IsOverflow (SolvodexUISlate.TextLayer textLayer, RectTransform rectTransform)
    {
        Font font = textLayer.Font;
        int fontSize = textLayer.FontSize;
        font.RequestCharactersInTexture (textLayer.Text, fontSize, FontStyle.Normal);
        CharacterInfo characterInfo;
        float textLength = 0f;
        // Unlike truncateText, text that exactly fills the width counts as fitting here.
        float bitmapWidth = (int)(rectTransform.sizeDelta.x * textLayer.UVRect.width);
        int length = textLayer.Text.Length;
        for (int i = 0; i != length; ++i) {
            font.GetCharacterInfo (textLayer.Text[i], out characterInfo, fontSize);
            textLength += characterInfo.advance;
            if (textLength > bitmapWidth) {
                return true;
            }
        }
        return false;
    }

    public static float GetCharacterWidth (SolvodexUISlate.TextLayer textLayer, char character) {
    	Font font = textLayer.Font;
		int fontSize = textLayer.FontSize;
		// The glyph is requested first so its advance is available at the layer's font size.
		font.RequestCharactersInTexture (character.ToString (), fontSize, FontStyle.Normal);
		CharacterInfo characterInfo;
		font.GetCharacterInfo (character, out characterInfo, fontSize);
        return characterInfo.advance;
    }

    public static float GetTextLength (SolvodexUISlate.TextLayer textLayer)
    {
        Font font = textLayer.Font;
        int fontSize = textLayer.FontSize;
        font.RequestCharactersInTexture (textLayer.Text, fontSize, FontStyle.Normal);
        CharacterInfo characterInfo;
        float textLength = 0f;
        int length = textLayer.Text.Length;
        // The total is the single-line width of the whole text, with no wrapping.
        for (int i = 0; i != length; ++i) {
            font.GetCharacterInfo (textLayer.Text[i], out characterInfo, fontSize);
            textLength += characterInfo.advance;
        }
        return textLength;
    }

    public static string EnCodeURL (string source)
    {
		return WWW.EscapeURL (source);
    }

    public static string DeCodeURL (string source)
    {
		return WWW.UnEscapeURL (source);
    }

}
}
